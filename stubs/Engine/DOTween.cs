// Stand-in for the DOTween tweening package (DG.Tweening): tweens and sequences advance with the stand-in's frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Only three of DOTween's eases exist in this stub, though their numbers match DOTween's own
    /// Ease values. Eased draws any value other than Linear and InQuad with the OutQuad curve.
    /// </summary>
    public enum Ease
    {
        Linear = 1,
        InQuad = 5,
        OutQuad = 6
    }

    public enum LoopType
    {
        Restart = 0,
        Yoyo = 1
    }

    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal Ease m_Ease = Ease.OutQuad;
        internal int m_Loops = 1;
        internal LoopType m_LoopType = LoopType.Restart;
        internal bool m_Started;
        internal bool m_Done;
        internal bool m_InSequence;
        private float m_Elapsed;
        private readonly int m_CreatedFrame;

        internal Tween()
        {
            m_CreatedFrame = Time.frameCount;
            DOTween.s_Active.Add(this);
        }

        // Length of one loop in seconds.
        internal abstract float Duration { get; }

        internal abstract bool TargetGone { get; }

        internal abstract void Begin();

        // Places the tween at a time within one loop.
        internal abstract void Goto(float time);

        internal float TotalDuration
        {
            get { return m_Loops < 0 ? float.PositiveInfinity : Duration * Math.Max(1, m_Loops); }
        }

        internal void GotoElapsed(float elapsed)
        {
            if (!m_Started)
            {
                m_Started = true;
                Begin();
            }
            float d = Duration;
            if (d <= 0f || elapsed >= TotalDuration)
            {
                int last = Math.Max(1, m_Loops) - 1;
                Goto(m_LoopType == LoopType.Yoyo && last % 2 == 1 ? 0f : d);
                m_Done = true;
                return;
            }
            int loop = (int)(elapsed / d);
            float local = elapsed - loop * d;
            Goto(m_LoopType == LoopType.Yoyo && loop % 2 == 1 ? d - local : local);
        }

        internal void Advance(float dt)
        {
            if (Time.frameCount == m_CreatedFrame && Time.frameCount > 0)
            {
                return;
            }
            m_Elapsed += dt;
            GotoElapsed(m_Elapsed);
        }

        internal static float Eased(Ease ease, float p)
        {
            switch (ease)
            {
                case Ease.Linear:
                    return p;
                case Ease.InQuad:
                    return p * p;
                default:
                    return -p * (p - 2f);
            }
        }
    }

    public sealed class Tweener : Tween
    {
        private readonly UnityEngine.Object m_Target;
        private readonly float m_Duration;
        private readonly Action m_Begin;
        private readonly Action<float> m_Apply;

        internal Tweener(UnityEngine.Object target, float duration, Action begin, Action<float> apply)
        {
            m_Target = target;
            m_Duration = duration;
            m_Begin = begin;
            m_Apply = apply;
        }

        internal override float Duration
        {
            get { return m_Duration; }
        }

        internal override bool TargetGone
        {
            get { return m_Target == null; }
        }

        internal override void Begin()
        {
            m_Begin();
        }

        internal override void Goto(float time)
        {
            if (m_Target == null)
            {
                return;
            }
            float p = m_Duration <= 0f ? 1f : Mathf.Clamp01(time / m_Duration);
            m_Apply(Eased(m_Ease, p));
        }
    }

    /// <summary>
    /// This stub's Sequence builds only through Append, Join, AppendInterval and AppendCallback.
    /// DOTween's Sequence also offers Insert, Prepend and similar builders.
    /// </summary>
    public sealed class Sequence : Tween
    {
        private readonly List<(float at, Tween tween)> m_Tweens = new List<(float, Tween)>();
        private readonly List<(float at, TweenCallback call)> m_Calls = new List<(float, TweenCallback)>();
        private readonly HashSet<int> m_Fired = new HashSet<int>();
        private float m_LastStart;
        private float m_End;

        internal Sequence()
        {
            m_Ease = Ease.Linear;
        }

        internal override float Duration
        {
            get { return m_End; }
        }

        internal override bool TargetGone
        {
            get { return false; }
        }

        internal override void Begin()
        {
        }

        internal override void Goto(float time)
        {
            foreach ((float at, Tween t) in m_Tweens)
            {
                if (time >= at && !t.TargetGone)
                {
                    t.GotoElapsed(Math.Min(time - at, t.TotalDuration));
                }
            }
            for (int i = 0; i < m_Calls.Count; i++)
            {
                if (time >= m_Calls[i].at && m_Fired.Add(i))
                {
                    m_Calls[i].call();
                }
            }
        }

        private void Own(Tween t)
        {
            t.m_InSequence = true;
            DOTween.s_Active.Remove(t);
        }

        public Sequence Append(Tween t)
        {
            Own(t);
            m_LastStart = m_End;
            m_Tweens.Add((m_LastStart, t));
            m_End = m_LastStart + t.TotalDuration;
            return this;
        }

        public Sequence Join(Tween t)
        {
            Own(t);
            m_Tweens.Add((m_LastStart, t));
            m_End = Math.Max(m_End, m_LastStart + t.TotalDuration);
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            m_LastStart = m_End;
            m_End += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            m_Calls.Add((m_End, callback));
            return this;
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> s_Active = new List<Tween>();

        public static Sequence Sequence()
        {
            return new Sequence();
        }

        // Called by the frame loop after Update.
        internal static void Update(float dt)
        {
            foreach (Tween t in s_Active.ToArray())
            {
                if (t.m_InSequence)
                {
                    continue;
                }
                if (t.TargetGone)
                {
                    s_Active.Remove(t);
                    continue;
                }
                t.Advance(dt);
                if (t.m_Done)
                {
                    s_Active.Remove(t);
                }
            }
        }

        internal static void Clear()
        {
            s_Active.Clear();
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.m_Ease = ease;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.m_Loops = loops;
            t.m_LoopType = loopType;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        private static Vector3 Lerp(Vector3 a, Vector3 b, float p)
        {
            return new Vector3(a.x + (b.x - a.x) * p, a.y + (b.y - a.y) * p, a.z + (b.z - a.z) * p);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            return new Tweener(target, duration, () => from = target.localScale, p => target.localScale = Lerp(from, endValue, p));
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            float from = 0f;
            return new Tweener(target, duration, () => from = target.localPosition.y, p =>
            {
                Vector3 v = target.localPosition;
                target.localPosition = new Vector3(v.x, from + (endValue - from) * p, v.z);
            });
        }

        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            float from = 0f;
            return new Tweener(target, duration, () => from = target.color.a, p =>
            {
                Color c = target.color;
                target.color = new Color(c.r, c.g, c.b, from + (endValue - from) * p);
            });
        }
    }
}

// Stand-in for the Unity engine's player loop: script messages, coroutines, Instantiate/Destroy and the host's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    // The host side: what the player executable does around the scripts. Only the example and the tests call it.
    public static class EngineHost
    {
        private static readonly Stopwatch s_FrameClock = new Stopwatch();

        // Frames per second that Run holds to.
        public static int FrameRate { get; set; } = 30;

        // Runs one frame; Time.deltaTime is the real time since the previous frame (1/FrameRate for the first).
        public static void Frame()
        {
            float dt = s_FrameClock.IsRunning ? (float)s_FrameClock.Elapsed.TotalSeconds : 1f / FrameRate;
            s_FrameClock.Restart();
            Scene.RunFrame(dt);
        }

        // Runs one frame with the given Time.deltaTime (for deterministic tests).
        public static void Frame(float deltaTime)
        {
            Scene.RunFrame(deltaTime);
        }

        // Runs the given number of frames at FrameRate, or fewer if the engine quits.
        public static void Run(int frames)
        {
            for (int i = 0; i < frames && !Scene.s_HasQuit; i++)
            {
                PacedFrame();
            }
        }

        // Runs frames at FrameRate until the token is cancelled or the engine quits; then quits.
        public static void Run(CancellationToken token)
        {
            while (!token.IsCancellationRequested && !Scene.s_HasQuit)
            {
                PacedFrame();
            }
            Quit();
        }

        // Sends OnApplicationQuit, then destroys every live object (OnDisable, OnDestroy) and ends the loop.
        // Called from inside a frame, it happens at the end of that frame.
        public static void Quit()
        {
            if (Scene.s_InFrame)
            {
                Scene.s_QuitRequested = true;
                return;
            }
            Scene.Shutdown();
        }

        // Test helper: destroys every live object (OnDisable, OnDestroy) and clears time, input, resources and scene name.
        public static void Reset()
        {
            Scene.DestroyAll();
            Scene.s_HasQuit = false;
            Scene.s_QuitRequested = false;
            Time.Reset();
            Input.Reset();
            Resources.Clear();
            SceneManagement.SceneManager.s_ActiveName = "";
            s_FrameClock.Reset();
        }

        private static void PacedFrame()
        {
            Stopwatch sw = Stopwatch.StartNew();
            Frame();
            double budget = 1000.0 / Math.Max(1, FrameRate);
            double left = budget - sw.Elapsed.TotalMilliseconds;
            if (left > 1)
            {
                Thread.Sleep((int)left);
            }
        }
    }

    internal enum WaitPoint
    {
        Update,
        EndOfFrame
    }

    internal static class Scene
    {
        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        private static readonly List<Object> s_PendingDestroy = new List<Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> s_Messages = new Dictionary<(Type, string), MethodInfo>();
        internal static bool s_InFrame;
        internal static WaitPoint s_Phase = WaitPoint.Update;
        internal static volatile bool s_QuitRequested;
        internal static bool s_HasQuit;

        // Plays the runtime's part: the player reads GB2312 text with no setup by the scripts.
#pragma warning disable CA2255
        [ModuleInitializer]
        internal static void Init()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }
#pragma warning restore CA2255

        // Engine lists hold destroyed objects too, which compare equal to each other: match by reference.
        internal static int IndexOfRef<T>(List<T> list, T item) where T : class
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (ReferenceEquals(list[i], item))
                {
                    return i;
                }
            }
            return -1;
        }

        internal static void RemoveRef<T>(List<T> list, T item) where T : class
        {
            int i = IndexOfRef(list, item);
            if (i >= 0)
            {
                list.RemoveAt(i);
            }
        }

        internal static void Register(GameObject go)
        {
            s_Objects.Add(go);
        }

        internal static List<GameObject> LiveObjects()
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in s_Objects)
            {
                if (!go.m_Destroyed)
                {
                    list.Add(go);
                }
            }
            return list;
        }

        internal static void CollectTree(GameObject root, List<GameObject> into)
        {
            into.Add(root);
            foreach (Transform child in root.transform.m_Children)
            {
                CollectTree(child.gameObject, into);
            }
        }

        internal static Transform TransformOf(Object o)
        {
            if (o is GameObject go)
            {
                return go.transform;
            }
            if (o is Component c)
            {
                return c.transform;
            }
            return null;
        }

        // ---- messages ----

        private static MethodInfo FindMessage(Type type, string message)
        {
            lock (s_Messages)
            {
                if (s_Messages.TryGetValue((type, message), out MethodInfo cached))
                {
                    return cached;
                }
                MethodInfo found = null;
                for (Type t = type; t != null && t != typeof(Behaviour); t = t.BaseType)
                {
                    found = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                    if (found != null)
                    {
                        break;
                    }
                }
                s_Messages[(type, message)] = found;
                return found;
            }
        }

        internal static void Send(Behaviour b, string message)
        {
            MethodInfo m = FindMessage(b.GetType(), message);
            if (m == null)
            {
                return;
            }
            try
            {
                object result = m.Invoke(b, null);
                // This stub starts a returned IEnumerator as a coroutine for any message, Awake
                // and Update included. Unity runs Start that way but not Awake or Update.
                if (result is IEnumerator routine && b is MonoBehaviour mb && !mb.m_Destroyed)
                {
                    mb.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        // ---- activation ----

        internal static Component CreateComponent(GameObject go, Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                throw new ArgumentException("AddComponent: " + type + " is not a component type");
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = go;
            go.m_Components.Add(c);
            return c;
        }

        internal static void AwakeAndEnable(Component c)
        {
            Behaviour b = c as Behaviour;
            if (b == null || b.m_Destroyed)
            {
                return;
            }
            if (!b.m_Awoken)
            {
                b.m_Awoken = true;
                Send(b, "Awake");
            }
            if (b.m_Enabled && !b.m_OnEnableCalled && !b.m_Destroyed && b.m_GameObject.activeInHierarchy)
            {
                b.m_OnEnableCalled = true;
                Send(b, "OnEnable");
            }
        }

        internal static void Disable(Behaviour b)
        {
            if (b.m_OnEnableCalled)
            {
                b.m_OnEnableCalled = false;
                Send(b, "OnDisable");
            }
        }

        internal static void Activate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (go.activeInHierarchy)
                {
                    AwakeAndEnable(c);
                }
            }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is Behaviour b)
                {
                    Disable(b);
                }
                if (c is MonoBehaviour mb)
                {
                    mb.StopAllCoroutines();
                }
            }
        }

        // Runs change, then sends Awake/OnEnable or OnDisable to every object of root's tree whose activeInHierarchy flipped.
        internal static void ChangeActivation(GameObject root, Action change)
        {
            List<GameObject> tree = new List<GameObject>();
            CollectTree(root, tree);
            bool[] before = new bool[tree.Count];
            for (int i = 0; i < tree.Count; i++)
            {
                before[i] = tree[i].activeInHierarchy;
            }
            change();
            for (int i = 0; i < tree.Count; i++)
            {
                bool now = tree[i].activeInHierarchy;
                if (now && !before[i])
                {
                    Activate(tree[i]);
                }
                else if (!now && before[i])
                {
                    Deactivate(tree[i]);
                }
            }
        }

        // ---- destroy ----

        internal static void Destroy(Object obj, bool immediate)
        {
            if (obj == null || obj.m_DestroyPending && !immediate)
            {
                return;
            }
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            if (immediate || !s_InFrame && s_HasQuit)
            {
                DestroyNow(obj);
                return;
            }
            obj.m_DestroyPending = true;
            s_PendingDestroy.Add(obj);
        }

        private static readonly List<(Object obj, float due)> s_Delayed = new List<(Object, float)>();

        internal static void DestroyAfter(Object obj, float t)
        {
            if (obj == null)
            {
                return;
            }
            s_Delayed.Add((obj, Time.s_Time + t));
        }

        private static void DestroyDue()
        {
            for (int i = s_Delayed.Count - 1; i >= 0; i--)
            {
                if (Time.s_Time >= s_Delayed[i].due)
                {
                    Object o = s_Delayed[i].obj;
                    s_Delayed.RemoveAt(i);
                    Destroy(o, false);
                }
            }
        }

        private static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                List<GameObject> tree = new List<GameObject>();
                CollectTree(go, tree);
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.m_Components.ToArray())
                    {
                        if (c is Behaviour b && !b.m_Destroyed)
                        {
                            Disable(b);
                        }
                    }
                }
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.m_Components.ToArray())
                    {
                        DestroyComponent(c);
                    }
                    g.m_Destroyed = true;
                    RemoveRef(s_Objects, g);
                }
                Transform parent = go.transform.m_Parent;
                if (parent != null)
                {
                    RemoveRef(parent.m_Children, go.transform);
                    go.transform.m_Parent = null;
                }
            }
            else if (obj is Component comp)
            {
                if (comp is Behaviour b)
                {
                    Disable(b);
                }
                DestroyComponent(comp);
                if (comp.m_GameObject is GameObject owner)
                {
                    RemoveRef(owner.m_Components, comp);
                }
            }
            else
            {
                obj.m_Destroyed = true;
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c.m_Destroyed)
            {
                return;
            }
            if (c is MonoBehaviour mb)
            {
                mb.StopAllCoroutines();
            }
            if (c is Behaviour b && b.m_Awoken)
            {
                Send(b, "OnDestroy");
            }
            c.m_Destroyed = true;
        }

        private static void FlushDestroy()
        {
            while (s_PendingDestroy.Count > 0)
            {
                Object[] batch = s_PendingDestroy.ToArray();
                s_PendingDestroy.Clear();
                foreach (Object o in batch)
                {
                    DestroyNow(o);
                }
            }
        }

        internal static void DestroyAll()
        {
            FlushDestroy();
            foreach (GameObject go in LiveObjects())
            {
                if (!go.m_Destroyed && go.transform.m_Parent == null)
                {
                    DestroyNow(go);
                }
            }
            s_Objects.Clear();
            s_Delayed.Clear();
            DG.Tweening.DOTween.Clear();
        }

        internal static void Shutdown()
        {
            if (s_HasQuit)
            {
                return;
            }
            s_HasQuit = true;
            s_QuitRequested = false;
            foreach (MonoBehaviour mb in Behaviours())
            {
                if (!mb.m_Destroyed && mb.m_GameObject.activeInHierarchy)
                {
                    Send(mb, "OnApplicationQuit");
                }
            }
            DestroyAll();
        }

        // ---- frame ----

        private static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in LiveObjects())
            {
                foreach (Component c in go.m_Components)
                {
                    if (c is MonoBehaviour mb && !mb.m_Destroyed)
                    {
                        list.Add(mb);
                    }
                }
            }
            return list;
        }

        private static bool Runs(MonoBehaviour mb)
        {
            return !mb.m_Destroyed && mb.m_Enabled && mb.m_Awoken && mb.m_GameObject.activeInHierarchy;
        }

        internal static void RunFrame(float deltaTime)
        {
            if (s_HasQuit)
            {
                return;
            }
            if (s_QuitRequested)
            {
                Shutdown();
                return;
            }
            s_InFrame = true;
            try
            {
                Time.Advance(deltaTime);
                Input.BeginFrame();
                s_Phase = WaitPoint.Update;
                List<MonoBehaviour> all = Behaviours();
                foreach (MonoBehaviour mb in all)
                {
                    if (Runs(mb) && !mb.m_Started)
                    {
                        mb.m_Started = true;
                        Send(mb, "Start");
                    }
                }
                // This loop never sends FixedUpdate, unlike Unity, which calls it on a fixed
                // timestep.
                foreach (MonoBehaviour mb in all)
                {
                    if (Runs(mb) && mb.m_Started)
                    {
                        Send(mb, "Update");
                    }
                }
                ResumeCoroutines(WaitPoint.Update);
                DG.Tweening.DOTween.Update(deltaTime);
                foreach (MonoBehaviour mb in all)
                {
                    if (Runs(mb) && mb.m_Started)
                    {
                        Send(mb, "LateUpdate");
                    }
                }
                foreach (MonoBehaviour mb in all)
                {
                    if (Runs(mb))
                    {
                        // This stub calls OnGUI once per frame with a fresh Event that carries
                        // only the flipped mouse position. Unity calls OnGUI once per GUI event,
                        // at least Layout and Repaint each frame.
                        Event.current = new Event();
                        Event.current.mousePosition = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
                        Send(mb, "OnGUI");
                    }
                }
                s_Phase = WaitPoint.EndOfFrame;
                ResumeCoroutines(WaitPoint.EndOfFrame);
                DestroyDue();
                FlushDestroy();
            }
            finally
            {
                s_Phase = WaitPoint.Update;
                s_InFrame = false;
            }
            if (s_QuitRequested)
            {
                Shutdown();
            }
        }

        private static void ResumeCoroutines(WaitPoint point)
        {
            foreach (MonoBehaviour mb in Behaviours())
            {
                foreach (Coroutine co in mb.m_Coroutines.ToArray())
                {
                    if (mb.m_Destroyed || !mb.m_GameObject.activeInHierarchy)
                    {
                        break;
                    }
                    co.Resume(point);
                }
                mb.m_Coroutines.RemoveAll(c => c.m_Done);
            }
        }

        // ---- instantiate ----
#pragma warning disable SYSLIB0050

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject sourceRoot = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceRoot == null)
            {
                // This stub copies non-scene assets shallowly, so their lists, arrays and class
                // fields stay shared with the original. Unity's Instantiate copies serialized data
                // into new objects.
                Object asset = (Object)s_MemberwiseClone.Invoke(original, null);
                asset.m_Destroyed = false;
                asset.m_DestroyPending = false;
                asset.name = original.name + "(Clone)";
                return asset;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<(Component, Component)> pairs = new List<(Component, Component)>();
            GameObject root = CloneTree(sourceRoot, map, pairs);
            root.name = sourceRoot.name + "(Clone)";
            foreach ((Component src, Component dst) in pairs)
            {
                CopyFields(src, dst, map);
            }
            if (parent != null)
            {
                root.transform.m_Parent = parent;
                parent.m_Children.Add(root.transform);
            }
            if (parent == null || worldPositionStays)
            {
                root.transform.position = sourceRoot.transform.position;
                root.transform.rotation = sourceRoot.transform.rotation;
            }
            List<GameObject> tree = new List<GameObject>();
            CollectTree(root, tree);
            foreach (GameObject go in tree)
            {
                if (go.activeInHierarchy)
                {
                    Activate(go);
                }
            }
            return map[original];
        }

        private static readonly MethodInfo s_MemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        private static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            GameObject dst = new GameObject(src.name);
            dst.m_ActiveSelf = src.m_ActiveSelf;
            map[src] = dst;
            map[src.transform] = dst.transform;
            pairs.Add((src.transform, dst.transform));
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed)
                {
                    continue;
                }
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_GameObject = dst;
                dst.m_Components.Add(copy);
                if (c is Behaviour b)
                {
                    ((Behaviour)copy).m_Enabled = b.m_Enabled;
                }
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (Transform child in src.transform.m_Children)
            {
                if (child.gameObject.m_Destroyed)
                {
                    continue;
                }
                GameObject childCopy = CloneTree(child.gameObject, map, pairs);
                childCopy.transform.m_Parent = dst.transform;
                dst.transform.m_Children.Add(childCopy.transform);
            }
            return dst;
        }

        // Copies what the engine would serialize: every stored field of engine types; public or [SerializeField] fields of scripts.
        private static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            Assembly engine = typeof(Object).Assembly;
            for (Type t = src.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            {
                bool engineType = t.Assembly == engine;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsInitOnly)
                    {
                        continue;
                    }
                    if (!engineType && (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || !Serializable(f.FieldType)))
                    {
                        continue;
                    }
                    f.SetValue(dst, Remap(f.GetValue(src), map, true));
                }
            }
        }

        private static bool Serializable(Type ft)
        {
            if (ft.IsPrimitive || ft.IsEnum || ft == typeof(string) || typeof(Object).IsAssignableFrom(ft))
            {
                return true;
            }
            if (ft.IsArray)
            {
                return ft.GetArrayRank() == 1 && Serializable(ft.GetElementType());
            }
            if (ft.IsGenericType)
            {
                // Lists or arrays nested inside lists or arrays pass this check in the stub,
                // although Unity's serializer does not store such fields.
                return ft.GetGenericTypeDefinition() == typeof(List<>) && Serializable(ft.GetGenericArguments()[0]);
            }
            if (typeof(Delegate).IsAssignableFrom(ft) || ft.IsAbstract || ft.IsInterface)
            {
                return false;
            }
            if (ft.Assembly == typeof(Object).Assembly)
            {
                return true;
            }
            return (ft.Attributes & TypeAttributes.Serializable) != 0 && ft.Assembly != typeof(object).Assembly;
        }

        private static object Remap(object v, Dictionary<Object, Object> map, bool deep)
        {
            if (v == null)
            {
                return null;
            }
            if (v is Object o)
            {
                return map.TryGetValue(o, out Object m) ? m : o;
            }
            if (v is Events.UnityEventBase)
            {
                // A UnityEvent comes out of a clone with no listeners in this stub. Unity copies
                // the persistent listeners assigned in the Inspector and drops only those added
                // from code.
                return Activator.CreateInstance(v.GetType());
            }
            if (v is Array a)
            {
                Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    copy.SetValue(Remap(a.GetValue(i), map, deep), i);
                }
                return copy;
            }
            if (v is IList list && v.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(v.GetType());
                foreach (object e in list)
                {
                    copy.Add(Remap(e, map, deep));
                }
                return copy;
            }
            Type vt = v.GetType();
            // This stub copies serializable class objects only one level deep, because the inner
            // Remap calls pass deep as false. Class objects nested inside them stay shared with
            // the original, whereas Unity copies each serialized level.
            if (deep && vt.IsClass && (vt.Attributes & TypeAttributes.Serializable) != 0 && vt != typeof(string) && vt.Assembly != typeof(object).Assembly)
            {
                object copy = s_MemberwiseClone.Invoke(v, null);
                foreach (FieldInfo f in vt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    f.SetValue(copy, Remap(f.GetValue(v), map, false));
                }
                return copy;
            }
            return v;
        }
    }

#pragma warning restore SYSLIB0050

    // ---- coroutines ----

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        private readonly MonoBehaviour m_Owner;
        private readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;
        private object m_Wait;
        private int m_WaitFrame;
        private float m_WaitUntil;
        private WaitPoint m_WaitPhase;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Stack.Push(routine);
        }

        internal void Stop()
        {
            m_Done = true;
            m_Stack.Clear();
        }

        internal void Resume(WaitPoint point)
        {
            if (m_Done)
            {
                return;
            }
            if (m_Wait is WaitForEndOfFrame)
            {
                if (point != WaitPoint.EndOfFrame || (m_WaitPhase == WaitPoint.EndOfFrame && Time.frameCount == m_WaitFrame))
                {
                    return;
                }
            }
            else
            {
                if (point != WaitPoint.Update || Time.frameCount <= m_WaitFrame)
                {
                    return;
                }
                if (m_Wait is WaitForSeconds && Time.s_Time < m_WaitUntil)
                {
                    return;
                }
                if (m_Wait is Coroutine other && !other.m_Done)
                {
                    return;
                }
            }
            Step(point);
        }

        internal void Step(WaitPoint point)
        {
            while (m_Stack.Count > 0)
            {
                IEnumerator top = m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (m_Done)
                {
                    return;
                }
                if (!moved)
                {
                    m_Stack.Pop();
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    m_Stack.Push(nested);
                    continue;
                }
                m_Wait = y;
                m_WaitFrame = Time.frameCount;
                m_WaitPhase = Scene.s_InFrame ? Scene.s_Phase : WaitPoint.Update;
                if (y is WaitForSeconds w)
                {
                    m_WaitUntil = Time.s_Time + w.m_Seconds;
                }
                return;
            }
            m_Done = true;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> m_Predicate;

        public WaitUntil(Func<bool> predicate)
        {
            m_Predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return !m_Predicate(); }
        }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> m_Predicate;

        public WaitWhile(Func<bool> predicate)
        {
            m_Predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return m_Predicate(); }
        }
    }
}

/*
 * Shows a list of sprites on the sibling Image one at a time, 1/FPS seconds each. Awake may load
 * the frames from Resources, picking the folder from the game result and the language. Play,
 * PlayReverse, Pause, Stop and Rewind steer a coroutine through the shared mCurFrame index and the
 * IsPlaying and Foward flags. A pass that runs off either end without Loop ends playback and may
 * destroy the GameObject.
 */
using System;
using System.Collections;
using System.Collections.Generic;


namespace UnityEngine.UI {
    [AddComponentMenu("UI/SpriteAnimation", 30)]
    [RequireComponent(typeof(Image))]
    public class UISpriteAnimation : MonoBehaviour {
        Image ImageSource;
        private int mCurFrame;
        private float mDelta;
        private ClientDataManager m_data = ClientDataManager.Instance;
        public List<Sprite> SpriteFrames;
        public float FPS = 5f;
        public int FrameCount {
            get {
                return SpriteFrames.Count;
            }
        }
        public bool IsPlaying;
        public bool AutoPlay;
        public bool Foward = true;
        public bool Loop;
        public bool PlayingTwice;
        public bool SelfDestroy = true;
        public bool LoadResource;
        public string SpriteResourceFolder;
        private int winteam;
        void Awake() {
            ImageSource = GetComponent<Image>();
            if (LoadResource) {
                LoadSpriteResources();
            }
            StopAllCoroutines();
        }
        void Start() {
            if (AutoPlay && PlayingTwice) {
                StopAllCoroutines();
                StartCoroutine (Playing_Twice());
            } else if (AutoPlay) {
                StopAllCoroutines();
                StartCoroutine (Playing());
            }
        }
        void OnEnable() {
            Rewind();
        }
        void OnDisable() {
            Stop();
        }
        /// <summary>
        /// Orders by name length first, then by name, so unpadded numbering sorts numerically: "f9"
        /// (length 2) comes before "f10" (length 3).
        /// </summary>
        static int SortByName(Sprite o1, Sprite o2) {
            if (o1.name.Length < o2.name.Length) {
                return -1;
            } else if (o1.name.Length > o2.name.Length) {
                return 1;
            }
            return o1.name.CompareTo(o2.name);
        }
        void LoadSpriteResources() {
            string folder = null;
            // WinTeamID 1 with ClientTeamID not 0, or WinTeamID 2 with ClientTeamID not 1, selects
            // the defeat frames at 25 FPS; anything else uses SpriteResourceFolder.
            if (m_data.WinTeamID==1 && ClientDataManager.Instance.ClientTeamID != TEAM.RED) {
                folder = "FrameAnimation/Defeated/";
                FPS = 25;
            } else if (m_data.WinTeamID == 2 && ClientDataManager.Instance.ClientTeamID != TEAM.BLUE) {
                folder = "FrameAnimation/Defeated/";
                FPS = 25;
            } else {
                folder = SpriteResourceFolder;
            }
            // The suffix is appended with no separator, so the folder field needs its own trailing
            // slash: "Anim/" becomes "Anim/En" unless LangChoiceIndex is 1.
            folder = $"{folder}{(LanguageManager.LangChoiceIndex == 1 ? "Zh" : "En")}";
            Sprite[] sprites = Resources.LoadAll<Sprite>(folder);
            if (sprites != null) {
                // Loaded sprites join any assigned in the inspector, and the whole list is sorted
                // together.
                SpriteFrames.AddRange(sprites);
            }
            SpriteFrames.Sort(SortByName);
        }
        /// <summary>
        /// idx must lie inside SpriteFrames, so Stop and Rewind need at least one frame.
        /// </summary>
        private void SetSprite(int idx) {
            ImageSource.sprite = SpriteFrames[idx];
        }
        /// <summary>
        /// A coroutine starts only when none is marked playing; otherwise only the direction
        /// changes, so a running pass turns around at its current frame. After Pause, playback
        /// resumes from mCurFrame.
        /// </summary>
        public void Play() {
            if (!IsPlaying) {
                StopAllCoroutines();
                StartCoroutine(Playing());
            }
            IsPlaying = true;
            Foward = true;
        }
        public void PlayReverse() {
            if (!IsPlaying) {
                StopAllCoroutines();
                StartCoroutine(Playing());
            }
            IsPlaying = true;
            Foward = false;
        }
        IEnumerator Playing() {
            if (FrameCount == 0) yield break;
            while (mCurFrame < FrameCount && mCurFrame >= 0)
            {
                while (!IsPlaying) yield return 0;
                SetSprite(mCurFrame);
                // At the default FPS of 5 each frame shows for 0.2 s; the defeat frames at 25 FPS
                // show for 0.04 s.
                yield return new WaitForSeconds(1f/FPS);
                if (Foward) {
                    mCurFrame++;
                } else {
                    mCurFrame--;
                }
                // Without Loop the out-of-range index ends the while loop: with 4 frames going
                // forward, index 4 after frame 3 exits. With Loop the index jumps back to the
                // first frame for the direction, so the pass never ends.
                if (mCurFrame >= FrameCount || mCurFrame < 0) {
                    if (Loop) {
                        mCurFrame = Foward ? 0 : FrameCount - 1;
                    }
                }
            }
            IsPlaying = false;
            if (SelfDestroy) {
                Destroy(gameObject);
            }
        }
        IEnumerator Playing_Twice() {
            if (FrameCount == 0) yield break;
            while (mCurFrame < FrameCount && mCurFrame >= 0)
            {
                while (!IsPlaying) yield return 0;
                SetSprite(mCurFrame);
                yield return new WaitForSeconds(1f/FPS);
                if (Foward) {
                    mCurFrame++;
                } else {
                    mCurFrame--;
                }
                if (mCurFrame >= FrameCount || mCurFrame < 0) {
                    if (Loop) {
                        mCurFrame = Foward ? 0 : FrameCount - 1;
                    }
                }
            }
            // Restarts at the first frame for the current direction for the second pass, which is
            // reached only when Loop is off.
            mCurFrame = Foward ? 0 : FrameCount - 1;
            while (mCurFrame < FrameCount && mCurFrame >= 0)
            {
                while (!IsPlaying) yield return 0;
                SetSprite(mCurFrame);
                yield return new WaitForSeconds(1f/FPS);
                if (Foward) {
                    mCurFrame++;
                } else {
                    mCurFrame--;
                }
                if (mCurFrame >= FrameCount || mCurFrame < 0) {
                    if (Loop) {
                        mCurFrame = Foward ? 0 : FrameCount - 1;
                    }
                }
            }
            IsPlaying = false;
            if (SelfDestroy) {
                Destroy(gameObject);
            }
        }
        public void Pause() {
            IsPlaying = false;
        }
        public void Stop() {
            StopAllCoroutines();
            mCurFrame = 0;
            SetSprite(mCurFrame);
            IsPlaying = false;
        }
        public void Rewind() {
            // Resetting before Play makes a fresh coroutine start from the beginning; if one is
            // already playing, only its index jumps back.
            mCurFrame = 0;
            SetSprite(mCurFrame);
            Play();
        }
    }
}

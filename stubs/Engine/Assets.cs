// Stand-in for the Unity engine's assets and renderers: Resources, textures, sprites, materials, audio, camera, scenes; nothing is drawn or played.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Unity.Collections;

namespace UnityEngine
{
    // The asset database as the host fills it; Load returns null and LoadAll an empty array for what is missing.
    public static class Resources
    {
        private static readonly object s_Lock = new object();
        private static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();

        // Host side: puts an asset under a Resources path (no extension, '/' separated, e.g. "Prefabs/Reborn").
        public static void Add(string path, Object asset)
        {
            lock (s_Lock)
            {
                s_Assets[Normalize(path)] = asset;
            }
        }

        internal static void Clear()
        {
            lock (s_Lock)
            {
                s_Assets.Clear();
            }
        }

        private static string Normalize(string path)
        {
            return path.Replace('\\', '/').Trim('/');
        }

        public static Object Load(string path)
        {
            lock (s_Lock)
            {
                return s_Assets.TryGetValue(Normalize(path), out Object o) && o != null ? o : null;
            }
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string folder = Normalize(path);
            List<T> found = new List<T>();
            lock (s_Lock)
            {
                foreach (KeyValuePair<string, Object> kv in s_Assets)
                {
                    bool inside = folder.Length == 0 || kv.Key == folder || kv.Key.StartsWith(folder + "/", StringComparison.Ordinal);
                    if (inside && kv.Value is T t && t != null)
                    {
                        found.Add(t);
                    }
                }
            }
            return found.ToArray();
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Unloads nothing and returns a new operation, unlike Unity, which frees unreferenced
            // assets.
            return new AsyncOperation();
        }
    }

    public class AsyncOperation : YieldInstruction
    {
    }

    public enum TextureFormat
    {
        Alpha8 = 1,
        RGBA32 = 4,
        BGRA32 = 14,
        RG16 = 62
    }

    public enum RenderTextureFormat
    {
        BGRA32 = 20
    }

    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1
    }

    public class Texture : Object
    {
        internal int m_Width;
        internal int m_Height;

        public int width
        {
            get { return m_Width; }
        }

        public int height
        {
            get { return m_Height; }
        }

        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    // Holds its size and raw bytes; nothing is uploaded.
    public sealed class Texture2D : Texture
    {
        private readonly TextureFormat m_Format;
        private byte[] m_Data;
        private GCHandle m_Pin;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            m_Width = width;
            m_Height = height;
            m_Format = textureFormat;
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear) : this(width, height, textureFormat, mipChain)
        {
        }

        private int BytesPerPixel
        {
            get
            {
                switch (m_Format)
                {
                    case TextureFormat.Alpha8:
                        return 1;
                    case TextureFormat.RG16:
                        return 2;
                    default:
                        return 4;
                }
            }
        }

        private byte[] Data
        {
            get
            {
                if (m_Data == null || m_Data.Length != m_Width * m_Height * BytesPerPixel)
                {
                    m_Data = new byte[m_Width * m_Height * BytesPerPixel];
                }
                return m_Data;
            }
        }

        // Reads the PNG/JPG header for the size (as the engine resizes the texture); the pixels stay blank.
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24)
            {
                return false;
            }
            if (data[0] == 0x89 && data[1] == 0x50 && data[2] == 0x4E && data[3] == 0x47)
            {
                m_Width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
                m_Height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
                return true;
            }
            if (data[0] == 0xFF && data[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < data.Length && data[i] == 0xFF)
                {
                    byte marker = data[i + 1];
                    int len = data[i + 2] << 8 | data[i + 3];
                    if (marker >= 0xC0 && marker <= 0xC3)
                    {
                        m_Height = data[i + 5] << 8 | data[i + 6];
                        m_Width = data[i + 7] << 8 | data[i + 8];
                        return true;
                    }
                    i += 2 + len;
                }
            }
            return false;
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= m_Width || y >= m_Height)
            {
                return;
            }
            byte[] d = Data;
            int bpp = BytesPerPixel;
            int i = (y * m_Width + x) * bpp;
            byte r = ToByte(color.r);
            byte g = ToByte(color.g);
            byte b = ToByte(color.b);
            byte a = ToByte(color.a);
            switch (m_Format)
            {
                case TextureFormat.Alpha8:
                    d[i] = a;
                    break;
                case TextureFormat.RG16:
                    d[i] = r;
                    d[i + 1] = g;
                    break;
                case TextureFormat.BGRA32:
                    d[i] = b;
                    d[i + 1] = g;
                    d[i + 2] = r;
                    d[i + 3] = a;
                    break;
                default:
                    d[i] = r;
                    d[i + 1] = g;
                    d[i + 2] = b;
                    d[i + 3] = a;
                    break;
            }
        }

        private static byte ToByte(float f)
        {
            return (byte)Math.Round(Mathf.Clamp01(f) * 255f);
        }

        /// <summary>
        /// Does nothing here, unlike Unity, which uploads the pixel data to the GPU.
        /// </summary>
        public void Apply()
        {
        }

        // The address of the texture's pixel bytes, pinned for the texture's life (a native plugin may write into it).
        public IntPtr GetNativeTexturePtr()
        {
            if (!m_Pin.IsAllocated || m_Pin.Target != Data)
            {
                if (m_Pin.IsAllocated)
                {
                    m_Pin.Free();
                }
                m_Pin = GCHandle.Alloc(Data, GCHandleType.Pinned);
            }
            return m_Pin.AddrOfPinnedObject();
        }

        /// <summary>
        /// Leaves the pixels unchanged, unlike Unity, which copies them from the active render
        /// target.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
        }

        public NativeArray<T> GetRawTextureData<T>() where T : struct
        {
            return NativeArray<T>.Over(Data);
        }
    }

    public sealed class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            m_Width = width;
            m_Height = height;
        }

        public static RenderTexture active { get; set; }
    }

    public sealed class WebCamDevice
    {
        public string name { get; internal set; }
    }

    // No camera is attached unless the host plugs one in: devices is empty and nothing plays.
    public sealed class WebCamTexture : Texture
    {
        private static readonly List<string> s_Devices = new List<string>();
        private readonly string m_DeviceName;

        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight, int requestedFPS)
        {
            m_DeviceName = deviceName;
            m_Width = requestedWidth;
            m_Height = requestedHeight;
        }

        // Host side: plugs in (true) or unplugs (false) a camera or capture card.
        public static void SetDevice(string deviceName, bool plugged)
        {
            s_Devices.Remove(deviceName);
            if (plugged)
            {
                s_Devices.Add(deviceName);
            }
        }

        public static WebCamDevice[] devices
        {
            get { return s_Devices.ConvertAll(n => new WebCamDevice { name = n }).ToArray(); }
        }

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = s_Devices.Contains(m_DeviceName);
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        internal Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // The pivot argument is dropped here, while Unity keeps it on the sprite.
            return new Sprite { texture = texture, rect = rect };
        }
    }

    // Keeps what is set on it; no shader is loaded, so it answers to every property name.
    public class Material : Object
    {
        private readonly Dictionary<string, object> m_Properties = new Dictionary<string, object>();
        private readonly HashSet<string> m_Keywords = new HashSet<string>();

        public void SetTexture(string name, Texture value)
        {
            m_Properties[name] = value;
        }

        public void SetFloat(string name, float value)
        {
            m_Properties[name] = value;
        }

        public void SetColor(string name, Color value)
        {
            m_Properties[name] = value;
        }

        public bool HasProperty(string name)
        {
            return true;
        }

        public void EnableKeyword(string keyword)
        {
            m_Keywords.Add(keyword);
        }

        public void DisableKeyword(string keyword)
        {
            m_Keywords.Remove(keyword);
        }

        public bool IsKeywordEnabled(string keyword)
        {
            return m_Keywords.Contains(keyword);
        }
    }

    public sealed class Font : Object
    {
    }

    public sealed class AudioClip : Object
    {
        // Seconds; 0 for a blank clip. Host side: a test sets the length of the clip it puts under Resources.
        public float length { get; set; }
    }

    // Holds clip and settings; no sound device here, so a clip "plays" for its length (0 for a blank clip) or until stopped if looping.
    public sealed class AudioSource : Behaviour
    {
        private bool m_Playing;
        private float m_StartTime;

        public AudioClip clip { get; set; }

        public bool loop { get; set; }

        public float volume { get; set; } = 1f;

        public float pitch { get; set; } = 1f;

        public bool isPlaying
        {
            get { return m_Playing && clip != null && (loop || Time.s_Time - m_StartTime < clip.length); }
        }

        public void Play()
        {
            m_Playing = true;
            m_StartTime = Time.s_Time;
        }

        public void Stop()
        {
            m_Playing = false;
        }
    }

    public sealed class Camera : Behaviour
    {
        public RenderTexture targetTexture { get; set; }

        // The first enabled camera of the live scene (scenes carry no tags here).
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Scene.LiveObjects())
                {
                    Camera c = go.GetComponent<Camera>();
                    if (c != null && c.isActiveAndEnabled)
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Draws nothing, unlike Unity, which renders the camera's view.
        /// </summary>
        public void Render()
        {
        }

        // An orthographic 1:1 mapping from screen pixels to world units.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return position;
        }
    }

    public sealed class Canvas : Behaviour
    {
    }

    public sealed class Animator : Behaviour
    {
        /// <summary>
        /// Ignored here, while Unity sets the trigger parameter on the animator.
        /// </summary>
        public void SetTrigger(string name)
        {
        }
    }

    public static class Graphics
    {
        /// <summary>
        /// Runs nothing, unlike Unity, which executes the buffer's commands.
        /// </summary>
        public static void ExecuteCommandBuffer(Rendering.CommandBuffer buffer)
        {
        }
    }

    public static class GL
    {
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void RenderEvent(int eventID);

        // Calls the plugin's render-event function at once (there is no render thread here).
        public static void IssuePluginEvent(IntPtr callback, int eventID)
        {
            if (callback != IntPtr.Zero)
            {
                Marshal.GetDelegateForFunctionPointer<RenderEvent>(callback)(eventID);
            }
        }
    }
}

namespace UnityEngine.Rendering
{
    // Records nothing: there is no GPU here.
    public sealed class CommandBuffer
    {
        public void Clear()
        {
        }

        public void IssuePluginCustomTextureUpdateV2(IntPtr callback, Texture targetTexture, uint userData)
        {
        }
    }

    public struct AsyncGPUReadbackRequest
    {
        private byte[] m_Data;

        internal AsyncGPUReadbackRequest(byte[] data)
        {
            m_Data = data;
        }

        public bool done
        {
            // Done at once and never in error, while Unity completes a readback some frames later
            // and may report errors.
            get { return true; }
        }

        public bool hasError
        {
            get { return false; }
        }

        public NativeArray<T> GetData<T>() where T : struct
        {
            return NativeArray<T>.Over(m_Data);
        }
    }

    public static class AsyncGPUReadback
    {
        public static AsyncGPUReadbackRequest Request(Texture src)
        {
            // Gives zeroed bytes of 4 per pixel, whatever the texture holds, unlike Unity, which
            // reads back the texture's actual pixels.
            return new AsyncGPUReadbackRequest(new byte[src.width * src.height * 4]);
        }
    }
}

namespace UnityEngine.U2D
{
    // Atlas art is not shipped: an atlas holds the blank sprites that the host packs into it.
    public sealed class SpriteAtlas : Object
    {
        private readonly List<Sprite> m_Sprites = new List<Sprite>();

        // Host side: packs a blank sprite of each name into the atlas, as the editor packs the art.
        public void Add(params string[] names)
        {
            foreach (string n in names)
            {
                m_Sprites.Add(new Sprite { name = n });
            }
        }

        public int spriteCount
        {
            get { return m_Sprites.Count; }
        }

        public int GetSprites(Sprite[] sprites)
        {
            int n = Math.Min(sprites.Length, m_Sprites.Count);
            m_Sprites.CopyTo(0, sprites, 0, n);
            return n;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        internal static string s_ActiveName = "";

        // Scenes are not written: the name is recorded and logged.
        public static void LoadScene(string sceneName)
        {
            s_ActiveName = sceneName;
            Debug.Log("LoadScene: " + sceneName);
        }
    }
}

namespace UnityEngine.Video
{
    // The scripts import this namespace; none of its members is called.
    public sealed class VideoPlayer : Behaviour
    {
    }
}

namespace Unity.Collections
{
    // A view over managed bytes, standing in for native memory.
    public struct NativeArray<T> where T : struct
    {
        private T[] m_Array;

        internal static NativeArray<T> Over(byte[] bytes)
        {
            NativeArray<T> a = new NativeArray<T>();
            // For byte the array shares the given bytes; for any other type it is a copy, so later
            // writes to the texture do not show in it.
            if (typeof(T) == typeof(byte))
            {
                a.m_Array = (T[])(object)bytes;
            }
            else
            {
                a.m_Array = System.Runtime.InteropServices.MemoryMarshal.Cast<byte, T>(bytes).ToArray();
            }
            return a;
        }

        public void CopyTo(T[] array)
        {
            if (array.Length != m_Array.Length)
            {
                throw new ArgumentException("source and destination length must be the same");
            }
            Array.Copy(m_Array, array, array.Length);
        }
    }
}

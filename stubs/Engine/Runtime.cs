// Stand-in for the Unity engine's runtime services: Input, Time, Debug, Application, Screen, Cursor, SystemInfo, IMGUI, Microphone, attributes.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace UnityEngine
{
    /// <summary>
    /// Internal in this stub, while Unity's Debug.LogException is public.
    /// </summary>
    public enum KeyCode
    {
        None = 0,
        Tab = 9,
        Escape = 27,
        Alpha1 = 49,
        Alpha2 = 50,
        BackQuote = 96,
        A = 97,
        B = 98,
        C = 99,
        D = 100,
        E = 101,
        F = 102,
        G = 103,
        H = 104,
        I = 105,
        J = 106,
        K = 107,
        L = 108,
        M = 109,
        N = 110,
        O = 111,
        P = 112,
        Q = 113,
        R = 114,
        S = 115,
        T = 116,
        U = 117,
        V = 118,
        W = 119,
        X = 120,
        Y = 121,
        Z = 122,
        F1 = 282,
        F2 = 283,
        F3 = 284,
        F11 = 292,
        F12 = 293,
        RightShift = 303,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306,
        Mouse0 = 323,
        Mouse1 = 324
    }

    // Keyboard and mouse as the host sets them; with nothing set no key is down. Down/Up are per frame.
    public static class Input
    {
        private static readonly object s_Lock = new object();
        private static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        private static HashSet<KeyCode> s_PendingDown = new HashSet<KeyCode>();
        private static HashSet<KeyCode> s_PendingUp = new HashSet<KeyCode>();
        private static HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        private static HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
        private static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        private static Vector3 s_MousePosition;

        // Host side: press (true) or release (false) a key or mouse button (KeyCode.Mouse0/Mouse1); seen from the next frame.
        public static void SetKey(KeyCode key, bool down)
        {
            lock (s_Lock)
            {
                if (down && s_Held.Add(key))
                {
                    s_PendingDown.Add(key);
                }
                else if (!down && s_Held.Remove(key))
                {
                    s_PendingUp.Add(key);
                }
            }
        }

        // Host side: the pointer position in screen pixels (origin bottom left).
        public static void SetMousePosition(Vector3 position)
        {
            lock (s_Lock)
            {
                s_MousePosition = position;
            }
        }

        // Host side: the value GetAxis returns for an axis ("Mouse X", "Mouse Y", "Mouse ScrollWheel") until set again.
        public static void SetAxis(string axisName, float value)
        {
            lock (s_Lock)
            {
                s_Axes[axisName] = value;
            }
        }


        internal static void BeginFrame()
        {
            lock (s_Lock)
            {
                s_Down = s_PendingDown;
                s_Up = s_PendingUp;
                s_PendingDown = new HashSet<KeyCode>();
                s_PendingUp = new HashSet<KeyCode>();
            }
        }

        internal static void Reset()
        {
            lock (s_Lock)
            {
                s_Held.Clear();
                s_PendingDown.Clear();
                s_PendingUp.Clear();
                s_Down.Clear();
                s_Up.Clear();
                s_Axes.Clear();
                s_MousePosition = Vector3.zero;
            }
        }

        public static bool GetKey(KeyCode key)
        {
            lock (s_Lock)
            {
                return s_Held.Contains(key) || s_Down.Contains(key);
            }
        }

        public static bool GetKeyDown(KeyCode key)
        {
            lock (s_Lock)
            {
                return s_Down.Contains(key);
            }
        }

        public static bool GetKeyDown(string name)
        {
            return GetKeyDown(KeyFromName(name));
        }

        public static bool GetKeyUp(KeyCode key)
        {
            lock (s_Lock)
            {
                return s_Up.Contains(key);
            }
        }

        public static bool anyKeyDown
        {
            get
            {
                lock (s_Lock)
                {
                    return s_Down.Count > 0;
                }
            }
        }

        public static float GetAxis(string axisName)
        {
            lock (s_Lock)
            {
                return s_Axes.TryGetValue(axisName, out float v) ? v : 0f;
            }
        }

        public static Vector3 mousePosition
        {
            get
            {
                lock (s_Lock)
                {
                    return s_MousePosition;
                }
            }
        }

        private static KeyCode KeyFromName(string name)
        {
            if (name.Length == 1)
            {
                char c = char.ToLowerInvariant(name[0]);
                if (c >= 'a' && c <= 'z' || c >= '0' && c <= '9')
                {
                    return (KeyCode)c;
                }
            }
            foreach (KeyCode k in Enum.GetValues(typeof(KeyCode)))
            {
                if (string.Equals(k.ToString(), name.Replace(" ", ""), StringComparison.OrdinalIgnoreCase))
                {
                    return k;
                }
            }
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }
    }

    public static class Time
    {
        private static readonly Stopwatch s_Clock = Stopwatch.StartNew();
        private static float s_DeltaTime;
        private static int s_FrameCount;
        internal static float s_Time;

        public static float deltaTime
        {
            get { return s_DeltaTime; }
        }

        public static int frameCount
        {
            get { return s_FrameCount; }
        }

        public static float realtimeSinceStartup
        {
            get { return (float)s_Clock.Elapsed.TotalSeconds; }
        }

        internal static void Advance(float dt)
        {
            s_DeltaTime = dt;
            s_Time += dt;
            s_FrameCount++;
        }

        internal static void Reset()
        {
            s_DeltaTime = 0f;
            s_Time = 0f;
            s_FrameCount = 0;
        }
    }

    public enum LogType
    {
        Error = 0,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Write(LogType.Log, message);
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, message);
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, message);
        }

        internal static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message + "\n" + exception.StackTrace);
        }

        private static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            string stack = StackTraceUtility.ExtractStackTrace();
            if (type == LogType.Log)
            {
                Console.Out.WriteLine(text);
            }
            else
            {
                Console.Error.WriteLine(type + ": " + text);
            }
            Application.Raise(text, stack, type);
        }
    }

    public static class StackTraceUtility
    {
        public static string ExtractStackTrace()
        {
            return new StackTrace(1, true).ToString();
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        LinuxPlayer = 13
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceivedThreaded;

        internal static void Raise(string condition, string stackTrace, LogType type)
        {
            LogCallback handler = logMessageReceivedThreaded;
            if (handler != null)
            {
                handler(condition, stackTrace, type);
            }
        }

        public static string streamingAssetsPath
        {
            get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); }
        }

        /// <summary>
        /// Both paths sit under the program's base directory here, and this getter creates its
        /// folder; Unity's players point persistentDataPath at a per-user folder instead.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Path.Combine(AppContext.BaseDirectory, "PersistentData");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// Only player values come back here, picked by the host OS, while Unity reports
        /// WindowsEditor or OSXEditor when run in the editor.
        /// </summary>
        public static RuntimePlatform platform
        {
            get
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    return RuntimePlatform.WindowsPlayer;
                }
                if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
                {
                    return RuntimePlatform.OSXPlayer;
                }
                return RuntimePlatform.LinuxPlayer;
            }
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920 by 1080 in this stub, whatever the window; Unity reports the current
        /// window or screen size in pixels.
        /// </summary>
        public static int width
        {
            get { return 1920; }
        }

        public static int height
        {
            get { return 1080; }
        }
    }

    public enum CursorMode
    {
        Auto = 0
    }

    public enum CursorLockMode
    {
        None = 0,
        Locked = 1
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;

        public static CursorLockMode lockState { get; set; } = CursorLockMode.None;

        /// <summary>
        /// Does nothing in this stub; Unity replaces the cursor image with the texture.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
        }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Always false in this stub, while Unity reports whether the graphics device supports
        /// async readback, as most current ones do.
        /// </summary>
        public static bool supportsAsyncGPUReadback
        {
            get { return false; }
        }

        private static string s_GraphicsDeviceVendor = "Stand-in";

        public static string graphicsDeviceVendor
        {
            get { return s_GraphicsDeviceVendor; }
        }

        // Host side: the vendor of the graphics card the host runs on.
        public static void SetGraphicsDeviceVendor(string vendor)
        {
            s_GraphicsDeviceVendor = vendor;
        }
    }

    // No microphone is plugged in unless the host adds one; a recording is a blank clip of the asked length.
    public static class Microphone
    {
        private static readonly List<string> s_Devices = new List<string>();

        // Host side: plugs in (true) or unplugs (false) a microphone.
        public static void SetDevice(string deviceName, bool plugged)
        {
            s_Devices.Remove(deviceName);
            if (plugged)
            {
                s_Devices.Add(deviceName);
            }
        }

        public static string[] devices
        {
            get { return s_Devices.ToArray(); }
        }

        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            return s_Devices.Count == 0 ? null : new AudioClip { name = "Microphone", length = lengthSec };
        }

        public static void End(string deviceName)
        {
        }

        /// <summary>
        /// Always 0 in this stub, so a recording never seems to advance; Unity returns the sample
        /// position the recording has reached.
        /// </summary>
        public static int GetPosition(string deviceName)
        {
            return 0;
        }
    }

    // ---- immediate-mode GUI (OnGUI) ----

    public sealed class Event
    {
        public static Event current { get; internal set; } = new Event();

        public Vector2 mousePosition { get; internal set; }
    }

    public enum TextAnchor
    {
        UpperLeft = 0,
        UpperCenter = 1
    }

    public sealed class GUIStyleState
    {
        public Color textColor { get; set; }
    }

    public sealed class GUIStyle
    {
        public GUIStyleState normal { get; } = new GUIStyleState();

        public TextAnchor alignment { get; set; }

        public bool wordWrap { get; set; }
    }

    public static class GUI
    {
        /// <summary>
        /// Draws nothing in this stub; Unity draws the text when called from OnGUI.
        /// </summary>
        public static void Label(Rect position, string text)
        {
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
        }
    }

    // ---- attributes ----

    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type requiredComponent)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName, int order)
        {
        }
    }
}

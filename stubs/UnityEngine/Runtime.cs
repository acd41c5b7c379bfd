// Stand-in for Unity's runtime services: Time, Application, Debug (printed to the console with its
// level), PlayerPrefs (a file in persistentDataPath), Screen/SystemInfo/QualitySettings (fixed device
// values), Input (no device: nothing is down; a test may put a finger in Input.Touches), the yield
// instructions and AsyncOperation, and the editor attributes the game's classes carry.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// These are plain writable fields that any code may set. In Unity, time, deltaTime,
        /// realtimeSinceStartup, frameCount and renderedFrameCount are read-only properties.
        /// </summary>
        public static float time;
        public static float deltaTime = Engine.FrameStep;
        // FixedUpdate runs once per frame here, so its step is the frame's.
        public static float fixedDeltaTime = Engine.FrameStep;
        public static float timeScale = 1f;
        public static float realtimeSinceStartup;
        public static int frameCount;
        public static int renderedFrameCount;
    }

    public enum RuntimePlatform
    {
        LinuxPlayer = 13,
        Android = 11,
        IPhonePlayer = 8
    }

    public enum SystemLanguage
    {
        English = 10,
        Portuguese = 28,
        Russian = 30,
        Spanish = 34
    }

    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;

        public static int targetFrameRate = -1;
        /// <summary>
        /// version and identifier are fixed strings here, while Unity reports the values set in the
        /// project's player settings. systemLanguage and platform are likewise fixed instead of
        /// being read from the device.
        /// </summary>
        public static string version = "1.0";
        public static string identifier = "com.game.raft";
        public static SystemLanguage systemLanguage = SystemLanguage.English;
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;

        public static bool isPlaying
        {
            get { return true; }
        }

        public static string persistentDataPath
        {
            get { return Engine.PersistentDataPath; }
        }

        public static void Quit()
        {
            // Only logs and sets Engine.QuitRequested; the process is not ended by this call,
            // unlike Unity's, which closes the player.
            Debug.Log("Application.Quit");
            Engine.QuitRequested = true;
        }

        public static void OpenURL(string url)
        {
            // Only logs the address; Unity's OpenURL hands it to the system to open.
            Debug.Log("Application.OpenURL " + url);
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
            logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
        }
    }

    public static class Debug
    {
        private static void Write(LogType type, object message, string stackTrace)
        {
            var text = message == null ? "Null" : message.ToString();
            Console.WriteLine("[" + type + "] " + text);
            Application.RaiseLog(text, stackTrace ?? string.Empty, type);
        }

        public static void Log(object message)
        {
            // Log, LogWarning and LogError pass an empty stack trace to the log events, where
            // Unity by default passes the caller's stack trace.
            Write(LogType.Log, message, null);
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, message, null);
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, message, null);
        }

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace);
            Console.WriteLine(exception.StackTrace);
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, object> _values;

        private static string FilePath
        {
            get { return Path.Combine(Engine.PersistentDataPath, "PlayerPrefs.json"); }
        }

        private static Dictionary<string, object> Values
        {
            get
            {
                if (_values == null)
                {
                    _values = File.Exists(FilePath)
                        ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, object>();
                }
                return _values;
            }
        }

        internal static void Reload()
        {
            _values = null;
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out var v) && (v is long || v is int) ? Convert.ToInt32(v) : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return Values.TryGetValue(key, out var v) && (v is double || v is float) ? Convert.ToSingle(v) : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = (long)value;
        }

        public static void SetFloat(string key, float value)
        {
            Values[key] = (double)value;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
        }

        public static void Save()
        {
            if (_values != null)
            {
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(_values));
            }
        }
    }

    public struct Resolution
    {
        public int width;
        public int height;
    }

    public static class Screen
    {
        /// <summary>
        /// These are fixed, writable fields. In Unity, width and height are read-only and follow
        /// the actual window, changing only through calls such as Screen.SetResolution.
        /// </summary>
        public static int width = 1920;
        public static int height = 1080;
        public static int sleepTimeout;

        public static Resolution currentResolution
        {
            get { return new Resolution { width = width, height = height }; }
        }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// These are fixed values rather than the device's, which Unity reads from the hardware;
        /// only operatingSystem comes from the running system.
        /// </summary>
        public static string deviceModel = "Stand-in device";
        public static string deviceUniqueIdentifier = "standin-device-0001";
        public static int graphicsShaderLevel = 50;
        public static string operatingSystem = Environment.OSVersion.ToString();
        public static string processorType = "x86_64";
        public static int systemMemorySize = 4096;
    }

    public static class QualitySettings
    {
        /// <summary>
        /// The empty body changes nothing, whereas Unity switches to the quality level at that
        /// index.
        /// </summary>
        public static void SetQualityLevel(int index)
        {
        }
    }

    public enum KeyCode
    {
        None = 0,
        Space = 32,
        UpArrow = 273,
        DownArrow = 274
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }

    // No device: no key or button is ever down. No finger is on the screen unless a test puts one in
    // Touches, as a device would report it.
    public static class Input
    {
        public static bool multiTouchEnabled = true;

        public static readonly List<Touch> Touches = new List<Touch>();

        public static bool anyKey
        {
            get { return false; }
        }

        public static int touchCount
        {
            get { return Touches.Count; }
        }

        public static Vector3 mousePosition
        {
            get { return Vector3.zero; }
        }

        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= Touches.Count)
            {
                throw new ArgumentException("Index out of bounds.");
            }
            return Touches[index];
        }

        public static float GetAxis(string axisName)
        {
            return 0f;
        }

        public static bool GetKey(KeyCode key)
        {
            return false;
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return false;
        }

        public static bool GetMouseButton(int button)
        {
            return false;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return false;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return false;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        internal readonly System.Collections.IEnumerator Routine;
        internal readonly Stack<System.Collections.IEnumerator> Stack = new Stack<System.Collections.IEnumerator>();
        internal object Wait;
        internal int WaitFrame;
        internal bool WaitEndOfFrame;
        internal float ResumeAt;
        internal bool Done;

        internal Coroutine(MonoBehaviour owner, System.Collections.IEnumerator routine)
        {
            Owner = owner;
            Routine = routine;
            Stack.Push(routine);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public class WaitForSecondsRealtime : YieldInstruction
    {
        public float waitTime;

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal string SceneName;
        private bool _isDone;

        public bool allowSceneActivation = true;

        public float progress { get; internal set; }

        public bool isDone
        {
            get { return _isDone; }
        }

        internal void Finish()
        {
            progress = 1f;
            _isDone = true;
        }
    }

    public enum RuntimeInitializeLoadType
    {
        AfterSceneLoad = 0,
        BeforeSceneLoad = 1
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType)
        {
            this.loadType = loadType;
        }

        public RuntimeInitializeLoadType loadType { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class PropertyAttribute : Attribute
    {
    }

    public sealed class HeaderAttribute : PropertyAttribute
    {
        public readonly string header;

        public HeaderAttribute(string header)
        {
            this.header = header;
        }
    }

    public sealed class RangeAttribute : PropertyAttribute
    {
        public readonly float min;
        public readonly float max;

        public RangeAttribute(float min, float max)
        {
            this.min = min;
            this.max = max;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;

        public Type m_Type1;

        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }

        public RequireComponent(Type requiredComponent, Type requiredComponent2)
        {
            m_Type0 = requiredComponent;
            m_Type1 = requiredComponent2;
        }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ContextMenu : Attribute
    {
        public readonly string menuItem;

        public ContextMenu(string itemName)
        {
            menuItem = itemName;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName)
        {
            this.oldName = oldName;
        }

        public string oldName { get; }
    }
}

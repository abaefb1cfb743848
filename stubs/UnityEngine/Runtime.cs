// Stand-in for UnityEngine's runtime services: Time, Debug, Application, Screen, Input, PlayerPrefs,
// Resources, Sprite, Texture2D, AssetBundle, WWW, Font, Camera, and AndroidJavaClass/AndroidJavaObject
// (the device: each call is logged and answered by a placeholder).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace UnityEngine
{
    /// <summary>
    /// Unity-style queries are answered from process state: Time reads the PlayerLoop clock,
    /// Application and PlayerPrefs use environment variables and a JSON file, and Input holds
    /// host-set events until Clear empties them after a frame. Debug writes each message to the
    /// console under a lock and forwards it to Application's logMessageReceived. Resources,
    /// AssetBundle and Font return placeholders without pixel or glyph data. WWW fetches on its own
    /// thread, and the Android classes log each call instead of reaching a Java runtime.
    /// </summary>
    public static class Time
    {
        public static float time => (float)PlayerLoop.sTime;
        public static float deltaTime => PlayerLoop.FrameTime;
        /// <summary>Advances with the frames, as the game time does.</summary>
        public static float realtimeSinceStartup => (float)PlayerLoop.sTime;
    }

    public enum LogType
    {
        Error = 0,
        Warning = 2,
        Log = 3,
        Exception = 4,
    }

    public static class Debug
    {
        static readonly object sLock = new object();

        static void Write(LogType type, string prefix, object message)
        {
            // Line breaks are flattened into a literal \n so each message stays on one console
            // line, whereas Unity keeps them.
            string text = (null == message ? "Null" : message.ToString()).Replace("\r", "").Replace("\n", "\\n");
            lock (sLock)
            {
                Console.WriteLine(prefix + text);
                Application.Raise(text, type);
            }
        }

        public static void Log(object message) => Write(LogType.Log, "[log] ", message);
        public static void LogWarning(object message) => Write(LogType.Warning, "[warning] ", message);
        public static void LogError(object message) => Write(LogType.Error, "[error] ", message);

        public static void LogException(Exception exception)
        {
            // Only the first stack frame is kept, appended to the message, whereas Unity logs the
            // full trace.
            string where = exception.StackTrace?.Split('\n').FirstOrDefault()?.Trim();
            Write(LogType.Exception, "[error] ", exception.GetType().FullName + ": " + exception.Message + (null == where ? "" : " " + where));
        }
    }

    public enum RuntimePlatform
    {
        WindowsPlayer = 2,
        WindowsWebPlayer = 5,
        Android = 11,
        LinuxPlayer = 13,
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        /// <summary>Every message that Debug writes.</summary>
        public static event LogCallback logMessageReceived;

        /// <summary>
        /// Listeners always get an empty stackTrace here, unlike Unity, which passes the stack
        /// trace.
        /// </summary>
        internal static void Raise(string text, LogType type) => logMessageReceived?.Invoke(text, string.Empty, type);

        /// <summary>The RuntimePlatform named by UNITY_PLATFORM; LinuxPlayer when unset.</summary>
        public static RuntimePlatform platform
        {
            get
            {
                RuntimePlatform platform;
                string name = Environment.GetEnvironmentVariable("UNITY_PLATFORM");
                return Enum.TryParse(name, out platform) ? platform : RuntimePlatform.LinuxPlayer;
            }
        }

        /// <summary>The folder named by UNITY_PERSISTENT_DATA_PATH; persistent/ under the working
        /// folder when unset.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                path = Path.GetFullPath(string.IsNullOrEmpty(path) ? "persistent" : path).TrimEnd('/');
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>Ends the run: the host stops after this frame.</summary>
        public static void Quit()
        {
            Debug.Log("Application.Quit");
            PlayerLoop.QuitRequested = true;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Screen size is fixed at 800 by 480, where Unity reports the real display.
        /// </summary>
        public static int width => 800;
        public static int height => 480;
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27,
    }

    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4,
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
        public int fingerId { get; set; }
    }

    /// <summary>Device input of the current frame; the host sets it before a frame and it is cleared
    /// after that frame.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> sKeysDown = new HashSet<KeyCode>();
        static readonly bool[] sMouseDown = new bool[3];
        static readonly bool[] sMouseUp = new bool[3];
        static Touch[] sTouches = new Touch[0];

        public static Vector3 mousePosition { get; private set; }
        public static bool GetKeyDown(KeyCode key) => sKeysDown.Contains(key);
        public static bool GetMouseButtonDown(int button) => sMouseDown[button];
        public static bool GetMouseButtonUp(int button) => sMouseUp[button];
        public static int touchCount => sTouches.Length;
        public static Touch[] touches => (Touch[])sTouches.Clone();

        #region host
        public static void HostKeyDown(KeyCode key) => sKeysDown.Add(key);

        public static void HostMouse(int button, bool down, Vector3 position)
        {
            if (down)
                sMouseDown[button] = true;
            else
                sMouseUp[button] = true;
            mousePosition = position;
        }

        public static void HostTouch(Vector2 position, TouchPhase phase)
        {
            sTouches = new[] { new Touch { position = position, phase = phase } };
        }

        internal static void Clear()
        {
            sKeysDown.Clear();
            Array.Clear(sMouseDown, 0, sMouseDown.Length);
            Array.Clear(sMouseUp, 0, sMouseUp.Length);
            sTouches = new Touch[0];
            EventSystems.EventSystem.current.mPointersOverUi.Clear();
        }
        #endregion
    }

    /// <summary>Kept in a file, PlayerPrefs.json, under persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, string> ReadAll()
        {
            if (!File.Exists(FilePath))
                return new Dictionary<string, string>();
            return JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, string>();
        }

        public static string GetString(string key, string defaultValue)
        {
            string value;
            return ReadAll().TryGetValue(key, out value) ? value : defaultValue;
        }

        public static string GetString(string key) => GetString(key, string.Empty);

        public static void SetString(string key, string value)
        {
            Dictionary<string, string> all = ReadAll();
            all[key] = value;
            // Each SetString rewrites the whole file at once, while Unity writes to disk on
            // PlayerPrefs.Save or at quit.
            File.WriteAllText(FilePath, JsonSerializer.Serialize(all));
        }

    }

    public class Texture2D : Object
    {
        public int width { get; }
        public int height { get; }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; }

        public Sprite(string name, Texture2D texture)
        {
            this.name = name;
            this.texture = texture;
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Sprite> sSprites = new Dictionary<string, Sprite>();

        /// <summary>A prefab that the host registered under that path, or a Sprite whose placeholder
        /// PNG lies at Resources/path.png beside the program; else null.</summary>
        public static Object Load(string path)
        {
            GameObject prefab = PlayerLoop.FindPrefab(path);
            if (null != prefab)
                return prefab;
            return LoadSprite(path);
        }

        public static T Load<T>(string path) where T : Object => Load(path) as T;

        static Sprite LoadSprite(string path)
        {
            Sprite sprite;
            if (sSprites.TryGetValue(path, out sprite))
                return sprite;
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".png");
            if (!File.Exists(file))
                return null;
            byte[] png = File.ReadAllBytes(file);
            int width = (png[16] << 24) | (png[17] << 16) | (png[18] << 8) | png[19];
            int height = (png[20] << 24) | (png[21] << 16) | (png[22] << 8) | png[23];
            sprite = new Sprite(Path.GetFileName(path), new Texture2D(width, height));
            sSprites[path] = sprite;
            return sprite;
        }
    }

    /// <summary>The stand-in's bundle format is UTF-8 text, one asset name a line.</summary>
    public class AssetBundle : Object
    {
        readonly HashSet<string> mNames;
        readonly Dictionary<string, Object> mAssets = new Dictionary<string, Object>();

        AssetBundle(IEnumerable<string> names) { mNames = new HashSet<string>(names); }

        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            string[] lines = Encoding.UTF8.GetString(binary).Split('\n').Select(l => l.Trim()).Where(l => 0 < l.Length).ToArray();
            return new AssetBundle(lines);
        }

        /// <summary>A blank placeholder of T with that name, when the bundle lists it.</summary>
        public T LoadAsset<T>(string name) where T : Object
        {
            if (!mNames.Contains(name))
                return null;
            Object asset;
            if (!mAssets.TryGetValue(name, out asset))
            {
                // Only Sprite and Texture2D are made, on blank 32 by 32 textures; any other T
                // gives null, where Unity loads an asset of that type.
                if (typeof(T) == typeof(Sprite))
                    asset = new Sprite(name, new Texture2D(32, 32));
                else if (typeof(T) == typeof(Texture2D))
                    asset = new Texture2D(32, 32) { name = name };
                else
                    return null;
                mAssets[name] = asset;
            }
            return asset as T;
        }

        /// <summary>As in Unity, the unloaded bundle is destroyed: it is null from then on.</summary>
        public void Unload(bool unloadAllLoadedObjects) => mDestroyed = true;
    }

    /// <summary>A GET of an http:// or file:// URL, done on a thread of its own (not the busy thread pool).</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient sClient = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        volatile bool mDone;
        volatile float mProgress;
        byte[] mBytes = new byte[0];
        string mError;

        public WWW(string url)
        {
            this.url = url;
            new Thread(Fetch) { IsBackground = true, Name = "www" }.Start();
        }

        public string url { get; }
        public bool isDone => mDone;
        public float progress => mProgress;
        public byte[] bytes => mBytes;
        public string text => Encoding.UTF8.GetString(mBytes);
        public string error => mError;
        public override bool keepWaiting => !mDone;

        void Fetch()
        {
            try
            {
                if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    string path = "/" + url.Substring(7).TrimStart('/');
                    if (File.Exists(path))
                        mBytes = File.ReadAllBytes(path);
                    else
                        mError = "Couldn't open file " + path;
                    return;
                }
                using (HttpResponseMessage response = sClient.Send(new HttpRequestMessage(HttpMethod.Get, url), HttpCompletionOption.ResponseHeadersRead))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        mError = (int)response.StatusCode + " " + response.ReasonPhrase;
                        return;
                    }
                    long? length = response.Content.Headers.ContentLength;
                    using (Stream stream = response.Content.ReadAsStream())
                    using (MemoryStream memory = new MemoryStream())
                    {
                        byte[] buffer = new byte[8192];
                        int read;
                        while (0 < (read = stream.Read(buffer, 0, buffer.Length)))
                        {
                            memory.Write(buffer, 0, read);
                            if (length > 0)
                                mProgress = Math.Min(0.99f, (float)memory.Length / length.Value);
                        }
                        mBytes = memory.ToArray();
                    }
                }
            }
            catch (Exception e)
            {
                mError = e.InnerException?.Message ?? e.Message;
            }
            finally
            {
                mProgress = 1f;
                mDone = true;
            }
        }

        /// <summary>
        /// Dispose does nothing, so a running fetch carries on, unlike Unity's WWW, which stops a
        /// pending request.
        /// </summary>
        public void Dispose() { }
    }

    public class Font : Object
    {
        public Font(string name) { this.name = name; }

        /// <summary>The font files under /usr/share/fonts, by name.</summary>
        public static string[] GetOSInstalledFontNames()
        {
            if (!Directory.Exists("/usr/share/fonts"))
                return new string[0];
            return Directory.EnumerateFiles("/usr/share/fonts", "*.*", SearchOption.AllDirectories)
                .Where(f => f.EndsWith(".ttf") || f.EndsWith(".otf") || f.EndsWith(".ttc"))
                .Select(Path.GetFileNameWithoutExtension).OrderBy(n => n).ToArray();
        }

        /// <summary>
        /// The size is ignored and no font file is opened; the Font only carries the requested
        /// name.
        /// </summary>
        public static Font CreateDynamicFontFromOSFont(string fontname, int size) => new Font(fontname);
    }

    /// <summary>An orthographic camera: orthographicSize is half the screen's height in world units,
    /// centred on the camera.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 2.4f;

        /// <summary>The first live camera.</summary>
        public static Camera main => PlayerLoop.sBehaviours.OfType<Camera>().FirstOrDefault(c => c.mLive);

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float unit = 2f * orthographicSize / Screen.height;
            Vector3 centre = transform.position;
            return new Vector3(centre.x + (position.x - Screen.width * 0.5f) * unit, centre.y + (position.y - Screen.height * 0.5f) * unit, centre.z + position.z);
        }
    }

    public class AndroidJavaObject : IDisposable
    {
        protected readonly string mName;

        internal AndroidJavaObject(string name, bool placeholder) { mName = name; }

        public AndroidJavaObject(string className, params object[] args)
        {
            mName = className;
            Debug.Log("android: new " + className + "(" + string.Join(", ", args) + ")");
        }

        /// <summary>
        /// Nothing reaches a Java VM: a string answer is the call's own text, an AndroidJavaObject
        /// answer a new placeholder, and any other type its default.
        /// </summary>
        protected static T Answer<T>(string what)
        {
            if (typeof(T) == typeof(string))
                return (T)(object)what;
            if (typeof(AndroidJavaObject).IsAssignableFrom(typeof(T)))
                return (T)(object)new AndroidJavaObject(what, true);
            return default(T);
        }

        public void Call(string methodName, params object[] args)
        {
            Debug.Log("android: " + mName + "." + methodName + "(" + string.Join(", ", args) + ")");
        }

        public T Call<T>(string methodName, params object[] args)
        {
            Call(methodName, args);
            return Answer<T>(mName + "." + methodName + "()");
        }

        public override string ToString() => mName;
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, true)
        {
            Debug.Log("android: class " + className);
        }

        public T GetStatic<T>(string fieldName)
        {
            Debug.Log("android: " + mName + "." + fieldName);
            return Answer<T>(mName + "." + fieldName);
        }

        public T CallStatic<T>(string methodName, params object[] args) => Call<T>(methodName, args);
    }
}

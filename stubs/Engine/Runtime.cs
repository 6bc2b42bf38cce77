// Stand-in for the game engine's runtime services: time, application, log, screen, input, saved
// preferences, yield instructions, and the components the scripts use (camera, renderers, 2D physics,
// audio, particles, canvas, immediate-mode GUI). Audio and particles print a line when they play.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale { get; set; } = 1;
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance(float frameTime)
        {
            frameCount++;
            deltaTime = frameTime * timeScale;
            time += deltaTime;
            realtimeSinceStartup += frameTime;
        }

        internal static void Reset()
        {
            timeScale = 1;
            deltaTime = time = realtimeSinceStartup = 0;
            frameCount = 0;
        }
    }

    public enum RuntimePlatform
    {
        WindowsPlayer,
        IPhonePlayer,
        Android,
        tvOS
    }

    public static class Application
    {
        /// <summary>Follows the build's platform define (UnityPlatform in Directory.Build.props).</summary>
        public static RuntimePlatform platform
        {
#if UNITY_TVOS
            get { return RuntimePlatform.tvOS; }
#elif UNITY_IOS
            get { return RuntimePlatform.IPhonePlayer; }
#elif UNITY_STANDALONE_WIN
            get { return RuntimePlatform.WindowsPlayer; }
#else
            get { return RuntimePlatform.Android; }
#endif
        }

        /// <summary>GAME_DATA_PATH when set (tests and runs give each their own folder), else a folder in the home.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-data");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void OpenURL(string url)
        {
            Console.WriteLine("[Application] open URL " + url);
        }

        public static void Quit()
        {
            Console.WriteLine("[Application] quit");
            Host.Quit();
        }
    }

    public static class Debug
    {
#if DEBUG
        public static bool isDebugBuild
        {
            get { return true; }
        }
#else
        public static bool isDebugBuild
        {
            get { return false; }
        }
#endif

        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class Screen
    {
        public static int width
        {
            get { return 1920; }
        }

        public static int height
        {
            get { return 1080; }
        }
    }

    public enum KeyCode
    {
        None,
        UpArrow,
        DownArrow,
        RightArrow,
        LeftArrow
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
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>The host puts input in for the next frame; the scripts read it during that frame.</summary>
    public static class Input
    {
        private static readonly HashSet<string> QueuedButtons = new HashSet<string>();
        private static readonly HashSet<KeyCode> QueuedKeys = new HashSet<KeyCode>();
        private static readonly Queue<Touch> QueuedTouches = new Queue<Touch>();
        private static HashSet<string> _buttons = new HashSet<string>();
        private static HashSet<KeyCode> _keys = new HashSet<KeyCode>();
        private static Touch? _touch;

        public static void PressButton(string buttonName)
        {
            QueuedButtons.Add(buttonName);
        }

        public static void ReleaseKey(KeyCode key)
        {
            QueuedKeys.Add(key);
        }

        /// <summary>A finger goes down, moves by (dx, dy) pixels and lifts, over three frames.</summary>
        public static void Swipe(float dx, float dy)
        {
            QueuedTouches.Enqueue(new Touch { position = new Vector2(0, 0), phase = TouchPhase.Began });
            QueuedTouches.Enqueue(new Touch { position = new Vector2(dx, dy), phase = TouchPhase.Moved });
            QueuedTouches.Enqueue(new Touch { position = new Vector2(dx, dy), phase = TouchPhase.Ended });
        }

        public static int touchCount
        {
            get { return _touch.HasValue ? 1 : 0; }
        }

        public static Touch GetTouch(int index)
        {
            return _touch.Value;
        }

        public static bool GetButtonDown(string buttonName)
        {
            return _buttons.Contains(buttonName);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return _keys.Contains(key);
        }

        internal static void BeginFrame()
        {
            _buttons = new HashSet<string>(QueuedButtons);
            _keys = new HashSet<KeyCode>(QueuedKeys);
            QueuedButtons.Clear();
            QueuedKeys.Clear();
            _touch = QueuedTouches.Count > 0 ? QueuedTouches.Dequeue() : (Touch?)null;
        }

        internal static void Reset()
        {
            QueuedButtons.Clear();
            QueuedKeys.Clear();
            QueuedTouches.Clear();
            BeginFrame();
        }
    }

    /// <summary>Kept in a file under Application.persistentDataPath: read at first use, written by Save.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> _values;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
        }

        private static Dictionary<string, string> Values
        {
            get
            {
                if (_values == null)
                {
                    _values = new Dictionary<string, string>();
                    if (File.Exists(FilePath))
                    {
                        foreach (string line in File.ReadAllLines(FilePath))
                        {
                            string[] parts = line.Split('\t');
                            _values[Uri.UnescapeDataString(parts[0])] = Uri.UnescapeDataString(parts[1]);
                        }
                    }
                }
                return _values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value.ToString();
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out string v) ? v : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
        }

        public static void DeleteAll()
        {
            Values.Clear();
        }

        public static void Save()
        {
            File.WriteAllLines(FilePath, Values.Select(p => Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(p.Value)));
        }

        internal static void Reset()
        {
            _values = null;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; }
        public Color backgroundColor { get; set; }

        public static Camera main
        {
            get { return GameObject.FindGameObjectsWithTag("MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null); }
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();

        public void SetFloat(string propertyName, float value)
        {
            _floats[propertyName] = value;
        }

    }

    public class Renderer : Component
    {
        internal bool WasVisible;
        private Material _material;

        public bool enabled { get; set; } = true;

        public Material material
        {
            get { return _material ?? (_material = new Material { name = name }); }
            set { _material = value; }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
    }

    public class Rigidbody2D : Component
    {
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }

        public Rigidbody2D attachedRigidbody
        {
            get { return gameObject.GetComponentInParent<Rigidbody2D>(); }
        }

        internal virtual bool Overlaps(Collider2D other)
        {
            return false;
        }
    }

    /// <summary>An axis-aligned box of the given size, centred on its transform's position plus the offset.</summary>
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1, 1);

        internal override bool Overlaps(Collider2D other)
        {
            if (!(other is BoxCollider2D box))
            {
                return false;
            }
            Vector3 a = transform.position + (Vector3)offset, b = box.transform.position + (Vector3)box.offset;
            return Math.Abs(a.x - b.x) < (size.x + box.size.x) / 2 && Math.Abs(a.y - b.y) < (size.y + box.size.y) / 2;
        }
    }

    public class AudioSource : Behaviour
    {
        public bool loop { get; set; }
        public float volume { get; set; } = 1;
        public float pitch { get; set; } = 1;
        // Every clip here plays this long; a sound that doesn't loop stops when its clip has played.
        private const float ClipLength = 1;
        private bool _playing;
        private float _endsAt;

        public bool isPlaying
        {
            get { return _playing && (loop || Time.realtimeSinceStartup < _endsAt); }
        }

        public void Play()
        {
            Begin(0);
            Console.WriteLine("[Audio] play " + gameObject.name);
        }

        public void PlayDelayed(float delay)
        {
            Begin(delay);
            Console.WriteLine("[Audio] play " + gameObject.name + " in " + delay.ToString("0.00") + " s");
        }

        public void Stop()
        {
            _playing = false;
        }

        private void Begin(float delay)
        {
            _playing = true;
            _endsAt = Time.realtimeSinceStartup + delay + ClipLength;
        }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            Console.WriteLine("[Particles] play " + gameObject.name);
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public class Canvas : Behaviour
    {
    }

    public enum TextAnchor
    {
        UpperLeft
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; }
    }

    public class GUIStyle
    {
        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }
        public GUIStyleState normal { get; } = new GUIStyleState();
    }

    /// <summary>Immediate-mode labels are kept, not drawn: the host's screen listing shows the last one.</summary>
    public static class GUI
    {
        public static string LastLabel { get; private set; }

        public static void Label(Rect position, string text, GUIStyle style)
        {
            LastLabel = text;
        }
    }
}

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24
    }

    /// <summary>No pixels: a screenshot is its size only, there being no renderer.</summary>
    public class Texture2D : Object
    {
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; }
        public int height { get; }

        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        public void Apply()
        {
        }
    }
}

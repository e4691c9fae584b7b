// Part of the plain stand-in for the Unity engine and editor: the player loop, input, animator events, assets and the devices, which only record what they are given.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    // The host runs the loop: Start, FixedUpdate, Update, due Invoke calls, then animation events, each frame.
    public static class PlayerLoop
    {
        static float _time;
        static readonly List<(float at, MonoBehaviour target, string method)> _invokes = new List<(float, MonoBehaviour, string)>();
        internal static readonly List<Animator> _playing = new List<Animator>();

        // No timed call and no animation event is waiting.
        public static bool Idle => _invokes.Count == 0 && _playing.Count == 0;

        internal static void Schedule(MonoBehaviour target, string method, float time) => _invokes.Add((_time + time, target, method));

        public static void Run(float seconds)
        {
            for (float end = _time + seconds - Time.deltaTime / 2; _time < end;)
            {
                Frame();
            }
        }

        // Destroys every object, as unloading a scene does.
        public static void Clear()
        {
            GameObject._world.Where(g => g.transform.parent == null).ToList().ForEach(Object.Destroy);
            _invokes.Clear();
            _playing.Clear();
        }

        static void Frame()
        {
            _time += Time.deltaTime;
            var behaviours = GameObject._world.Where(g => g.activeInHierarchy).SelectMany(g => g._components).OfType<MonoBehaviour>().Where(b => b.enabled).ToList();
            foreach (var b in behaviours.Where(b => !b._started))
            {
                b._started = true;
                Object.Call(b, "Start");
            }
            foreach (string method in new[] { "FixedUpdate", "Update" })
            {
                behaviours.Where(b => b != null && b.gameObject.activeInHierarchy).ToList().ForEach(b => Object.Call(b, method));
            }
            foreach (var call in _invokes.Where(i => i.at <= _time + 0.0001f).OrderBy(i => i.at).ToList())
            {
                _invokes.Remove(call);
                if (call.target != null)
                {
                    Object.Call(call.target, call.method);
                }
            }
            foreach (var animator in _playing.ToList())
            {
                _playing.Remove(animator);
                string[] events = animator._pending.ToArray();
                animator._pending.Clear();
                if (animator != null && animator.gameObject.activeInHierarchy)
                {
                    events.ToList().ForEach(e => animator.gameObject.SendMessage(e));
                }
            }
            Input._down = Input._up = false;
        }
    }

    public static class Time
    {
        /// <summary>
        /// Fixed at 0.02 seconds every frame, unlike Unity, where deltaTime is the measured length
        /// of the last frame.
        /// </summary>
        public static float deltaTime => 0.02f;
        public static float fixedDeltaTime => 0.02f;
    }

    // The host's finger: it presses, moves and releases.
    public static class Input
    {
        static bool _held;
        internal static bool _down, _up;

        public static Vector3 mousePosition { get; private set; }

        /// <summary>
        /// The button number is ignored here, so every button reads the one press; Unity reports
        /// each mouse button separately.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => _down;
        public static bool GetMouseButton(int button) => _held;
        public static bool GetMouseButtonUp(int button) => _up;

        public static void Press(Vector3 position)
        {
            mousePosition = position;
            _held = _down = true;
        }

        public static void Move(Vector3 position) => mousePosition = position;

        public static void Release()
        {
            _held = false;
            _up = true;
        }
    }

    // Nothing is animated: a trigger sends, on a later frame, the events the scene gives it, in order.
    public class Animator : Behaviour
    {
        public Dictionary<string, string[]> events = new Dictionary<string, string[]>();
        internal readonly List<string> _pending = new List<string>();

        public void SetTrigger(string name)
        {
            if (events.TryGetValue(name, out string[] e))
            {
                _pending.AddRange(e);
                PlayerLoop._playing.Add(this);
            }
        }

        public void StopPlayback()
        {
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        /// <summary>
        /// Ignores the camera's rotation and always projects orthographically, unlike Unity, which
        /// uses the camera's full transform and projection.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            float pixels = Screen.height / (2 * orthographicSize);
            Vector3 d = p - transform.position;
            return new Vector3(d.x * pixels + Screen.width / 2f, d.y * pixels + Screen.height / 2f, d.z);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed 1080 by 1920 screen, unlike Unity, which reports the real window or display
        /// size.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
    }

    public enum RuntimePlatform
    {
        WindowsEditor = 7,
    }

    public static class Application
    {
        /// <summary>
        /// Always the Windows editor here, while Unity reports the platform actually running.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.WindowsEditor;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Resources
    {
        // The file Resources/path.* of the build output, or null.
        public static T Load<T>(string path) where T : Object
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            if (file == null)
            {
                return null;
            }
            var asset = (T)Activator.CreateInstance(typeof(T), true);
            asset.name = Path.GetFileName(path);
            if (asset is TextAsset text)
            {
                text.text = File.ReadAllText(file);
            }
            return asset;
        }
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true });
    }

    // Kept in a file in the build output.
    public static class PlayerPrefs
    {
        static readonly string _file = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
        static Dictionary<string, int> _values;

        static Dictionary<string, int> Values => _values ??= File.Exists(_file)
            ? File.ReadAllLines(_file).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
            : new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out int v) ? v : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value;
        /// <summary>
        /// Values reach the file only through Save here; Unity also writes preferences to disk when
        /// the application quits.
        /// </summary>
        public static void Save() => File.WriteAllLines(_file, Values.Select(p => p.Key + "=" + p.Value));

        public static void DeleteAll()
        {
            Values.Clear();
            File.Delete(_file);
        }
    }

    public class Material : Object
    {
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class Renderer : Component
    {
        public Material material;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Vector2 size;
    }

    public class AudioSource : Behaviour
    {
        public readonly List<string> played = new List<string>();

        public void PlayOneShot(AudioClip clip, float volumeScale) => played.Add(clip.name + "@" + volumeScale);
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
    }

    public class Image : Behaviour
    {
        public float fillAmount;
    }
}

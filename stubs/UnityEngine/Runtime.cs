// Stand-in for the Unity engine's runtime services: time, screen, input, camera, 2D physics,
// sprites, sound (prints "[sound] <clip>"), the device, the log (standard error) and PlayerPrefs
// (a JSON file named by LUDO_PREFS, default playerprefs.json in the working folder).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime, unscaledDeltaTime, time, timeScale = 1;
        public static int frameCount;
    }

    public static class Screen
    {
        public static int width = 1080, height = 1920, sleepTimeout;
    }

    public static class SleepTimeout { public const int NeverSleep = -1; }

    public enum TransparencySortMode { Default, Perspective, Orthographic }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static int targetFrameRate;
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
    }

    public static class Input
    {
        internal static bool down;
        public static bool multiTouchEnabled;
        public static Vector3 mousePosition;
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public TransparencySortMode transparencySortMode;
        public static Camera main => Object.FindObjectOfType<Camera>();
        // Screen pixels are world units here: the stand-in draws nothing.
        public Vector3 ScreenToWorldPoint(Vector3 p) => p;
        public Vector3 WorldToScreenPoint(Vector3 p) => p;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogException(Exception e) => Console.Error.WriteLine("Exception: " + e);
    }

    public static class Handheld
    {
        public static void Vibrate() => Console.WriteLine("[vibrate]");
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> prefs;
        static string File => Environment.GetEnvironmentVariable("LUDO_PREFS") ?? "playerprefs.json";

        internal static void Load() =>
            prefs = System.IO.File.Exists(File) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(System.IO.File.ReadAllText(File)) : new Dictionary<string, JsonElement>();

        static Dictionary<string, JsonElement> Prefs { get { if (prefs == null) Load(); return prefs; } }

        static void Set(string key, object value)
        {
            Prefs[key] = JsonSerializer.SerializeToElement(value);
            System.IO.File.WriteAllText(File, JsonSerializer.Serialize(prefs));
        }

        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => Prefs.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Prefs.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);
    }

    public class Texture2D : Object
    {
        public int width, height;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public struct Bounds { public Vector3 size; }

    /// <summary>Blank placeholder art: a size and no pixels.</summary>
    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;
        public Bounds bounds => new Bounds { size = new Vector3(rect.width / 100, rect.height / 100, 0) };
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, name = texture.name };
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public int sortingOrder;
        public Color color = Color.white;
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; Console.WriteLine("[sound] " + clip?.name); }
        public void PlayOneShot(AudioClip c) => Console.WriteLine("[sound] " + c?.name);
        public void Stop() => isPlaying = false;
    }

    public class Animator : Behaviour
    {
        public string state;
        public void Play(string stateName, int layer, float normalizedTime) => state = stateName;
    }

    public abstract class Collider2D : Behaviour
    {
        public abstract bool OverlapPoint(Vector2 p);
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        public override bool OverlapPoint(Vector2 p) => Vector3.Distance(p, (Vector2)transform.position) <= radius * transform.localScale.x;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        public override bool OverlapPoint(Vector2 p) =>
            Math.Abs(p.x - transform.position.x) <= size.x * transform.localScale.x / 2 && Math.Abs(p.y - transform.position.y) <= size.y * transform.localScale.y / 2;
    }

    public static class Physics2D
    {
        public static Collider2D OverlapPoint(Vector2 point) =>
            Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Collider2D>()
                .LastOrDefault(c => c.enabled && c.OverlapPoint(point));
    }
}

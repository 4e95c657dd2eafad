// Stand-in for the Unity engine's runtime services (UnityEngine, UnityEngine.SceneManagement): Time,
// Application, Screen, Input, Debug, SceneManager, and the plain assets and components the scripts only
// hold (TextAsset, textures, Sprite, AudioSource, renderers). Nothing is drawn or played.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static float timeScale = 1f;
        /// <summary>When above 0, every frame advances 1/captureFramerate seconds whatever the real time.</summary>
        public static int captureFramerate;

        internal static void Advance(float unscaled)
        {
            deltaTime = unscaled * timeScale;
            time += deltaTime;
        }
        internal static void Reset() { deltaTime = 0; time = 0; timeScale = 1f; }
    }

    public enum RuntimePlatform { OSXEditor, WindowsEditor, IPhonePlayer, Android, LinuxPlayer }

    public static class Application
    {
        /// <summary>Set by the host (the catalog's version).</summary>
        public static string version { get; set; } = "1.0";
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static string persistentDataPath
        {
            get
            {
                // Reads PERSISTENT_DATA_PATH, else a folder under the system temp path, and
                // creates it; Unity gives a fixed per-platform folder.
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "persistent");
                Directory.CreateDirectory(path);
                return path;
            }
        }
        /// <summary>
        /// Only logs the address; Unity opens it with the system's browser or handler.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("[Application] OpenURL " + url); }
    }

    public enum ScreenOrientation { Portrait, Landscape, LandscapeLeft, LandscapeRight, AutoRotation }

    public static class Screen
    {
        /// <summary>Set by the host: a phone's screen unless said otherwise.</summary>
        public static int width = 1920, height = 1080;
        public static float dpi = 441;
        public static ScreenOrientation orientation = ScreenOrientation.Landscape;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public TouchPhase phase;
        public int fingerId;
    }

    public static class Input
    {
        private static readonly HashSet<string> pending = new HashSet<string>(), down = new HashSet<string>();
        private static int pendingTouches;

        public static Touch[] touches { get; private set; } = new Touch[0];
        public static int touchCount { get { return touches.Length; } }
        public static bool GetKeyDown(string name) { return down.Contains(name); }

        /// <summary>Host: the key goes down in the next frame.</summary>
        public static void PressKey(string name) { pending.Add(name); }
        /// <summary>Host: that many touches begin in the next frame.</summary>
        public static void BeginTouches(int count) { pendingTouches = count; }

        internal static void BeginFrame()
        {
            down.UnionWith(pending); pending.Clear();
            touches = new Touch[pendingTouches];
            for (int i = 0; i < pendingTouches; i++) touches[i] = new Touch { phase = TouchPhase.Began, fingerId = i };
            pendingTouches = 0;
        }
        internal static void EndFrame() { down.Clear(); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
        /// <summary>
        /// These draw nothing; Unity draws such lines in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public class TextAsset : Object
    {
        public string text { get; private set; }
        public TextAsset(string text) { this.text = text; }
        public override string ToString() { return text; }
    }

    public enum TextureFormat { ARGB32, RGBA32, RGB24 }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        internal byte[] data = new byte[0];

        private readonly Color[] pixels;

        public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new Color[width * height]; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

        /// <summary>Takes an encoded image; the size is read from a PNG header.</summary>
        public bool LoadImage(byte[] bytes)
        {
            // Keeps the bytes undecoded, reads only a PNG header's size and returns true for any
            // non-empty array; Unity decodes PNG or JPG into pixels and returns false for data it
            // cannot read.
            data = bytes;
            if (bytes.Length >= 24 && bytes[1] == 'P' && bytes[2] == 'N' && bytes[3] == 'G')
            {
                width = (bytes[16] << 24) | (bytes[17] << 16) | (bytes[18] << 8) | bytes[19];
                height = (bytes[20] << 24) | (bytes[21] << 16) | (bytes[22] << 8) | bytes[23];
            }
            return bytes.Length > 0;
        }
        /// <summary>
        /// Returns the loaded bytes as they came, not an encoding of the texture's pixels as Unity
        /// does.
        /// </summary>
        public byte[] EncodeToPNG() { return data; }

        /// <summary>The pixels (none are decoded from images, nothing renders into them) sampled at uv.</summary>
        public Color GetPixelBilinear(float u, float v)
        {
            int w = pixels.Length / height;
            float x = Mathf.Clamp01(u) * (w - 1), y = Mathf.Clamp01(v) * (height - 1);
            int x0 = (int)x, y0 = (int)y, x1 = Math.Min(x0 + 1, w - 1), y1 = Math.Min(y0 + 1, height - 1);
            float fx = x - x0, fy = y - y0;
            Color Mix(Color a, Color b, float t) => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
            return Mix(Mix(pixels[y0 * w + x0], pixels[y0 * w + x1], fx), Mix(pixels[y1 * w + x0], pixels[y1 * w + x1], fx), fy);
        }
    }

    public class RenderTexture : Texture { }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { texture = texture, rect = rect };
        }
    }

    public class AudioSource : Behaviour
    {
        /// <summary>
        /// Plays nothing; Unity plays the source's clip.
        /// </summary>
        public void Play() { }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class LineRenderer : Renderer
    {
        public void SetPosition(int index, Vector3 position) { }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Bounds localBounds;
        /// <summary>The local bounds placed in world space (position and scale; rotation is not applied).</summary>
        public Bounds bounds { get { return new Bounds(transform.TransformPoint(localBounds.center), Vector3.Scale(localBounds.size, transform.lossyScale)); } }
        public void SetBlendShapeWeight(int index, float value) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Loads the scene at the end of the frame, as Unity does.</summary>
        public static void LoadScene(string sceneName) { EngineHost.LoadScene(sceneName); }
    }
}

// Stand-in for the Unity engine: clock, input, camera, 2D physics queries, rendering and audio
// components (which only hold their values), player prefs and the application.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum SpriteMeshType { FullRect = 0, Tight = 1 }
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum CursorMode { Auto = 0, ForceSoftware = 1 }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen size is fixed at 1280 by 720 in this stub, unlike Unity, where it follows the
        /// game window.
        /// </summary>
        public static int width = 1280;
        public static int height = 720;
    }

    /// <summary>
    /// Input state is set by the host; a Down is a press that the previous frame did not have.
    /// </summary>
    public static class Input
    {
        private static readonly HashSet<string> itsHeld = new HashSet<string>();
        private static readonly HashSet<string> itsHeldBefore = new HashSet<string>();

        public static Vector3 mousePosition { get; private set; }
        public static Vector2 mouseScrollDelta { get; private set; }

        public static void SetMousePosition(Vector3 screenPixels) => mousePosition = screenPixels;
        public static void SetMouseButton(int button, bool held) => Set("mouse " + button, held);
        public static void SetScroll(float y) => mouseScrollDelta = new Vector2(0f, y);
        public static void SetKey(string name, bool held) => Set("key " + name, held);
        public static void SetButton(string name, bool held) => Set("button " + name, held);

        private static void Set(string id, bool held)
        {
            if (held) itsHeld.Add(id); else itsHeld.Remove(id);
        }

        private static bool Down(string id) => itsHeld.Contains(id) && !itsHeldBefore.Contains(id);

        public static bool GetMouseButton(int button) => itsHeld.Contains("mouse " + button);
        public static bool GetMouseButtonDown(int button) => Down("mouse " + button);
        public static bool GetKey(string name) => itsHeld.Contains("key " + name);
        public static bool GetButtonDown(string name) => Down("button " + name);

        internal static void EndFrame()
        {
            itsHeldBefore.Clear();
            itsHeldBefore.UnionWith(itsHeld);
            mouseScrollDelta = Vector2.zero;
        }

        internal static void Clear()
        {
            itsHeld.Clear();
            itsHeldBefore.Clear();
            mousePosition = Vector3.zero;
            mouseScrollDelta = Vector2.zero;
        }
    }

    /// <summary>An orthographic camera looking down +z; screen pixels have their origin bottom left.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public float aspect => (float)Screen.width / Screen.height;

        public static Camera main
        {
            get
            {
                foreach (GameObject go in EngineHost.SceneObjects())
                    if (go.tag == "MainCamera" && go.activeInHierarchy && go.GetComponent<Camera>() is Camera c && c.enabled) return c;
                return null;
            }
        }

        /// <summary>
        /// This stub ignores the camera's rotation and treats it as orthographic, unlike Unity,
        /// which also applies rotation and perspective projection.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 pos = transform.position;
            return new Vector3(pos.x + (p.x / Screen.width - 0.5f) * 2f * orthographicSize * aspect,
                               pos.y + (p.y / Screen.height - 0.5f) * 2f * orthographicSize, pos.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Vector3 pos = transform.position;
            return new Vector3(((w.x - pos.x) / (2f * orthographicSize * aspect) + 0.5f) * Screen.width,
                               ((w.y - pos.y) / (2f * orthographicSize) + 0.5f) * Screen.height, w.z - pos.z);
        }
    }

    public class Collider2D : Behaviour { }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        public Vector2 offset = Vector2.zero;

        internal bool Contains(Vector2 point)
        {
            Vector3 scale = transform.lossyScale;
            Vector3 centre = transform.position + new Vector3(offset.x * scale.x, offset.y * scale.y, 0f);
            return Math.Abs(point.x - centre.x) <= Math.Abs(size.x * scale.x) / 2f
                && Math.Abs(point.y - centre.y) <= Math.Abs(size.y * scale.y) / 2f;
        }
    }

    public static class Physics2D
    {
        /// <summary>Every enabled box of an active object that holds the point, nearest z first.</summary>
        public static Collider2D[] OverlapPointAll(Vector2 point)
        {
            // Only box colliders are tested, and their rotation is ignored, unlike Unity, which
            // tests every shape of 2D collider as placed.
            var hits = new List<BoxCollider2D>();
            foreach (GameObject go in EngineHost.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (BoxCollider2D box in go.GetComponents<BoxCollider2D>())
                    if (box.enabled && box.Contains(point)) hits.Add(box);
            }
            return hits.OrderBy(b => b.transform.position.z).ToArray<Collider2D>();
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public Vector2 size = Vector2.one;
    }

    public class Texture2D : Object
    {
        private readonly Color32[] itsPixels;

        public int width { get; }
        public int height { get; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }

        /// <summary>
        /// The format and mipmap arguments are ignored and every texture holds plain 32-bit pixels,
        /// unlike Unity, which stores the pixels in the format asked for.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            itsPixels = new Color32[width * height];
        }

        public Color32[] GetPixels32() => (Color32[])itsPixels.Clone();

        public void SetPixels32(Color32[] colors)
        {
            if (colors.Length != itsPixels.Length) throw new ArgumentException("SetPixels32 called with invalid number of pixels in the array");
            Array.Copy(colors, itsPixels, colors.Length);
        }

        public void SetPixels32(int x, int y, int blockWidth, int blockHeight, Color32[] colors)
        {
            if (x < 0 || y < 0 || x + blockWidth > width || y + blockHeight > height || colors.Length < blockWidth * blockHeight)
                throw new ArgumentException("SetPixels32 called with invalid block");
            for (int j = 0; j < blockHeight; j++)
                Array.Copy(colors, j * blockWidth, itsPixels, (y + j) * width + x, blockWidth);
        }

        /// <summary>
        /// Apply does nothing in this stub, since there is no GPU copy; in Unity it uploads the
        /// changed pixels.
        /// </summary>
        public void Apply() { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        /// <summary>
        /// Only the texture and rect are kept: the pivot, pixels per unit, extrude, mesh type and
        /// border are ignored, whereas Unity builds the sprite's mesh and bounds from them.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f, uint extrude = 0,
                                    SpriteMeshType meshType = SpriteMeshType.Tight, Vector4 border = default)
        {
            if (texture == null) throw new ArgumentException("Sprite.Create: texture is null");
            if (rect.x < 0 || rect.y < 0 || rect.xMax > texture.width || rect.yMax > texture.height)
                throw new ArgumentException($"Could not create sprite ({rect}) from a {texture.width}x{texture.height} texture");
            return new Sprite { texture = texture, rect = rect, name = texture.name };
        }
    }

    public class TextAsset : Object
    {
        public string text { get; }

        public TextAsset(string text) { this.text = text; }
    }

    public class AudioClip : Object
    {
        public int samples { get; private set; }
        public int frequency { get; private set; }
        public float length => (float)samples / frequency;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
    }

    public static class AudioListener
    {
        public static float volume = 1f;
    }

    /// <summary>Plays nothing aloud: a played clip is recorded, and isPlaying lasts the clip's length.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        [NonSerialized] private bool itsPlaying;
        [NonSerialized] private float itsEndTime;

        public bool isPlaying => itsPlaying && (loop || Time.time < itsEndTime);

        public void Play()
        {
            if (clip == null) return;
            itsPlaying = true;
            itsEndTime = Time.time + clip.length;
            EngineHost.Played(clip, volume, name);
        }

        public void Stop() => itsPlaying = false;

        public void PlayOneShot(AudioClip theClip, float volumeScale = 1f)
        {
            if (theClip != null) EngineHost.Played(theClip, volume * volumeScale, name);
        }
    }

    public static class Cursor
    {
        /// <summary>
        /// The hotspot and cursor mode are ignored and only the texture is recorded, whereas Unity
        /// changes the system pointer.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) => EngineHost.CursorTexture = texture;
    }

    /// <summary>Kept in a text file in persistentDataPath: loaded on first use, written by Save and on quit.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> itsValues;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.txt");

        private static Dictionary<string, string> Values
        {
            get
            {
                if (itsValues == null)
                {
                    itsValues = new Dictionary<string, string>();
                    if (File.Exists(FilePath))
                        foreach (string line in File.ReadAllLines(FilePath))
                        {
                            int tab = line.IndexOf('\t');
                            if (0 < tab) itsValues[line.Substring(0, tab)] = line.Substring(tab + 1);
                        }
                }
                return itsValues;
            }
        }

        internal static void Unload() => itsValues = null;

        public static int GetInt(string key, int defaultValue = 0)
            => Values.TryGetValue(key, out string s) && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : defaultValue;

        public static void SetInt(string key, int value) => Values[key] = value.ToString(CultureInfo.InvariantCulture);

        public static void Save()
        {
            if (itsValues != null) File.WriteAllLines(FilePath, itsValues.Select(p => p.Key + "\t" + p.Value));
        }
    }

    public static class Application
    {
        /// <summary>GAME_DATA_PATH when set, else a folder in the user's local data; created on first use.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "solitaire");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// Version, platform and editor flag are fixed values in this stub, whereas Unity reports
        /// those of the running build.
        /// </summary>
        public static string version => "1.0";
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static bool isEditor => false;

        /// <summary>Sends OnApplicationQuit, saves the prefs and ends the host's loop.</summary>
        public static void Quit() => EngineHost.Quit();
    }
}

// Stand-in for the Unity 4.6 engine's services: time, input, PlayerPrefs, logging, the screen,
// textures, materials, camera, physics, audio, GUI and WWW. Renderer, GUI, audio and physics keep
// what is set on them and do nothing else; WWW makes a real HTTP GET.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net.Http;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public enum KeyCode { Space }

    public static class Input
    {
        static readonly HashSet<int> held = new HashSet<int>();
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();

        public static bool GetMouseButton(int button) { return held.Contains(button); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }

        internal static void SetMouse(int button, bool on) { if (on) { held.Add(button); } else { held.Remove(button); } }
        internal static void Press(KeyCode key) { pressed.Add(key); }

        // A pressed key reads as down for the one frame after it is pressed.
        internal static void EndFrame()
        {
            down.Clear();
            down.UnionWith(pressed);
            pressed.Clear();
        }

        internal static void Clear() { held.Clear(); pressed.Clear(); down.Clear(); }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live only in this dictionary for the life of the process. Unity writes
        /// PlayerPrefs to disk, where they last between runs.
        /// </summary>
        internal static readonly Dictionary<string, int> prefs = new Dictionary<string, int>();
        public static int GetInt(string key) { return prefs.TryGetValue(key, out int v) ? v : 0; }
        public static void SetInt(string key, int value) { prefs[key] = value; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed sizes that nothing here changes; Unity reports the real screen or window size.
        /// </summary>
        public static int width = 540;
        public static int height = 960;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public void SetColor(string property, Color color) { colors[property] = color; }
        public Color GetColor(string property) { return colors.TryGetValue(property, out Color c) ? c : new Color(0, 0, 0, 0); }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public enum TextureFormat { RGB24 }

    public class Texture2D : Texture
    {
        readonly byte[] pixels;

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            pixels = new byte[width * height * 3];
        }

        /// <summary>
        /// Every byte of a new texture here is zero, so this "white" texture is black when encoded,
        /// unlike Unity's whiteTexture, which is white.
        /// </summary>
        static readonly Texture2D white = new Texture2D(4, 4, TextureFormat.RGB24, false);
        public static Texture2D whiteTexture { get { return white; } }

        // The renderer draws nothing, so the screen read here is blank.
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }

        public byte[] EncodeToPNG()
        {
            MemoryStream data = new MemoryStream();
            using (ZLibStream z = new ZLibStream(data, CompressionLevel.Fastest, true))
            {
                for (int row = 0; row < height; row++)
                {
                    z.WriteByte(0);
                    z.Write(pixels, row * width * 3, width * 3);
                }
            }
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            byte[] header = new byte[13];
            BigEndian(header, 0, width);
            BigEndian(header, 4, height);
            header[8] = 8;
            header[9] = 2;
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", data.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void BigEndian(byte[] b, int at, int v)
        {
            for (int i = 0; i < 4; i++) { b[at + i] = (byte)(v >> (24 - 8 * i)); }
        }

        static void Chunk(Stream s, string type, byte[] body)
        {
            byte[] b = new byte[body.Length + 12];
            BigEndian(b, 0, body.Length);
            for (int i = 0; i < 4; i++) { b[4 + i] = (byte)type[i]; }
            body.CopyTo(b, 8);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < body.Length + 8; i++)
            {
                crc ^= b[i];
                for (int k = 0; k < 8; k++) { crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1)); }
            }
            BigEndian(b, body.Length + 8, (int)~crc);
            s.Write(b);
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        /// <summary>
        /// The rect and pivot are ignored; in Unity they choose the part of the texture the sprite
        /// shows and its origin.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture }; }
    }

    public class RectTransform
    {
        public Vector2 sizeDelta;
        /// <summary>
        /// Unity derives rect from anchors and pivot, so it matches sizeDelta only when the anchors
        /// meet, and its x and y sit at minus pivot times size. This stub always starts the rect at
        /// 0, 0.
        /// </summary>
        public Rect rect { get { return new Rect(0, 0, sizeDelta.x, sizeDelta.y); } }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
    }

    public class Rigidbody : Component
    {
        /// <summary>
        /// Unity's Rigidbody starts with isKinematic false; this stub starts it true.
        /// </summary>
        public bool isKinematic = true;
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        /// <summary>The last clip played, as nothing is heard.</summary>
        public AudioClip lastPlayed;
        public void PlayOneShot(AudioClip clip) { lastPlayed = clip; }
    }

    public static class GUI
    {
        public static Color color = Color.white;
        public static void DrawTexture(Rect position, Texture image) { }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    // The GET is made when the WWW is made; the coroutine that yields it goes on next frame.
    public class WWW
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        public string error;
        public string text = string.Empty;

        public WWW(string url)
        {
            try
            {
                HttpResponseMessage response = client.GetAsync(url).GetAwaiter().GetResult();
                text = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                if (!response.IsSuccessStatusCode) { error = (int)response.StatusCode + " " + response.ReasonPhrase; }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }
    }

    public class WWWForm
    {
        internal readonly Dictionary<string, string> fields = new Dictionary<string, string>();
        internal readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
        public void AddField(string fieldName, string value) { fields[fieldName] = value; }
        /// <summary>
        /// The file name is dropped and only the bytes are kept, while Unity sends the name with
        /// the upload.
        /// </summary>
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) { files[fieldName] = contents; }
    }
}

// Stand-in for UnityEngine's rendering-side types (Camera, Canvas, CanvasGroup, Material, Shader, Texture,
// Texture2D, RenderTexture, Graphics, Sprite, Animator, AnimationClip, AnimationEvent, Collider2D, PolygonCollider2D,
// ICanvasRaycastFilter)
// and uGUI's text layout types (TextGenerator, TextGenerationSettings, UICharInfo, UILineInfo, UIVertex).
// Nothing is drawn: components keep their values, textures hold real pixels (PNG encode/decode, nearest-
// neighbour blits), and text is laid out with a fixed glyph width and line height.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        [SerializeField] private float m_OrthographicSize = 5f;

        public float orthographicSize
        {
            get { return m_OrthographicSize; }
            set { m_OrthographicSize = value; }
        }
    }

    public class Canvas : Behaviour
    {
        [SerializeField] private float m_ScaleFactor = 1f;
        [SerializeField] private int m_SortingOrder;
        [SerializeField] private Camera m_WorldCamera;

        public float scaleFactor
        {
            get { return m_ScaleFactor; }
            set { m_ScaleFactor = value; }
        }

        public int sortingOrder
        {
            get { return m_SortingOrder; }
            set { m_SortingOrder = value; }
        }

        public Camera worldCamera
        {
            get { return m_WorldCamera; }
            set { m_WorldCamera = value; }
        }
    }

    public class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private bool m_BlocksRaycasts = true;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = value; }
        }

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        public bool blocksRaycasts
        {
            get { return m_BlocksRaycasts; }
            set { m_BlocksRaycasts = value; }
        }
    }

    public class Shader : Object
    {
    }

    public class Material : Object
    {
        [SerializeField] private Shader m_Shader;
        [NonSerialized] private Dictionary<string, float> floats = new Dictionary<string, float>();
        [NonSerialized] private Dictionary<string, Color> colors = new Dictionary<string, Color>();
        [NonSerialized] private Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        [NonSerialized] private Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();

        private Material() { }

        public Material(Shader shader)
        {
            m_Shader = shader;
        }

        public Material(Material source)
        {
            m_Shader = source.m_Shader;
            name = source.name;
            floats = new Dictionary<string, float>(source.floats);
            colors = new Dictionary<string, Color>(source.colors);
            textures = new Dictionary<string, Texture>(source.textures);
            vectors = new Dictionary<string, Vector4>(source.vectors);
        }

        public Shader shader
        {
            get { return m_Shader; }
            set { m_Shader = value; }
        }

        public void SetFloat(string name, float value) { floats[name] = value; }
        public void SetColor(string name, Color value) { colors[name] = value; }
        public void SetTexture(string name, Texture value) { textures[name] = value; }
        public void SetVector(string name, Vector4 value) { vectors[name] = value; }

        // For tests of the stand-ins: what was set (defaults when never set).
        internal float GetFloat(string name) { return floats.TryGetValue(name, out float v) ? v : 0f; }
        internal Color GetColor(string name) { return colors.TryGetValue(name, out Color v) ? v : default(Color); }
        internal Texture GetTexture(string name) { return textures.TryGetValue(name, out Texture v) ? v : null; }
        internal Vector4 GetVector(string name) { return vectors.TryGetValue(name, out Vector4 v) ? v : default(Vector4); }
    }

    // The pixels live here, row by row from the bottom-left corner as in Unity.
    public class Texture : Object
    {
        [SerializeField] private int m_Width;
        [SerializeField] private int m_Height;
        [SerializeField] private Color[] m_Pixels = new Color[0];

        internal Texture() { }

        public int width { get { return m_Width; } }
        public int height { get { return m_Height; } }

        internal Color[] pixels { get { return m_Pixels; } }

        internal void Resize(int width, int height)
        {
            if (width < 0 || height < 0) throw new ArgumentException("Texture dimensions must not be negative.");
            m_Width = width;
            m_Height = height;
            m_Pixels = new Color[width * height];
        }
    }

    public class Texture2D : Texture
    {
        private Texture2D() { }

        public Texture2D(int width, int height)
        {
            Resize(width, height);
        }

        /// <summary>
        /// The format and mipmap flag are ignored, so every texture keeps a single level of Color
        /// pixels whatever format is asked for.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height)
        {
        }

        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length < pixels.Length)
                throw new ArgumentException("Array size must be at least width*height.");
            Array.Copy(colors, pixels, pixels.Length);
        }

        public Color[] GetPixels()
        {
            return (Color[])pixels.Clone();
        }

        // Uploads to the GPU in Unity; the stand-in's pixels are always current.
        public void Apply()
        {
        }

        // Copies a block of RenderTexture.active into this texture at (destX, destY); both from the bottom-left.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture from = RenderTexture.active;
            if (from == null)
            {
                Debug.LogError("ReadPixels was called with no active RenderTexture.");
                return;
            }
            int x0 = (int)source.x, y0 = (int)source.y, w = (int)source.width, h = (int)source.height;
            // Pixels that fall outside either texture are skipped without a message, where Unity
            // logs an error when the read leaves the render texture's bounds.
            for (int j = 0; j < h; j++)
                for (int i = 0; i < w; i++)
                {
                    int sx = x0 + i, sy = y0 + j, dx = destX + i, dy = destY + j;
                    if (sx < 0 || sy < 0 || sx >= from.width || sy >= from.height) continue;
                    if (dx < 0 || dy < 0 || dx >= width || dy >= height) continue;
                    pixels[dy * width + dx] = from.pixels[sy * from.width + sx];
                }
        }

        // An 8-bit RGBA PNG of the pixels (top row first, as PNG stores them).
        public byte[] EncodeToPNG()
        {
            int w = width, h = height;
            var raw = new byte[h * (1 + w * 4)];
            int at = 0;
            for (int row = h - 1; row >= 0; row--)
            {
                raw[at++] = 0; // filter: none
                for (int x = 0; x < w; x++)
                {
                    Color32 c = pixels[row * w + x];
                    raw[at++] = c.r;
                    raw[at++] = c.g;
                    raw[at++] = c.b;
                    raw[at++] = c.a;
                }
            }

            var compressed = new MemoryStream();
            using (var z = new ZLibStream(compressed, CompressionLevel.Optimal, true))
                z.Write(raw, 0, raw.Length);

            var header = new byte[13];
            PutInt(header, 0, w);
            PutInt(header, 4, h);
            header[8] = 8;  // bit depth
            header[9] = 6;  // colour type: RGBA
            var png = new MemoryStream();
            png.Write(PngSignature, 0, PngSignature.Length);
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", compressed.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        // Reads an 8-bit, non-interlaced PNG (grey, grey+alpha, RGB or RGBA) and takes its size and pixels.
        // Returns false, leaving the texture as it was, for anything else.
        public bool LoadImage(byte[] data)
        {
            try
            {
                // Unity's LoadImage also reads JPG data, which this decoder rejects.
                return Decode(data);
            }
            catch (Exception e) when (e is InvalidDataException || e is IndexOutOfRangeException || e is ArgumentException || e is OverflowException)
            {
                return false;
            }
        }

        static readonly byte[] PngSignature = { 137, 80, 78, 71, 13, 10, 26, 10 };

        bool Decode(byte[] data)
        {
            if (data == null || data.Length < PngSignature.Length) return false;
            for (int i = 0; i < PngSignature.Length; i++)
                if (data[i] != PngSignature[i]) return false;

            int w = 0, h = 0, channels = 0;
            bool haveHeader = false, ended = false;
            var idat = new MemoryStream();
            int at = PngSignature.Length;
            while (!ended)
            {
                int length = GetInt(data, at);
                if (length < 0 || (long)at + 12 + length > data.Length) return false;
                string type = System.Text.Encoding.ASCII.GetString(data, at + 4, 4);
                int body = at + 8;
                switch (type)
                {
                    case "IHDR":
                        w = GetInt(data, body);
                        h = GetInt(data, body + 4);
                        byte depth = data[body + 8], colourType = data[body + 9], interlace = data[body + 12];
                        channels = colourType == 0 ? 1 : colourType == 2 ? 3 : colourType == 4 ? 2 : colourType == 6 ? 4 : 0;
                        if (depth != 8 || channels == 0 || interlace != 0) return false;
                        if (w <= 0 || h <= 0 || w > 16384 || h > 16384) return false;
                        haveHeader = true;
                        break;
                    case "IDAT":
                        idat.Write(data, body, length);
                        break;
                    case "IEND":
                        ended = true;
                        break;
                }
                at = body + length + 4;
            }
            if (!haveHeader) return false;

            int stride = w * channels;
            var raw = new byte[h * (stride + 1)];
            idat.Position = 0;
            using (var z = new ZLibStream(idat, CompressionMode.Decompress))
            {
                int read = 0, n;
                while (read < raw.Length && (n = z.Read(raw, read, raw.Length - read)) > 0) read += n;
                if (read < raw.Length) return false;
            }

            var image = new byte[h * stride];
            for (int row = 0; row < h; row++)
            {
                int filter = raw[row * (stride + 1)];
                if (filter > 4) return false;
                int src = row * (stride + 1) + 1, dst = row * stride;
                for (int i = 0; i < stride; i++)
                {
                    int left = i >= channels ? image[dst + i - channels] : 0;
                    int up = row > 0 ? image[dst - stride + i] : 0;
                    int upLeft = row > 0 && i >= channels ? image[dst - stride + i - channels] : 0;
                    int predictor = filter == 0 ? 0 : filter == 1 ? left : filter == 2 ? up
                        : filter == 3 ? (left + up) / 2 : Paeth(left, up, upLeft);
                    image[dst + i] = (byte)(raw[src + i] + predictor);
                }
            }

            Resize(w, h);
            for (int row = 0; row < h; row++)
                for (int x = 0; x < w; x++)
                {
                    int p = row * stride + x * channels;
                    byte r, g, b, a = 255;
                    if (channels <= 2)
                    {
                        r = g = b = image[p];
                        if (channels == 2) a = image[p + 1];
                    }
                    else
                    {
                        r = image[p];
                        g = image[p + 1];
                        b = image[p + 2];
                        if (channels == 4) a = image[p + 3];
                    }
                    pixels[(h - 1 - row) * w + x] = new Color32(r, g, b, a);
                }
            return true;
        }

        static int Paeth(int a, int b, int c)
        {
            int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
            if (pa <= pb && pa <= pc) return a;
            return pb <= pc ? b : c;
        }

        static void WriteChunk(Stream s, string type, byte[] body)
        {
            var chunk = new byte[8 + body.Length + 4];
            PutInt(chunk, 0, body.Length);
            for (int i = 0; i < 4; i++) chunk[4 + i] = (byte)type[i];
            Array.Copy(body, 0, chunk, 8, body.Length);
            PutInt(chunk, 8 + body.Length, (int)Crc(chunk, 4, 4 + body.Length));
            s.Write(chunk, 0, chunk.Length);
        }

        static void PutInt(byte[] b, int at, int v)
        {
            b[at] = (byte)(v >> 24);
            b[at + 1] = (byte)(v >> 16);
            b[at + 2] = (byte)(v >> 8);
            b[at + 3] = (byte)v;
        }

        static int GetInt(byte[] b, int at)
        {
            return (b[at] << 24) | (b[at + 1] << 16) | (b[at + 2] << 8) | b[at + 3];
        }

        static uint[] crcTable;

        static uint Crc(byte[] b, int start, int count)
        {
            if (crcTable == null)
            {
                var table = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    table[n] = c;
                }
                crcTable = table;
            }
            uint crc = 0xFFFFFFFFu;
            for (int i = start; i < start + count; i++) crc = crcTable[(crc ^ b[i]) & 0xFF] ^ (crc >> 8);
            return crc ^ 0xFFFFFFFFu;
        }
    }

    public class RenderTexture : Texture
    {
        static RenderTexture current;

        static RenderTexture()
        {
            Engine.Resetting += () => current = null;
        }

        private RenderTexture() { }

        internal RenderTexture(int width, int height)
        {
            Resize(width, height);
        }

        public static RenderTexture active
        {
            get { return current; }
            set { current = value; }
        }

        public static RenderTexture GetTemporary(int width, int height)
        {
            // Unity hands out pooled textures that may be reused. Here each call makes a new one,
            // and ReleaseTemporary does nothing with it.
            return new RenderTexture(width, height);
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
        }
    }

    public static class Graphics
    {
        // Nearest-neighbour copy of the source's pixels, scaled to the destination; like Unity, the
        // destination becomes the active render texture. A null destination (the screen) draws nothing.
        public static void Blit(Texture source, RenderTexture dest)
        {
            if (dest == null) return;
            RenderTexture.active = dest;
            if (source == null || source.width == 0 || source.height == 0) return;
            for (int y = 0; y < dest.height; y++)
            {
                int sy = Math.Min(source.height - 1, (int)((y + 0.5) * source.height / dest.height));
                for (int x = 0; x < dest.width; x++)
                {
                    int sx = Math.Min(source.width - 1, (int)((x + 0.5) * source.width / dest.width));
                    dest.pixels[y * dest.width + x] = source.pixels[sy * source.width + sx];
                }
            }
        }

        // The material's shader is not run: the pixels are copied as they are.
        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
            Blit(source, dest);
        }
    }

    public class Sprite : Object
    {
        [SerializeField] private Texture2D m_Texture;
        [SerializeField] private Rect m_Rect;
        [SerializeField] private Vector2 m_Pivot;

        private Sprite() { }

        public Texture2D texture { get { return m_Texture; } }

        public Rect rect { get { return m_Rect; } }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            var sprite = new Sprite();
            sprite.m_Texture = texture;
            sprite.m_Rect = rect;
            sprite.m_Pivot = pivot;
            return sprite;
        }
    }

    // A trigger plays the clip of its name, if the animator holds one; when the clip has run its length,
    // each of its events calls its function on the object's components, as Unity's animation events do.
    public class Animator : Behaviour
    {
        [NonSerialized] internal string lastTrigger;
        [SerializeField] private List<AnimationClip> clips = new List<AnimationClip>();
        [NonSerialized] private AnimationClip playing;
        [NonSerialized] private double playStart;

        public void SetTrigger(string name)
        {
            lastTrigger = name;
            playing = clips.Find(clip => clip.name == name);
            playStart = Engine.Now;
        }

        void Update()
        {
            if (playing == null || Engine.Now - playStart < playing.m_Length) return;
            AnimationClip ended = playing;
            playing = null;
            foreach (AnimationEvent e in ended.m_Events)
                foreach (Component c in gameObject.GetComponents<Component>()) Engine.Send(c, e.functionName);
        }
    }

    // A blank placeholder clip: no curves, only its length and the events it sends at its end.
    public class AnimationClip : Object
    {
        // Seconds; the host sets it with Host.Set(clip, "m_Length", seconds).
        [SerializeField] internal float m_Length;
        [SerializeField] internal List<AnimationEvent> m_Events = new List<AnimationEvent>();

        public void AddEvent(AnimationEvent evt)
        {
            m_Events.Add(evt);
        }
    }

    public class AnimationEvent
    {
        public string functionName;
    }

    public class Collider2D : Behaviour
    {
        public bool OverlapPoint(Vector2 point)
        {
            return Contains(point);
        }

        internal virtual bool Contains(Vector2 point)
        {
            return false;
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        // Points relative to the transform's position (rotation and scale are not applied).
        [SerializeField] private Vector2[] m_Points = new Vector2[0];

        internal override bool Contains(Vector2 point)
        {
            Vector3 origin = transform.position;
            float px = point.x - origin.x, py = point.y - origin.y;
            bool inside = false;
            for (int i = 0, j = m_Points.Length - 1; i < m_Points.Length; j = i++)
            {
                Vector2 a = m_Points[i], b = m_Points[j];
                if ((a.y > py) != (b.y > py) && px < (b.x - a.x) * (py - a.y) / (b.y - a.y) + a.x)
                    inside = !inside;
            }
            return inside;
        }
    }

    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }

    public struct UIVertex
    {
        public Vector3 position;
    }

    public struct UICharInfo
    {
        public Vector2 cursorPos;
    }

    public struct UILineInfo
    {
        public int startCharIdx;
    }

    public struct TextGenerationSettings
    {
        internal int fontSize;
        internal Vector2 generationExtents;
        internal float scaleFactor;
    }

    // Lays text out with every visible character GlyphWidth × fontSize wide and lines LineHeight × fontSize
    // apart, left-aligned from the rect's top-left corner (y negative downwards). Words wrap at the
    // settings' width; rich-text tags take no width. Each character of the string (tags and newlines too)
    // gets a quad of 4 vertices (top-left, top-right, bottom-right, bottom-left) and a UICharInfo whose
    // cursorPos is its top-left corner; one more UICharInfo marks the end of the text, as in Unity.
    // Positions are multiplied by the settings' scale factor (the canvas's), as Unity's generator does.
    public class TextGenerator
    {
        internal const float GlyphWidth = 0.5f;
        internal const float LineHeight = 1.2f;

        readonly List<UIVertex> vertexList;
        readonly List<UILineInfo> lineList = new List<UILineInfo>();
        readonly List<UICharInfo> charList;

        public TextGenerator(int initialCapacity)
        {
            vertexList = new List<UIVertex>((initialCapacity + 1) * 4);
            charList = new List<UICharInfo>(initialCapacity + 1);
        }

        public IList<UIVertex> verts { get { return vertexList; } }
        public IList<UILineInfo> lines { get { return lineList; } }
        public IList<UICharInfo> characters { get { return charList; } }
        public int vertexCount { get { return vertexList.Count; } }
        public int characterCount { get { return charList.Count; } }

        public bool Populate(string str, TextGenerationSettings settings)
        {
            str = str ?? "";
            vertexList.Clear();
            lineList.Clear();
            charList.Clear();

            float size = settings.fontSize;
            float glyph = GlyphWidth * size, lineHeight = LineHeight * size;
            float scale = settings.scaleFactor > 0 ? settings.scaleFactor : 1f;
            bool[] hidden = TagMask(str);
            List<int> starts = BreakLines(str, hidden, glyph, settings.generationExtents.x);

            int line = 0;
            float x = 0;
            for (int i = 0; i <= str.Length; i++)
            {
                while (line + 1 < starts.Count && i >= starts[line + 1])
                {
                    line++;
                    x = 0;
                }
                float top = -line * lineHeight;
                charList.Add(new UICharInfo { cursorPos = new Vector2(x, top) * scale });
                if (i == str.Length) break;
                float w = Width(str, hidden, i, glyph);
                AddVertex(x, top, scale);
                AddVertex(x + w, top, scale);
                AddVertex(x + w, top - size, scale);
                AddVertex(x, top - size, scale);
                x += w;
            }
            foreach (int start in starts) lineList.Add(new UILineInfo { startCharIdx = start });
            return true;
        }

        void AddVertex(float x, float y, float scale)
        {
            vertexList.Add(new UIVertex { position = new Vector3(x * scale, y * scale, 0f) });
        }

        static float Width(string s, bool[] hidden, int i, float glyph)
        {
            return hidden[i] || s[i] == '\n' ? 0f : glyph;
        }

        // The start index of each line: after every '\n', and before a word that would pass maxWidth
        // (a word longer than a whole line is cut between characters). maxWidth <= 0 means no wrapping.
        static List<int> BreakLines(string s, bool[] hidden, float glyph, float maxWidth)
        {
            var starts = new List<int> { 0 };
            bool wrap = maxWidth > 0;
            float x = 0;
            int i = 0;
            while (i < s.Length)
            {
                if (s[i] == '\n')
                {
                    i++;
                    starts.Add(i);
                    x = 0;
                    continue;
                }
                if (s[i] == ' ' && !hidden[i])
                {
                    x += glyph;
                    i++;
                    continue;
                }
                int end = i;
                float wordWidth = 0;
                while (end < s.Length && s[end] != '\n' && !(s[end] == ' ' && !hidden[end]))
                {
                    wordWidth += Width(s, hidden, end, glyph);
                    end++;
                }
                if (wrap && x > 0 && x + wordWidth > maxWidth + 0.001f)
                {
                    starts.Add(i);
                    x = 0;
                }
                for (int k = i; k < end; k++)
                {
                    float w = Width(s, hidden, k, glyph);
                    if (wrap && w > 0 && x > 0 && x + w > maxWidth + 0.001f)
                    {
                        starts.Add(k);
                        x = 0;
                    }
                    x += w;
                }
                i = end;
            }
            return starts;
        }

        // Marks the characters that belong to Unity rich-text tags: <b>, </b>, <i>, </i>, <color=...>,
        // </color>, <size=...>, </size>.
        internal static bool[] TagMask(string s)
        {
            var mask = new bool[s.Length];
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '<') continue;
                int close = s.IndexOf('>', i + 1);
                if (close < 0) break;
                // Only the tags listed above are hidden. Other Unity rich-text tags, such as
                // material and quad, stay visible text here and take width.
                if (!IsTag(s.Substring(i + 1, close - i - 1))) continue;
                for (int k = i; k <= close; k++) mask[k] = true;
                i = close;
            }
            return mask;
        }

        static bool IsTag(string inside)
        {
            switch (inside)
            {
                case "b": case "/b": case "i": case "/i": case "/color": case "/size":
                    return true;
            }
            return (inside.StartsWith("color=") || inside.StartsWith("size=")) && inside.IndexOf('<') < 0;
        }

        // The widest line's width without wrapping, as Text.preferredWidth reports it.
        internal static float PreferredWidth(string s, int fontSize)
        {
            s = s ?? "";
            bool[] hidden = TagMask(s);
            float glyph = GlyphWidth * fontSize, widest = 0, x = 0;
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\n')
                {
                    x = 0;
                    continue;
                }
                x += Width(s, hidden, i, glyph);
                if (x > widest) widest = x;
            }
            return widest;
        }
    }
}

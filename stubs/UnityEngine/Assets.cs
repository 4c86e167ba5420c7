// Stand-in for the Unity engine (UnityEngine textures, sprites, shaders, materials, meshes, clips): not Unity's code, only the members this project calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, RGBAFloat = 20 }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum CubemapFace { PositiveX, NegativeX, PositiveY, NegativeY, PositiveZ, NegativeZ }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        internal Color[] m_Pixels;
        internal byte[] m_Encoded;
        public TextureFormat format { get; }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width; this.height = height; format = textureFormat;
            m_Pixels = new Color[width * height];
        }

        public void SetPixels(Color[] colors) => m_Pixels = (Color[])colors.Clone();
        public Color[] GetPixels() => (Color[])m_Pixels.Clone();
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var r = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++) Array.Copy(m_Pixels, (y + j) * width + x, r, j * blockWidth, blockWidth);
            return r;
        }
        public Color GetPixelBilinear(float u, float v)
        {
            float fx = u * width - 0.5f, fy = v * height - 0.5f;
            int x0 = (int)Math.Floor(fx), y0 = (int)Math.Floor(fy);
            float tx = fx - x0, ty = fy - y0;
            return Color.Lerp(Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), tx), Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), tx), ty);
        }
        public Color GetPixel(int x, int y) => m_Pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        public void SetPixel(int x, int y, Color c) => m_Pixels[y * width + x] = c;
        /// <summary>
        /// Does nothing, unlike Unity, which uploads the pixels to the GPU; pixels live only in
        /// m_Pixels.
        /// </summary>
        public void Apply() { }

        // Reads the size from a PNG header (or JPEG frame header) and keeps the bytes.
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24) return false;
            int w = 0, h = 0;
            if (data[0] == 0x89 && data[1] == 'P') { w = BE(data, 16); h = BE(data, 20); }
            else if (data[0] == 0xFF && data[1] == 0xD8)
                for (int i = 2; i + 9 < data.Length;)
                {
                    int marker = data[i + 1], len = data[i + 2] << 8 | data[i + 3];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC) { h = data[i + 5] << 8 | data[i + 6]; w = data[i + 7] << 8 | data[i + 8]; break; }
                    i += 2 + len;
                }
            // Pixels are not decoded: after a successful load, GetPixels gives all-zero colours,
            // whereas Unity fills them from the image.
            if (w <= 0 || h <= 0) return false;
            width = w; height = h;
            m_Pixels = new Color[w * h];
            m_Encoded = data;
            return true;
        }
        static int BE(byte[] d, int o) => d[o] << 24 | d[o + 1] << 16 | d[o + 2] << 8 | d[o + 3];

        /// <summary>
        /// Returns the bytes given to LoadImage unchanged, even JPEG ones, and ignores any SetPixel
        /// changes; Unity encodes the current pixels.
        /// </summary>
        public byte[] EncodeToPNG() => m_Encoded ?? Png.Blank(width, height);
    }

    // Writes a valid PNG of the given size, all pixels transparent black.
    static class Png
    {
        public static byte[] Blank(int w, int h)
        {
            var raw = new byte[(w * 4 + 1) * h];
            var ms = new System.IO.MemoryStream();
            ms.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            Chunk(ms, "IHDR", new byte[] { (byte)(w >> 24), (byte)(w >> 16), (byte)(w >> 8), (byte)w, (byte)(h >> 24), (byte)(h >> 16), (byte)(h >> 8), (byte)h, 8, 6, 0, 0, 0 });
            var z = new System.IO.MemoryStream();
            using (var zs = new System.IO.Compression.ZLibStream(z, System.IO.Compression.CompressionLevel.Fastest, true)) zs.Write(raw);
            Chunk(ms, "IDAT", z.ToArray());
            Chunk(ms, "IEND", new byte[0]);
            return ms.ToArray();
        }
        static void Chunk(System.IO.Stream s, string type, byte[] data)
        {
            var body = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            s.Write(new[] { (byte)(data.Length >> 24), (byte)(data.Length >> 16), (byte)(data.Length >> 8), (byte)data.Length });
            s.Write(body);
            uint crc = 0xFFFFFFFF;
            foreach (var b in body) { crc ^= b; for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320u & (uint)-(int)(crc & 1)); }
            crc ^= 0xFFFFFFFF;
            s.Write(new[] { (byte)(crc >> 24), (byte)(crc >> 16), (byte)(crc >> 8), (byte)crc });
        }
    }

    public class Cubemap : Texture
    {
        readonly Dictionary<CubemapFace, Color[]> m_Faces = new Dictionary<CubemapFace, Color[]>();
        public Cubemap(int width, TextureFormat textureFormat, bool mipChain) { this.width = height = width; }
        public void SetPixels(Color[] colors, CubemapFace face) => m_Faces[face] = (Color[])colors.Clone();
        public void Apply() { }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public Rendering.TextureDimension dimension { get; set; } = Rendering.TextureDimension.Tex2D;
        public void Release() { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        /// <summary>
        /// pivot and pixelsPerUnit are dropped, unlike Unity; only texture and rect are kept.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) => new Sprite { texture = texture, rect = rect };
    }

    public class Shader : Object
    {
        static readonly List<string> s_Ids = new List<string>();
        /// <summary>
        /// Any name gives a new Shader, unlike Unity, which returns null for a shader it cannot
        /// find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
        public static int PropertyToID(string name)
        {
            int i = s_Ids.IndexOf(name);
            if (i < 0) { s_Ids.Add(name); i = s_Ids.Count - 1; }
            return i;
        }
        internal static string NameOf(int id) => s_Ids[id];
    }

    // Keeps colours, textures and floats by property name.
    public class Material : Object
    {
        Dictionary<string, object> m_Props = new Dictionary<string, object>();
        HashSet<string> m_Keywords = new HashSet<string>();
        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;
        public Material(Shader shader) { this.shader = shader; name = shader?.name; }
        public Material(Material source)
        {
            shader = source.shader; name = source.name; renderQueue = source.renderQueue;
            m_Props = new Dictionary<string, object>(source.m_Props);
            m_Keywords = new HashSet<string>(source.m_Keywords);
        }
        internal override Object CloneObject() => new Material(this);

        T Get<T>(string n) => m_Props.TryGetValue(n, out var v) && v is T t ? t : default;
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        /// <summary>
        /// True only after a value was set on this material, whereas Unity asks the shader whether
        /// it declares the property.
        /// </summary>
        public bool HasProperty(string n) => m_Props.ContainsKey(n);
        public void SetColor(string n, Color c) => m_Props[n] = c;
        public Color GetColor(string n) => Get<Color>(n);
        public void SetTexture(string n, Texture t) => m_Props[n] = t;
        public Texture GetTexture(string n) => Get<Texture>(n);
        public void SetFloat(string n, float f) => m_Props[n] = f;
        public void SetFloat(int id, float f) => SetFloat(Shader.NameOf(id), f);
        public void SetInt(string n, int i) => m_Props[n] = (float)i;
        public Vector2 mainTextureScale { get => m_Props.TryGetValue("_MainTex_Scale", out var v) ? (Vector2)v : Vector2.one; set => m_Props["_MainTex_Scale"] = value; }
        public Vector2 mainTextureOffset { get => m_Props.TryGetValue("_MainTex_Offset", out var v) ? (Vector2)v : Vector2.zero; set => SetTextureOffset("_MainTex", value); }
        public void SetTextureOffset(string n, Vector2 offset) => m_Props[n + "_Offset"] = offset;
        public void CopyPropertiesFromMaterial(Material m) { m_Props = new Dictionary<string, object>(m.m_Props); m_Keywords = new HashSet<string>(m.m_Keywords); }
        public float GetFloat(string n) => Get<float>(n);
        public void EnableKeyword(string k) => m_Keywords.Add(k);
        public void DisableKeyword(string k) => m_Keywords.Remove(k);
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Bounds bounds { get; set; }
        /// <summary>
        /// The submesh argument is ignored and every triangle index comes back, whereas Unity
        /// returns only that submesh's indices.
        /// </summary>
        public int[] GetIndices(int submesh) => (int[])triangles.Clone();
        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = default; return; }
            Vector3 min = vertices[0], max = vertices[0];
            foreach (var v in vertices) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
            bounds = new Bounds((min + max) / 2f, max - min);
        }
    }

    // Keeps the samples it is given; no audio device.
    public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }

    public class AudioClip : Object
    {
        /// <summary>
        /// Always Loaded here; Unity reports the real state of loading.
        /// </summary>
        public AudioDataLoadState loadState => AudioDataLoadState.Loaded;
        float[] m_Data;
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, m_Data = new float[lengthSamples * channels] };
        public bool SetData(float[] data, int offsetSamples) { Array.Copy(data, 0, m_Data, offsetSamples * channels, Math.Min(data.Length, m_Data.Length - offsetSamples * channels)); return true; }
        public bool GetData(float[] data, int offsetSamples) { Array.Copy(m_Data, offsetSamples * channels, data, 0, Math.Min(data.Length, m_Data.Length - offsetSamples * channels)); return true; }
    }

    public class AnimationClip : Object { }
    public class RuntimeAnimatorController : Object { }
    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
    }
}

// Stand-in for Unity's engine (UnityEngine): a renderer that draws nothing but keeps materials, meshes, line points and texture pixels.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Behaviour
    {
        Material m_Material;
        [NonSerialized] bool m_Own;

        public Material sharedMaterial { get { return m_Material; } set { m_Material = value; m_Own = false; } }
        /// <summary>The renderer's own material: the first read gives it a copy of the shared one.</summary>
        public Material material
        {
            get
            {
                if (!m_Own && m_Material != null) m_Material = new Material(m_Material) { name = m_Material.name + " (Instance)" };
                m_Own = true;
                return m_Material;
            }
            set { m_Material = value; m_Own = true; }
        }
    }

    public class MeshRenderer : Renderer { }
    public class TrailRenderer : Renderer { }
    public class SpriteRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        Vector3[] m_Positions = new Vector3[2];
        public float widthMultiplier = 1;
        public Gradient colorGradient = new Gradient();

        public int positionCount { get { return m_Positions.Length; } set { Array.Resize(ref m_Positions, value); } }
        public void SetPositions(Vector3[] positions) { Array.Copy(positions, m_Positions, Math.Min(positions.Length, m_Positions.Length)); }
        public Vector3 GetPosition(int index) { return m_Positions[index]; }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        [NonSerialized] bool m_Own;

        /// <summary>The filter's own mesh: the first read gives it a copy of the shared one.</summary>
        public Mesh mesh
        {
            get
            {
                if (!m_Own) sharedMesh = sharedMesh == null ? new Mesh() : sharedMesh.Copy();
                m_Own = true;
                return sharedMesh;
            }
            set { sharedMesh = value; m_Own = true; }
        }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
        public Vector2[] uv = new Vector2[0];

        public void SetVertices(List<Vector3> v) { vertices = v.ToArray(); }
        /// <summary>
        /// The submesh index is ignored and the one triangle list is replaced, while Unity keeps a
        /// list for each submesh.
        /// </summary>
        public void SetTriangles(int[] t, int submesh) { triangles = (int[])t.Clone(); }
        /// <summary>
        /// UVs for any channel but 0 are dropped, while Unity keeps them in the matching uv2, uv3
        /// and further arrays.
        /// </summary>
        public void SetUVs(int channel, List<Vector2> u) { if (channel == 0) uv = u.ToArray(); }
        internal Mesh Copy() { return new Mesh { name = name + " Instance", vertices = (Vector3[])vertices.Clone(), triangles = (int[])triangles.Clone(), uv = (Vector2[])uv.Clone() }; }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader here, while Unity returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        public Shader shader;
        readonly Dictionary<string, object> m_Props = new Dictionary<string, object>();

        public Material(Shader shader) { this.shader = shader; name = shader?.name; }
        public Material(Material source) { shader = source.shader; name = source.name; m_Props = new Dictionary<string, object>(source.m_Props); }

        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Color color { get { return m_Props.TryGetValue("_Color", out object c) ? (Color)c : Color.white; } set { m_Props["_Color"] = value; } }
        public void SetFloat(string name, float value) { m_Props[name] = value; }
        public float GetFloat(string name) { return m_Props.TryGetValue(name, out object v) ? (float)v : 0; }
        public void SetTexture(string name, Texture value) { m_Props[name] = value; }
        public Texture GetTexture(string name) { return m_Props.TryGetValue(name, out object v) ? (Texture)v : null; }
    }

    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum FilterMode { Point, Bilinear, Trilinear }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public FilterMode filterMode = FilterMode.Bilinear;
    }

    public class Texture2D : Texture
    {
        Color[] m_Pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        /// <summary>
        /// The format, mip chain and linear arguments are ignored, and every texture keeps one
        /// Color per pixel.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear = false)
        {
            this.width = width; this.height = height;
            m_Pixels = new Color[width * height];
        }

        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) m_Pixels[y * width + x] = color; }
        public void Apply() { }

        /// <summary>Copies the rectangle of RenderTexture.active to (x, y): nothing is ever drawn, so it reads opaque black.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++) SetPixel(destX + x, destY + y, Color.black);
        }

        public byte[] EncodeToPNG()
        {
            byte[] rgba = m_Pixels.SelectMany(c => new[] { c.r, c.g, c.b, c.a }).Select(v => (byte)Mathf.Clamp(Mathf.RoundToInt(v * 255), 0, 255)).ToArray();
            return Png.Encode(width, height, rgba);
        }
    }

    public class RenderTexture : Texture
    {
        static readonly List<RenderTexture> s_Free = new List<RenderTexture>();
        public static RenderTexture active;

        /// <summary>
        /// The depth argument is ignored, while Unity keeps it as the texture's depth buffer size.
        /// </summary>
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0)
        {
            RenderTexture rt = s_Free.FirstOrDefault(t => t.width == width && t.height == height);
            s_Free.Remove(rt);
            return rt ?? new RenderTexture(width, height, depthBuffer);
        }
        public static void ReleaseTemporary(RenderTexture temp) { if (!s_Free.Contains(temp)) s_Free.Add(temp); }
    }

    public static class Graphics
    {
        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer) { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        /// <summary>
        /// The rect and pivot are dropped and the sprite keeps only its texture, unlike Unity's,
        /// which keeps both.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture }; }
    }

    public class Font : Object
    {
        public Font(string name) { this.name = name; }
    }

    public class TextMesh : Component
    {
        public string text = "";
    }

    public struct MinMaxGradient
    {
        public Color color;
        public Gradient gradient;
        public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient { color = color }; }
        public static implicit operator MinMaxGradient(Gradient gradient) { return new MinMaxGradient { gradient = gradient }; }
    }

    public class ParticleSystem : Component
    {
        MinMaxGradient m_StartColor = Color.white, m_ColorOverLifetime = new Gradient();

        public MainModule main { get { return new MainModule { m_System = this }; } }
        public ColorOverLifetimeModule colorOverLifetime { get { return new ColorOverLifetimeModule { m_System = this }; } }

        public struct MainModule
        {
            internal ParticleSystem m_System;
            public MinMaxGradient startColor { get { return m_System.m_StartColor; } set { m_System.m_StartColor = value; } }
        }

        public struct ColorOverLifetimeModule
        {
            internal ParticleSystem m_System;
            public MinMaxGradient color { get { return m_System.m_ColorOverLifetime; } set { m_System.m_ColorOverLifetime = value; } }
        }
    }
}

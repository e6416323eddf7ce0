// Stand-in for the Unity engine (UnityEngine): only the types and members the game calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // Nothing is drawn or played: these keep what is set on them and answer neutrally.
    public class Texture : Object
    {
        protected int m_W, m_H;
        public virtual int width { get { return m_W; } set { m_W = value; } }
        public virtual int height { get { return m_H; } set { m_H = value; } }
        /// <summary>
        /// Gives a number made from the object's hash code rather than a native graphics handle, as
        /// Unity would.
        /// </summary>
        public IntPtr GetNativeTexturePtr() { return new IntPtr(GetHashCode()); }
    }

    public class Texture2D : Texture
    {
        Color[] m_Px;
        internal Texture2D() : this(0, 0) {}
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) {}
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) { m_W = width; m_H = height; this.format = format; m_Px = new Color[width * height]; }
        public TextureFormat format { get; private set; }
        public void SetPixel(int x, int y, Color c) { if (Inside(x, y)) m_Px[y * m_W + x] = c; }
        public Color[] GetPixels() { return (Color[])m_Px.Clone(); }
        public void SetPixels(Color[] colors) { if (colors != null) Array.Copy(colors, m_Px, Math.Min(colors.Length, m_Px.Length)); }
        /// <summary>
        /// Does nothing here, while Unity uploads the pixels set so far to the graphics card.
        /// </summary>
        public void Apply() {}
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false) {}
        /// <summary>
        /// Does nothing here, so the texture keeps its pixels, while Unity copies them from the
        /// active render target.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) {}
        // Takes the size from a PNG header; other data leaves the texture as it is.
        public bool LoadImage(byte[] data)
        {
            // Only PNG data is accepted; JPEG gives false and leaves the texture unchanged, while
            // Unity decodes both. Width and height are the big-endian values at bytes 16 to 19 and
            // 20 to 23, so 00 00 01 00 gives 256. The pixels come back blank rather than decoded.
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
            m_W = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            m_H = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            m_Px = new Color[m_W * m_H];
            return true;
        }
        bool Inside(int x, int y) { return x >= 0 && y >= 0 && x < m_W && y < m_H; }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format = RenderTextureFormat.Default) { m_W = width; m_H = height; this.depth = depth; this.format = format; }
        public static RenderTexture active { get; set; }
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
    }

    public enum TextureFormat { RGBA32 = 4, ARGB32 = 5 }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7 }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_All = new Dictionary<string, Shader>();
        public static Shader Find(string name)
        {
            Shader s;
            // Any non-null name gives a shader, made and remembered on first request, while Unity
            // returns null for a shader it cannot find.
            if (name != null && !s_All.TryGetValue(name, out s)) s_All[name] = s = new Shader { name = name };
            return name == null ? null : s_All[name];
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> m_Props = new Dictionary<string, object>();
        internal Material() : this(Shader.Find("Diffuse")) {}
        public Material(Shader shader) { this.shader = shader; }
        public Material(string contents) : this(Shader.Find(contents.Split('"').Length > 1 ? contents.Split('"')[1] : contents)) {}
        public Shader shader { get; set; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public bool HasProperty(string name) { return true; }     // a placeholder shader has every property asked for
        public void SetColor(string name, Color c) { m_Props[name] = c; }
        public Color GetColor(string name) { object v; return m_Props.TryGetValue(name, out v) && v is Color ? (Color)v : Color.white; }
        public void SetTexture(string name, Texture t) { m_Props[name] = t; }
        public void SetTextureScale(string name, Vector2 scale) { m_Props[name + "_ST"] = scale; }
        public Texture GetTexture(string name) { object v; return m_Props.TryGetValue(name, out v) ? v as Texture : null; }
        public bool SetPass(int pass) { return true; }
    }

    public struct BoneWeight {}

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int vertexCount { get { return vertices.Length; } }
        public int[] triangles { get; set; } = new int[0];
        public Matrix4x4[] bindposes { get; set; } = new Matrix4x4[0];
        public BoneWeight[] boneWeights { get; set; } = new BoneWeight[0];
        public int subMeshCount { get; set; } = 1;
        /// <summary>
        /// Only subMeshCount changes here; no vertices or triangles are merged, unlike Unity.
        /// </summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true, bool useMatrices = true) { subMeshCount = mergeSubMeshes ? 1 : combine.Length; }
    }
    public class MeshFilter : Component { Mesh m_Mesh; public Mesh mesh { get { return m_Mesh ?? (m_Mesh = new Mesh()); } set { m_Mesh = value; } } }

    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                GameObject[] gos = GameObject.FindGameObjectsWithTag("MainCamera");
                if (gos == null) return null;
                foreach (GameObject go in gos) { Camera c = go.GetComponent<Camera>(); if (c != null && c.enabled) return c; }
                return null;
            }
        }
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public RenderTexture targetTexture { get; set; }
        public bool allowHDR { get; set; }
        public float[] layerCullDistances { get; set; } = new float[32];
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public Rect pixelRect
        {
            get { float w = targetTexture != null ? targetTexture.width : Screen.width, h = targetTexture != null ? targetTexture.height : Screen.height; return new Rect(rect.x * w, rect.y * h, rect.width * w, rect.height * h); }
            set { float w = targetTexture != null ? targetTexture.width : Screen.width, h = targetTexture != null ? targetTexture.height : Screen.height; rect = new Rect(value.x / w, value.y / h, value.width / w, value.height / h); }
        }
        public float aspect { get { Rect p = pixelRect; return p.height > 0f ? p.width / p.height : 1f; } }

        // Fixed projection from the camera transform: looks along its forward (+z local), fieldOfView vertical.
        float HalfHeight(float z) { return orthographic ? orthographicSize : z * (float)Math.Tan(fieldOfView * 0.5f * Math.PI / 180.0); }
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float h = HalfHeight(l.z), w = h * aspect;
            if (h == 0f) return new Vector3(0.5f, 0.5f, l.z);
            return new Vector3(l.x / w * 0.5f + 0.5f, l.y / h * 0.5f + 0.5f, l.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float h = HalfHeight(v.z), w = h * aspect;
            return transform.position + transform.rotation * new Vector3((v.x - 0.5f) * 2f * w, (v.y - 0.5f) * 2f * h, v.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p) { Vector3 v = WorldToViewportPoint(p); Rect r = pixelRect; return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z); }
        public Ray ViewportPointToRay(Vector3 v)
        {
            Vector3 o = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
            Vector3 d = orthographic ? transform.forward : ViewportToWorldPoint(new Vector3(v.x, v.y, 1f)) - transform.position;
            return new Ray(o, d.normalized);
        }
        public Ray ScreenPointToRay(Vector3 s) { Rect r = pixelRect; return ViewportPointToRay(new Vector3((s.x - r.x) / r.width, (s.y - r.y) / r.height, 0f)); }
    }
    public enum CameraClearFlags { Skybox = 1, Depth = 3 }

    public class Renderer : Component
    {
        Material[] m_Mats = new Material[0];
        public bool enabled { get; set; } = true;
        public Material[] sharedMaterials { get { return m_Mats; } set { m_Mats = value ?? new Material[0]; } }
        /// <summary>
        /// Hands back the shared array itself, while Unity returns copies of the materials.
        /// </summary>
        public Material[] materials { get { return m_Mats; } set { sharedMaterials = value; } }
        public Material sharedMaterial { get { return m_Mats.Length > 0 ? m_Mats[0] : null; } set { if (m_Mats.Length > 0) m_Mats[0] = value; else m_Mats = new[] { value }; } }
        /// <summary>
        /// Returns the shared material itself, or a new one when there is none, while Unity makes
        /// the renderer its own copy on first access.
        /// </summary>
        public Material material { get { if (m_Mats.Length == 0 || m_Mats[0] == null) sharedMaterial = new Material(); return m_Mats[0]; } set { sharedMaterial = value; } }
    }
    public class SkinnedMeshRenderer : Renderer
    {
        Mesh m_Mesh;
        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }
        public Transform[] bones { get; set; } = new Transform[0];
        public bool updateWhenOffscreen { get; set; }
        /// <summary>
        /// Copies the source mesh as it is, with no bone deformation applied, unlike Unity's posed
        /// bake.
        /// </summary>
        public void BakeMesh(Mesh mesh) { if (m_Mesh != null) { mesh.vertices = m_Mesh.vertices; mesh.triangles = m_Mesh.triangles; mesh.subMeshCount = m_Mesh.subMeshCount; } }
    }
    public class LineRenderer : Renderer
    {
        Vector3[] m_Pos = new Vector3[0];
        public void SetVertexCount(int count) { Array.Resize(ref m_Pos, Math.Max(0, count)); }
        public void SetPosition(int index, Vector3 position) { if (index >= 0 && index < m_Pos.Length) m_Pos[index] = position; }
        public void SetWidth(float start, float end) {}
    }
    public class TrailRenderer : Renderer {}
    public class ParticleRenderer : Renderer {}

    public class ParticleSystem : Component
    {
        public void Simulate(float t, bool withChildren = true, bool restart = true) {}
    }
    public class ParticleEmitter : Component
    {
        public bool emit { get; set; } = true;
        public float minEmission { get; set; }
        public float maxEmission { get; set; }
        public int particleCount { get { return 0; } }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        /// <summary>
        /// Always false, even after Play, which does nothing here.
        /// </summary>
        public bool isPlaying { get { return false; } }
        public void Play(ulong delay = 0) {}
        public void Stop() {}
    }
    public class AudioClip : Object {}
    public class AudioListener : Behaviour {}

    public class GUIElement : Behaviour {}
    public class GUITexture : GUIElement
    {
        public Texture texture { get; set; }
        public Color color { get; set; } = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        public Rect pixelInset { get; set; }
    }
    public class GUIText : GUIElement { public string text { get; set; } }
    public class Skybox : Behaviour {}

    public static class GL
    {
        public const int LINES = 1;
        public static void Begin(int mode) {}
        public static void End() {}
        public static void Vertex3(float x, float y, float z) {}
        public static void Color(Color c) {}
        public static void PushMatrix() {}
        public static void PopMatrix() {}
    }
    public static class Graphics { public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1) {} }
}

// Stand-in for Unity's renderers and rendering assets (plain, not Unity's code): Renderer, MeshRenderer, MeshFilter,
// Mesh, Material (property values kept in a dictionary), Shader, Texture, Texture2D, RenderTexture, Sprite. Nothing is drawn.
// A Renderer's `materials` gives per-renderer instance copies (made on first access), `sharedMaterial(s)` the shared ones.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        public Shader shader;
        internal Renderer owner; // set on the copies Renderer.materials makes
        // Replaced, never changed in place, so a field-by-field clone (Instantiate) does not share values with its source.
        [SerializeField] Dictionary<string, object> props = new Dictionary<string, object>();

        public Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { name = source.name; shader = source.shader; props = source.props; }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        void Set(string n, object v) { var p = new Dictionary<string, object>(props); p[n] = v; props = p; }
        object Get(string n) { object v; props.TryGetValue(n, out v); return v; }

        public void SetColor(string n, Color v) { Set(n, v); }
        public Color GetColor(string n) { object v = Get(n); return v is Color ? (Color)v : Color.white; }
        public void SetFloat(string n, float v) { Set(n, v); }
        public void SetTexture(string n, Texture v) { Set(n, v); }
        public Texture GetTexture(string n) { return Get(n) as Texture; }
    }

    public class Renderer : Component
    {
        [SerializeField] Material[] m_Materials = new Material[0]; // never changed in place, so a shallow clone may share it

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { var m = sharedMaterials; if (m.Length == 0) m = new Material[1]; m[0] = value; m_Materials = m; }
        }

        // Slots not yet owned by this renderer are replaced by copies that it owns, as Unity does on first access.
        public Material[] materials
        {
            get
            {
                var m = sharedMaterials;
                for (int i = 0; i < m.Length; i++)
                    if (m[i] != null && m[i].owner != this) m[i] = new Material(m[i]) { name = m[i].name + " (Instance)", owner = this };
                m_Materials = m;
                return sharedMaterials;
            }
            set { sharedMaterials = value; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class Mesh : Object { }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public enum RenderTextureFormat { ARGB32 = 0 }

    public class RenderTexture : Texture
    {
        public bool isCubemap, useMipMap, isPowerOfTwo;
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { this.width = width; this.height = height; }
    }

    public class Sprite : Object { }
}

// Stand-in for part of Unity's UnityEngine (not the real engine; written from the game's calls):
// textures, materials, shaders, renderers, meshes, lights, text meshes - plain state, nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4
    }

    public class Texture : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    public class Texture2D : Texture
    {
        private Color[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        /// <summary>
        /// The format and mipmap arguments are ignored, unlike Unity, which keeps the texture's
        /// format. Every texture stores plain Color values.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = Math.Max(0, width);
            this.height = Math.Max(0, height);
            pixels = new Color[this.width * this.height];
        }

        public Color[] GetPixels()
        {
            return (Color[])pixels.Clone();
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var result = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    result[j * blockWidth + i] = GetPixel(x + i, y + j);
            return result;
        }

        private Color GetPixel(int x, int y)
        {
            if (width == 0 || height == 0) return new Color(0f, 0f, 0f, 0f);
            x = Mathf.Clamp(x, 0, width - 1);
            y = Mathf.Clamp(y, 0, height - 1);
            return pixels[y * width + x];
        }

        private void SetPixel(int x, int y, Color c)
        {
            if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = c;
        }

        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length != pixels.Length)
            {
                Debug.LogError("Texture2D.SetPixels: the array holds " + (colors == null ? 0 : colors.Length) + " colours, the texture " + pixels.Length);
                if (colors == null) return;
            }
            Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length));
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            if (colors == null || colors.Length < blockWidth * blockHeight) throw new ArgumentException("SetPixels: array is too small");
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    SetPixel(x + i, y + j, colors[j * blockWidth + i]);
        }

        // Nothing is rendered: the "screen" read back is the main camera's background colour.
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            var cam = Camera.main;
            var c = cam != null ? cam.backgroundColor : Color.black;
            for (int j = 0; j < (int)source.height; j++)
                for (int i = 0; i < (int)source.width; i++)
                    SetPixel(destX + i, destY + j, c);
        }

        /// <summary>
        /// Empty body: Unity uploads the changed pixels to the graphics card here, but nothing is
        /// drawn in this stub.
        /// </summary>
        public void Apply()
        {
        }

        internal override Object CloneAsset()
        {
            var copy = (Texture2D)base.CloneAsset();
            copy.pixels = (Color[])pixels.Clone();
            return copy;
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }
    }

    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        // Every shader name is known: missing art is a blank placeholder.
        public static Shader Find(string name)
        {
            lock (shaders)
            {
                // Unity's Shader.Find returns null for a name it doesn't know. Here a new shader
                // is made and kept for any name, so later calls with that name get the same
                // object.
                if (!shaders.TryGetValue(name, out var s))
                {
                    s = new Shader { name = name };
                    shaders[name] = s;
                }
                return s;
            }
        }

        public static void WarmupAllShaders()
        {
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public Material(Shader shader)
        {
            this.shader = shader;
            name = "New Material";
            colors["_Color"] = Color.white;
            textures["_MainTex"] = null;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (var p in source.colors) colors[p.Key] = p.Value;
            foreach (var p in source.textures) textures[p.Key] = p.Value;
        }

        public Shader shader { get; set; }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        private Color GetColor(string property) => colors.TryGetValue(property, out var c) ? c : Color.black;
        public void SetColor(string property, Color c) => colors[property] = c;
        public Texture GetTexture(string property) => textures.TryGetValue(property, out var t) ? t : null;
        public void SetTexture(string property, Texture t) => textures[property] = t;
        /// <summary>
        /// Only properties set on this material count, starting with _Color and _MainTex. Unity
        /// answers from the shader's property list, so a property the shader declares reads as
        /// missing here until something sets it.
        /// </summary>
        public bool HasProperty(string property) => colors.ContainsKey(property) || textures.ContainsKey(property);

        internal override Object CloneAsset() => new Material(this);

        internal static Material Blank() => new Material(Shader.Find("Standard")) { name = "Default-Material" };
    }

    public class Renderer : Component
    {
        private Material[] shared = { Material.Blank() };
        private bool instanced;

        public bool enabled
        {
            get { return enabledState; }
            set { enabledState = value; }
        }

        /// <summary>
        /// Unity's isVisible is true only while some camera renders the object. Here any enabled
        /// renderer on an active object counts, wherever it is.
        /// </summary>
        public bool isVisible => enabledState && gameObject.activeInHierarchy;

        public Material sharedMaterial
        {
            get { return shared.Length > 0 ? shared[0] : null; }
            set
            {
                if (shared.Length == 0) shared = new Material[1];
                shared[0] = value;
            }
        }

        // First access gives this renderer its own copies, as Unity does.
        public Material material
        {
            get
            {
                Instance();
                return shared.Length > 0 ? shared[0] : null;
            }
            set
            {
                sharedMaterial = value;
            }
        }

        public Material[] materials
        {
            get
            {
                Instance();
                return (Material[])shared.Clone();
            }
            set
            {
                shared = (Material[])(value ?? new Material[0]).Clone();
                instanced = true;
            }
        }

        private void Instance()
        {
            if (instanced) return;
            instanced = true;
            for (int i = 0; i < shared.Length; i++)
                if (shared[i] != null)
                    shared[i] = new Material(shared[i]) { name = shared[i].name + " (Instance)" };
        }

        // Bounds of the mesh (if a MeshFilter holds vertices) or of a unit box, in world space.
        public Bounds bounds
        {
            get
            {
                var mf = GetComponent<MeshFilter>();
                var local = mf != null && mf.sharedMesh != null ? mf.sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.one);
                return Physics.WorldBounds(transform, local.center, local.size);
            }
        }

        internal override void CopyBuiltinState(Component src, Dictionary<Object, Object> map)
        {
            shared = (Material[])((Renderer)src).shared.Clone();
            instanced = false;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    // Two positions, as a new LineRenderer has.
    public class LineRenderer : Renderer
    {
        private Vector3[] positions = new Vector3[2];

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= positions.Length) throw new IndexOutOfRangeException("LineRenderer.SetPosition index out of bounds");
            positions[index] = position;
        }

        internal override void CopyBuiltinState(Component src, Dictionary<Object, Object> map)
        {
            base.CopyBuiltinState(src, map);
            positions = (Vector3[])((LineRenderer)src).positions.Clone();
        }
    }

    public sealed class Mesh : Object
    {
        private Vector3[] _vertices = new Vector3[0];
        private Color[] _colors = new Color[0];

        public Vector3[] vertices
        {
            get { return (Vector3[])_vertices.Clone(); }
            set { _vertices = (Vector3[])(value ?? new Vector3[0]).Clone(); }
        }

        public Color[] colors
        {
            get { return (Color[])_colors.Clone(); }
            set { _colors = (Color[])(value ?? new Color[0]).Clone(); }
        }

        internal Bounds bounds
        {
            get
            {
                if (_vertices.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
                var b = new Bounds(_vertices[0], Vector3.zero);
                foreach (var v in _vertices) b.Encapsulate(v);
                return b;
            }
        }

        internal override Object CloneAsset()
        {
            var m = (Mesh)base.CloneAsset();
            m._vertices = (Vector3[])_vertices.Clone();
            m._colors = (Color[])_colors.Clone();
            return m;
        }
    }

    public sealed class MeshFilter : Component
    {
        private Mesh _mesh;
        private bool instanced;

        // First access gives this filter its own copy (an empty mesh when none was set), as Unity does.
        public Mesh mesh
        {
            get
            {
                if (_mesh == null) _mesh = new Mesh { name = gameObject.name };
                else if (!instanced) _mesh = (Mesh)Object.Instantiate(_mesh);
                instanced = true;
                return _mesh;
            }
            set
            {
                _mesh = value;
                instanced = true;
            }
        }

        internal Mesh sharedMesh => _mesh;

        internal override void CopyBuiltinState(Component src, Dictionary<Object, Object> map)
        {
            _mesh = ((MeshFilter)src)._mesh;
            instanced = false;
        }
    }

    public sealed class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public Texture cookie { get; set; }

        internal override void CopyBuiltinState(Component src, Dictionary<Object, Object> map)
        {
            color = ((Light)src).color;
            cookie = ((Light)src).cookie;
        }
    }

    public enum FontStyle
    {
        Normal,
        Bold,
        Italic,
        BoldAndItalic
    }

    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        LowerLeft,
        LowerCenter,
        LowerRight
    }

    public sealed class Font : Object
    {
    }

    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "";

        internal override void CopyBuiltinState(Component src, Dictionary<Object, Object> map)
        {
            text = ((TextMesh)src).text;
        }
    }

    public static class RenderSettings
    {
        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
    }

    public static class QualitySettings
    {
        public static int antiAliasing { get; set; }
    }
}

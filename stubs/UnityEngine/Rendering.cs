// Stand-in for Unity's rendering classes (UnityEngine): renderers, meshes, materials, textures, lights, cameras and render settings holding their state (nothing is drawn), the camera projections and each frame's OnPreRender/OnPostRender.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        bool m_Enabled = true;
        Material m_SharedMaterial;
        [NonSerialized] bool m_OwnsMaterial;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        public Material sharedMaterial
        {
            get { return m_SharedMaterial; }
            set { m_SharedMaterial = value; m_OwnsMaterial = false; }
        }

        /// <summary>The first read gives this renderer its own copy of the shared material.</summary>
        public Material material
        {
            get
            {
                if (!m_OwnsMaterial && m_SharedMaterial != null)
                {
                    m_SharedMaterial = new Material(m_SharedMaterial) { name = m_SharedMaterial.name + " (Instance)" };
                    m_OwnsMaterial = true;
                }
                return m_SharedMaterial;
            }
            set { m_SharedMaterial = value; m_OwnsMaterial = true; }
        }
    }

    public class MeshRenderer : Renderer { }

    public sealed class MeshFilter : Component
    {
        Mesh m_SharedMesh;
        [NonSerialized] bool m_OwnsMesh;

        public Mesh sharedMesh
        {
            get { return m_SharedMesh; }
            set { m_SharedMesh = value; m_OwnsMesh = false; }
        }

        /// <summary>The first read gives this filter its own copy of the shared mesh (or a new empty mesh).</summary>
        public Mesh mesh
        {
            get
            {
                if (!m_OwnsMesh)
                {
                    m_SharedMesh = m_SharedMesh != null ? m_SharedMesh.Copy() : new Mesh();
                    m_OwnsMesh = true;
                }
                return m_SharedMesh;
            }
            set { m_SharedMesh = value; m_OwnsMesh = true; }
        }
    }

    public sealed class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        Vector3[] m_Normals = new Vector3[0];
        Vector2[] m_UV = new Vector2[0];
        Color[] m_Colors = new Color[0];
        Vector4[] m_Tangents = new Vector4[0];
        int[] m_Triangles = new int[0];
        Bounds m_Bounds;

        public Mesh() { }

        internal Mesh Copy()
        {
            var copy = new Mesh { name = name + " Instance" };
            copy.m_Vertices = vertices; copy.m_Normals = normals; copy.m_UV = uv;
            copy.m_Colors = colors; copy.m_Tangents = tangents; copy.m_Triangles = triangles;
            copy.m_Bounds = m_Bounds;
            return copy;
        }

        // Like Unity, the arrays go in and come out as copies.
        public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = Copy(value); } }
        public Vector3[] normals { get { return (Vector3[])m_Normals.Clone(); } set { m_Normals = Copy(value); } }
        public Vector2[] uv { get { return (Vector2[])m_UV.Clone(); } set { m_UV = Copy(value); } }
        public Color[] colors { get { return (Color[])m_Colors.Clone(); } set { m_Colors = Copy(value); } }
        public Vector4[] tangents { get { return (Vector4[])m_Tangents.Clone(); } set { m_Tangents = Copy(value); } }
        public int vertexCount { get { return m_Vertices.Length; } }
        public Bounds bounds { get { return m_Bounds; } set { m_Bounds = value; } }

        /// <summary>Setting the triangles recalculates the bounds; indices past the vertices are refused.</summary>
        public int[] triangles
        {
            get { return (int[])m_Triangles.Clone(); }
            set
            {
                int[] tris = Copy(value);
                foreach (int i in tris)
                    if (i < 0 || i >= m_Vertices.Length)
                    {
                        Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices.");
                        return;
                    }
                m_Triangles = tris;
                RecalculateBounds();
            }
        }

        static T[] Copy<T>(T[] array) { return array == null ? new T[0] : (T[])array.Clone(); }

        public void Clear()
        {
            m_Vertices = new Vector3[0]; m_Normals = new Vector3[0]; m_UV = new Vector2[0];
            m_Colors = new Color[0]; m_Tangents = new Vector4[0]; m_Triangles = new int[0];
            m_Bounds = new Bounds();
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { m_Bounds = new Bounds(); return; }
            var b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (Vector3 v in m_Vertices) b.Encapsulate(v);
            m_Bounds = b;
        }
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        Shader() { }

        /// <summary>Every name is found: the stand-in has no shader code to miss.</summary>
        public static Shader Find(string name)
        {
            Shader s;
            if (!s_Shaders.TryGetValue(name, out s))
                s_Shaders[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        [Serializable]
        struct Property
        {
            public string name;
            public Color color;
            public float value;
            public Texture texture;
        }

        Shader m_Shader;
        int m_RenderQueue = 2000;
        List<Property> m_Properties = new List<Property> { new Property { name = "_Color", color = Color.white } };

        Material() { }

        public Material(Shader shader) { m_Shader = shader; }

        public Material(Material source)
        {
            name = source.name;
            m_Shader = source.m_Shader;
            m_RenderQueue = source.m_RenderQueue;
            m_Properties = new List<Property>(source.m_Properties);
        }

        public int renderQueue { get { return m_RenderQueue; } set { m_RenderQueue = value; } }

        public Texture mainTexture
        {
            get { return Get("_MainTex").texture; }
            set { int i = Index("_MainTex"); Property p = m_Properties[i]; p.texture = value; m_Properties[i] = p; }
        }

        public Color GetColor(string propertyName) { return Get(propertyName).color; }
        public float GetFloat(string propertyName) { return Get(propertyName).value; }

        public void SetColor(string propertyName, Color color)
        {
            int i = Index(propertyName); Property p = m_Properties[i]; p.color = color; m_Properties[i] = p;
        }

        public void SetFloat(string propertyName, float value)
        {
            int i = Index(propertyName); Property p = m_Properties[i]; p.value = value; m_Properties[i] = p;
        }

        /// <summary>A property not set yet reads as zero (black, 0, no texture).</summary>
        Property Get(string propertyName)
        {
            int i = m_Properties.FindIndex(p => p.name == propertyName);
            return i < 0 ? new Property() : m_Properties[i];
        }

        int Index(string propertyName)
        {
            int i = m_Properties.FindIndex(p => p.name == propertyName);
            if (i >= 0) return i;
            m_Properties.Add(new Property { name = propertyName });
            return m_Properties.Count - 1;
        }
    }

    public class Texture : Object
    {
        int m_Width, m_Height;

        internal Texture() { }
        internal Texture(int width, int height) { m_Width = width; m_Height = height; }

        public int width { get { return m_Width; } }
        public int height { get { return m_Height; } }
    }

    public sealed class Texture2D : Texture
    {
        Texture2D() { }
        public Texture2D(int width, int height) : base(width, height) { }
    }

    public sealed class RenderTexture : Texture
    {
        RenderTexture() { }
        /// <summary>
        /// The depth argument is ignored here and not stored, unlike Unity, where it sets the depth
        /// buffer bits that the texture's depth property then reports.
        /// </summary>
        public RenderTexture(int width, int height, int depth) : base(width, height) { }
    }

    public enum LightShadows { None = 0, Hard = 1, Soft = 2 }

    public sealed class Light : Behaviour
    {
        Color m_Color = Color.white;
        float m_Intensity = 1f;
        LightShadows m_Shadows = LightShadows.None;
        float m_ShadowStrength = 1f;

        public Color color { get { return m_Color; } set { m_Color = value; } }
        public float intensity { get { return m_Intensity; } set { m_Intensity = value; } }
        public LightShadows shadows { get { return m_Shadows; } set { m_Shadows = value; } }
        public float shadowStrength { get { return m_ShadowStrength; } set { m_ShadowStrength = value; } }
    }

    public sealed class Camera : Behaviour
    {
        float m_FieldOfView = 60f;
        float m_NearClipPlane = 0.3f;
        float m_FarClipPlane = 1000f;
        bool m_Orthographic;
        float m_OrthographicSize = 5f;
        RenderTexture m_TargetTexture;
        [NonSerialized] Vector3 m_Velocity, m_LastPosition;
        [NonSerialized] bool m_HasLastPosition;

        public float farClipPlane { get { return m_FarClipPlane; } set { m_FarClipPlane = value; } }
        public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
        public RenderTexture targetTexture { get { return m_TargetTexture; } set { m_TargetTexture = value; } }

        /// <summary>Width over height of what it renders to: its target texture, else the screen.</summary>
        public float aspect { get { return (float)PixelWidth / PixelHeight; } }

        int PixelWidth { get { return m_TargetTexture != null && m_TargetTexture.width > 0 ? m_TargetTexture.width : Screen.width; } }
        int PixelHeight { get { return m_TargetTexture != null && m_TargetTexture.height > 0 ? m_TargetTexture.height : Screen.height; } }

        /// <summary>The world velocity over the last rendered frame.</summary>
        public Vector3 velocity { get { return m_Velocity; } }

        /// <summary>The first enabled camera on an active object tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera cam in allCameras)
                    if (cam.gameObject.CompareTag("MainCamera"))
                        return cam;
                return null;
            }
        }

        /// <summary>The enabled cameras on active objects.</summary>
        public static Camera[] allCameras
        {
            get
            {
                var found = new List<Camera>();
                foreach (GameObject go in Engine.Objects())
                {
                    if (!go.activeInHierarchy) continue;
                    foreach (Component c in go.m_Components)
                        if (c is Camera cam && cam.enabled && !cam.m_Destroyed)
                            found.Add(cam);
                }
                return found.ToArray();
            }
        }

        /// <summary>x and y from 0 to 1 across the view, z the distance in front of the camera (negative behind).</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight, halfWidth;
            if (m_Orthographic)
                halfHeight = m_OrthographicSize;
            else
            {
                float z = Mathf.Abs(p.z) < 1e-6f ? (p.z < 0f ? -1e-6f : 1e-6f) : p.z;
                halfHeight = z * Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
            }
            halfWidth = halfHeight * aspect;
            return new Vector3(0.5f + 0.5f * p.x / halfWidth, 0.5f + 0.5f * p.y / halfHeight, p.z);
        }

        /// <summary>In pixels from the bottom left; z is the distance in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * PixelWidth, v.y * PixelHeight, v.z);
        }

        /// <summary>The ray from the near plane through a screen point (pixels from the bottom left).</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            float x = 2f * position.x / PixelWidth - 1f, y = 2f * position.y / PixelHeight - 1f;
            Quaternion rot = transform.rotation;
            if (m_Orthographic)
            {
                var local = new Vector3(x * m_OrthographicSize * aspect, y * m_OrthographicSize, m_NearClipPlane);
                return new Ray(transform.position + rot * local, rot * Vector3.forward);
            }
            float h = Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
            var dir = new Vector3(x * h * aspect, y * h, 1f);
            return new Ray(transform.position + rot * (dir * m_NearClipPlane), rot * dir);
        }

        internal override void EngineDisable() { m_HasLastPosition = false; m_Velocity = Vector3.zero; }

        /// <summary>After LateUpdate: each enabled camera takes its velocity and sends OnPreRender, then OnPostRender.</summary>
        internal static void RenderAll()
        {
            foreach (Camera cam in allCameras)
            {
                if (!cam || !cam.enabled || !cam.gameObject.activeInHierarchy) continue;
                Vector3 pos = cam.transform.position;
                float dt = Time.deltaTime;
                cam.m_Velocity = cam.m_HasLastPosition && dt > 0f ? (pos - cam.m_LastPosition) / dt : Vector3.zero;
                cam.m_LastPosition = pos;
                cam.m_HasLastPosition = true;
                cam.gameObject.SendMessage("OnPreRender", SendMessageOptions.DontRequireReceiver);
                if (cam && cam.gameObject.activeInHierarchy)
                    cam.gameObject.SendMessage("OnPostRender", SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    public static class RenderSettings
    {
        public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
    }

    public static class GL
    {
        /// <summary>What SetRevertBackfacing last set (Unity's later name for the flag).</summary>
        public static bool invertCulling { get; set; }

        public static void SetRevertBackfacing(bool revertBackFaces) { invertCulling = revertBackFaces; }
    }

    /// <summary>Records what is drawn; nothing is shown.</summary>
    public static class Gizmos
    {
        internal static readonly List<string> s_Drawn = new List<string>();

        public static Color color = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to) { s_Drawn.Add("Line " + from + " " + to + " " + color); }
        public static void DrawSphere(Vector3 center, float radius) { s_Drawn.Add("Sphere " + center + " " + radius + " " + color); }
    }

    public class TextAsset : Object
    {
        TextAsset() { }
        /// <summary>
        /// The string becomes the asset's name and no text is kept, unlike Unity, where this
        /// constructor's argument is the text content of the new asset.
        /// </summary>
        public TextAsset(string name) { this.name = name; }
    }
}

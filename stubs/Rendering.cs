// Stand-in for the Unity engine (not the engine): materials, renderers, cameras, lights and textures.
// Nothing draws; each holds the values the project's scripts give it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Shader : Object
    {
        internal static readonly Dictionary<string, Matrix4x4> globalMatrices = new Dictionary<string, Matrix4x4>();
        /// <summary>
        /// Find always returns a new shader with the given name in this stub, even for a name that
        /// matches no shader, unlike Unity, which returns null when no shader is found.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
        public static void SetGlobalMatrix(string name, Matrix4x4 value) => globalMatrices[name] = value;
        public static Matrix4x4 GetGlobalMatrix(string name) => globalMatrices.TryGetValue(name, out var m) ? m : Matrix4x4.identity;
        /// <summary>
        /// The ID here is the string's hash code, so two different names can share an ID, unlike
        /// Unity, where each property name gets its own ID.
        /// </summary>
        public static int PropertyToID(string name) => name.GetHashCode();
    }

    public class ShaderVariantCollection : Object
    {
        public bool isWarmedUp { get; private set; }
        /// <summary>
        /// WarmUp only sets the flag in this stub and compiles no shader variants.
        /// </summary>
        public void WarmUp() => isWarmedUp = true;
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> _props = new Dictionary<string, object>();
        public Shader shader { get; set; }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (var p in source._props) _props[p.Key] = p.Value;
        }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        /// <summary>
        /// HasProperty is true only for names already set on this material in this stub, unlike
        /// Unity, which checks the shader's properties, so an unset property of the shader reads
        /// false here.
        /// </summary>
        public bool HasProperty(string name) => _props.ContainsKey(name);
        T Get<T>(string name) => _props.TryGetValue(name, out var v) && v is T t ? t : default(T);
        public void SetFloat(string name, float v) => _props[name] = v;
        public float GetFloat(string name) => Get<float>(name);
        public void SetInt(string name, int v) => _props[name] = v;
        public int GetInt(string name) => _props.TryGetValue(name, out var v) ? Convert.ToInt32(v) : 0;
        public void SetColor(string name, Color c) => _props[name] = c;
        public Color GetColor(string name) => Get<Color>(name);
        public void SetTexture(string name, Texture t) => _props[name] = t;
        public Texture GetTexture(string name) => Get<Texture>(name);
        public void SetVector(string name, Vector4 v) => _props[name] = v;
        public void SetMatrix(string name, Matrix4x4 m) => _props[name] = m;
    }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }
    public class Cubemap : Texture { }
    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        internal Color contents = Color.clear;
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public void Release() { }
        public bool Create() => true;
    }

    public static class GL
    {
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor)
        {
            if (clearColor && RenderTexture.active != null) RenderTexture.active.contents = backgroundColor;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; set; }
    }

    public class TextAsset : Object
    {
        public TextAsset() : this("") { }
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
        public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(text);
    }

    public class Mesh : Object { }
    public class MeshFilter : Component { public Mesh mesh { get; set; } public Mesh sharedMesh { get; set; } }

    public class Renderer : Component
    {
        Material[] _shared = new Material[0];
        bool _instanced;
        public bool enabled { get; set; } = true;
        public Material sharedMaterial
        {
            get { return _shared.Length > 0 ? _shared[0] : null; }
            set { _shared = new[] { value }; _instanced = false; }
        }
        public Material[] sharedMaterials { get { return _shared.ToArray(); } set { _shared = value.ToArray(); _instanced = false; } }
        public Material material
        {
            get { Instance(); return sharedMaterial; }
            set { sharedMaterial = value; _instanced = true; }
        }
        public Material[] materials
        {
            get { Instance(); return _shared.ToArray(); }
            set { _shared = value.ToArray(); _instanced = true; }
        }
        void Instance()
        {
            if (_instanced) return;
            _shared = _shared.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray();
            _instanced = true;
        }
        /// <summary>
        /// Visibility here is just enabled and active in the hierarchy, with no culling, unlike
        /// Unity, where it is true only while some camera renders the renderer.
        /// </summary>
        public bool isVisible => enabled && gameObject.activeInHierarchy;
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }
    public class LineRenderer : Renderer
    {
        public int positionCount { get; set; }
        readonly Dictionary<int, Vector3> _pos = new Dictionary<int, Vector3>();
        public void SetPosition(int i, Vector3 p) => _pos[i] = p;
        public void SetPositions(Vector3[] ps) { positionCount = ps.Length; for (int i = 0; i < ps.Length; i++) _pos[i] = ps[i]; }
        public Vector3 GetPosition(int i) => _pos.TryGetValue(i, out var p) ? p : Vector3.zero;
    }

    public enum StereoTargetEyeMask { None = 0, Left = 1, Right = 2, Both = 3 }
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        public static Camera main => Engine.FindObjects(typeof(Camera), false).Cast<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
        public static Camera[] allCameras => Engine.FindObjects(typeof(Camera), false).Cast<Camera>().Where(c => c.enabled).ToArray();
        public int cullingMask { get; set; } = -1;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public StereoTargetEyeMask stereoTargetEye { get; set; } = StereoTargetEyeMask.Both;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; }
        public RenderTexture targetTexture { get; set; }
        /// <summary>
        /// The aspect is always derived from Screen and cannot be set in this stub, unlike Unity,
        /// where aspect can be assigned and follows the target texture or viewport.
        /// </summary>
        public float aspect => (float)Screen.width / Screen.height;
        public Ray ScreenPointToRay(Vector3 p)
        {
            float h = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float x = (p.x / Screen.width * 2 - 1) * h * aspect, y = (p.y / Screen.height * 2 - 1) * h;
            return new Ray(transform.position, transform.TransformDirection(new Vector3(x, y, 1)));
        }
        /// <summary>
        /// Render does nothing in this stub, so targetTexture is never written.
        /// </summary>
        public void Render() { }
    }

    public class Skybox : Behaviour { public Material material { get; set; } }

    public enum LightType { Spot, Directional, Point }
    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
        public Color color { get; set; } = Color.white;
        public float range { get; set; } = 10f;
        public LightType type { get; set; } = LightType.Point;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
    }

    public static class RenderSettings
    {
        public static Material skybox { get; set; }
        public static Color ambientLight { get; set; }
        public static float ambientIntensity { get; set; } = 1f;
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1920;
        public static int height { get; internal set; } = 1080;
        public static int sleepTimeout { get; set; }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 a, Vector3 b) { }
        public static void DrawWireSphere(Vector3 c, float r) { }
        public static void DrawSphere(Vector3 c, float r) { }
    }
}

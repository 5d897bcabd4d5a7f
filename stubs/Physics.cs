// Stand-in for the Unity engine (not the engine): layers, box and sphere colliders, raycasts and trigger overlaps.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
        internal static readonly Dictionary<string, int> names = new Dictionary<string, int>();
        static readonly string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        public static int NameToLayer(string name)
        {
            int i = Array.IndexOf(builtIn, name);
            if (i >= 0 && name != "") return i;
            return names.TryGetValue(name, out int l) ? l : -1;
        }
        public static int GetMask(params string[] layerNames)
        {
            int m = 0;
            foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; }
            return m;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
        public Transform transform => collider?.transform;
        public Rigidbody rigidbody => collider?.GetComponent<Rigidbody>();
    }

    public class Rigidbody : Component
    {
        /// <summary>
        /// Nothing moves bodies in this stub, so isKinematic and useGravity have no effect, while
        /// Unity simulates them.
        /// </summary>
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
    }

    public abstract class Collider : Component
    {
        bool _enabled = true;
        public bool enabled { get { return _enabled; } set { _enabled = value; } }
        public bool isTrigger { get; set; }
        internal bool Live => _enabled && !destroyed && gameObject.activeInHierarchy && !gameObject.isAsset;
        internal abstract bool Raycast(Ray ray, float max, out float dist, out Vector3 normal);
        internal abstract (Vector3 min, Vector3 max) Bounds();
        public Bounds bounds { get { var b = Bounds(); return new Bounds((b.min + b.max) / 2, b.max - b.min); } }
    }

    public struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
        public Vector3 extents => size / 2;
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override bool Raycast(Ray ray, float max, out float dist, out Vector3 normal)
        {
            dist = 0; normal = Vector3.zero;
            Vector3 o = transform.InverseTransformPoint(ray.origin) - center;
            Vector3 far = transform.InverseTransformPoint(ray.origin + ray.direction) - center;
            Vector3 d = far - o;
            Vector3 h = size / 2;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-9f) { if (o[i] < -h[i] || o[i] > h[i]) return false; continue; }
                float t1 = (-h[i] - o[i]) / d[i], t2 = (h[i] - o[i]) / d[i];
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                if (t1 > tmin) { tmin = t1; axis = i; }
                tmax = Mathf.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            if (tmin < 0 || tmin > max || axis < 0) return false;
            dist = tmin;
            Vector3 n = Vector3.zero; n[axis] = -Mathf.Sign(d[axis]);
            normal = transform.TransformDirection(n);
            return true;
        }

        internal override (Vector3 min, Vector3 max) Bounds()
        {
            Vector3 h = size / 2, mn = Vector3.one * float.MaxValue, mx = Vector3.one * float.MinValue;
            for (int i = 0; i < 8; i++)
            {
                var c = transform.TransformPoint(center + new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z));
                mn = Vector3.Min(mn, c); mx = Vector3.Max(mx, c);
            }
            return (mn, mx);
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        float WorldRadius { get { var s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); } }

        internal override bool Raycast(Ray ray, float max, out float dist, out Vector3 normal)
        {
            dist = 0; normal = Vector3.zero;
            Vector3 c = transform.TransformPoint(center);
            float r = WorldRadius;
            Vector3 m = ray.origin - c;
            float b = Vector3.Dot(m, ray.direction), cc = Vector3.Dot(m, m) - r * r;
            if (cc <= 0) return false;
            float disc = b * b - cc;
            if (b > 0 || disc < 0) return false;
            float t = -b - Mathf.Sqrt(disc);
            if (t > max) return false;
            dist = t;
            normal = (ray.GetPoint(t) - c).normalized;
            return true;
        }

        internal override (Vector3 min, Vector3 max) Bounds()
        {
            Vector3 c = transform.TransformPoint(center);
            Vector3 r = Vector3.one * WorldRadius;
            return (c - r, c + r);
        }
    }

    /// <summary>
    /// A mesh collider is a box collider here, so rays and overlaps use its box (unit size by
    /// default) rather than the mesh's shape as in Unity.
    /// </summary>
    public class MeshCollider : BoxCollider { }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public const int AllLayers = ~0;

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
            => Cast(new Ray(origin, direction), maxDistance, layerMask, out hitInfo);
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
            => Cast(new Ray(origin, direction), maxDistance, layerMask, out _);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
            => Cast(ray, maxDistance, layerMask, out hitInfo);
        public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
            => Cast(ray, maxDistance, layerMask, out _);

        static bool Cast(Ray ray, float max, int mask, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            bool any = false;
            float best = float.MaxValue;
            foreach (var c in Engine.components.OfType<Collider>().ToList())
            {
                if (!c.Live || (mask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.Raycast(ray, max, out float d, out Vector3 n) && d < best)
                {
                    best = d; any = true;
                    hit = new RaycastHit { point = ray.GetPoint(d), normal = n, distance = d, collider = c };
                }
            }
            return any;
        }

        static readonly HashSet<(Collider, Collider)> overlaps = new HashSet<(Collider, Collider)>();
        internal static void Reset() => overlaps.Clear();

        internal static void UpdateTriggers()
        {
            var cols = Engine.components.OfType<Collider>().Where(c => c.Live).ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider a = cols[i], b = cols[j];
                    // Trigger events are raised without any Rigidbody on either object, while
                    // Unity requires one on at least one side.
                    if (!(a.isTrigger || b.isTrigger) || a.gameObject == b.gameObject) continue;
                    var ba = a.Bounds(); var bb = b.Bounds();
                    // Overlap is tested on world axis-aligned bounds, so rotated boxes and spheres
                    // can be reported as touching before their real shapes meet, unlike Unity's
                    // exact tests.
                    bool hit = ba.min.x <= bb.max.x && ba.max.x >= bb.min.x && ba.min.y <= bb.max.y && ba.max.y >= bb.min.y && ba.min.z <= bb.max.z && ba.max.z >= bb.min.z;
                    if (hit) now.Add((a, b));
                }
            // Only enter and exit messages are sent, never OnTriggerStay as in Unity.
            foreach (var p in now.Where(p => !overlaps.Contains(p)).ToList()) Notify(p, "OnTriggerEnter");
            foreach (var p in overlaps.Where(p => !now.Contains(p)).ToList()) Notify(p, "OnTriggerExit");
            overlaps.Clear();
            overlaps.UnionWith(now);
        }

        static void Notify((Collider a, Collider b) p, string message)
        {
            foreach (var mb in p.a.gameObject.GetComponents<MonoBehaviour>()) if (mb.isActiveAndEnabled && p.b) Engine.Send(mb, message, p.b);
            foreach (var mb in p.b.gameObject.GetComponents<MonoBehaviour>()) if (mb.isActiveAndEnabled && p.a) Engine.Send(mb, message, p.a);
        }
    }
}

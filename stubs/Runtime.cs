// Stand-in for the Unity engine (not the engine): the player loop, lifecycle messages, coroutines,
// the serializer's defaults and copies, and scenes, as plainly as the project's scripts need them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float at)> pendingDestroy = new List<(Object, float)>();
        internal static int dormant;
        internal static bool assetMode;
        internal static int frame;
        internal static float fixedAccumulator;

        internal static IEnumerable<GameObject> AllObjects() => objects.Where(g => !g.destroyed && !g.isAsset).ToList();
        internal static IEnumerable<MonoBehaviour> Behaviours() => components.OfType<MonoBehaviour>().Where(m => !m.destroyed && !m.gameObject.isAsset).ToList();

        internal static void Register(GameObject go)
        {
            objects.Add(go);
            go.isAsset = assetMode;
            go.sceneValue = Scenes.Building ?? SceneManager.GetActiveScene();
        }

        internal static void Attach(GameObject go, Component c)
        {
            c.gameObject = go;
            c.isAsset = go.isAsset;
            go.components.Add(c);
            components.Add(c);
        }

        internal static Component AddComponent(GameObject go, Type t, bool wake)
        {
            foreach (RequireComponent rc in t.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type need in new[] { rc.m_Type0, rc.m_Type1 })
                    if (need != null && go.GetComponent(need) == null) AddComponent(go, need, wake);
            if (typeof(Transform).IsAssignableFrom(t))
            {
                if (t.IsInstanceOfType(go.transform)) return go.transform;
                var rt = (Transform)Activator.CreateInstance(t, true);
                ReplaceTransform(go, rt);
                return rt;
            }
            var c = (Component)Activator.CreateInstance(t, true);
            ApplyDefaults(c);
            Attach(go, c);
            if (wake && Live(go)) WakeComponent(c);
            return c;
        }

        internal static void ReplaceTransform(GameObject go, Transform nt)
        {
            Transform old = go.transform;
            nt.CopyPose(old);
            nt.parentValue = old.parentValue;
            if (old.parentValue != null) old.parentValue.children[old.parentValue.children.IndexOf(old)] = nt;
            nt.children.AddRange(old.children);
            foreach (var ch in nt.children) ch.parentValue = nt;
            go.components[go.components.IndexOf(old)] = nt;
            components.Remove(old);
            components.Add(nt);
            nt.gameObject = go;
            go.transform = nt;
        }

        static bool Live(GameObject go) => !go.isAsset && dormant == 0 && go.activeInHierarchy;
        internal static void WakeIfLive(GameObject go) { if (Live(go)) Wake(go); }

        internal static void Wake(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                WakeComponent(c);
            }
            foreach (var ch in go.transform.children.ToArray())
                if (ch.gameObject.activeSelfValue && !ch.destroyed) Wake(ch.gameObject);
        }

        internal static void WakeComponent(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb.destroyed) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake");
            }
            if (mb.destroyed || !mb.gameObject.activeInHierarchy) return;
            if (mb.enabledValue && !mb.onEnabled)
            {
                mb.onEnabled = true;
                Send(mb, "OnEnable");
            }
        }

        static void Sleep(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    StopCoroutines(mb, x => true);
                    if (mb.onEnabled) { mb.onEnabled = false; Send(mb, "OnDisable"); }
                }
            }
            foreach (var ch in go.transform.children.ToArray())
                if (ch.gameObject.activeSelfValue) Sleep(ch.gameObject);
        }

        internal static void SetActive(GameObject go, bool value)
        {
            if (go.activeSelfValue == value) return;
            bool was = go.activeInHierarchy;
            go.activeSelfValue = value;
            ActivityChanged(go, was);
        }

        // Wakes or puts to sleep a live hierarchy whose activity changed from what it was.
        static void ActivityChanged(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (go.isAsset || dormant > 0 || go.destroyed) return;
            if (!was && now) Wake(go);
            else if (was && !now) Sleep(go);
        }

        internal static void SetEnabled(Behaviour b, bool value)
        {
            if (b.enabledValue == value) return;
            b.enabledValue = value;
            if (!(b is MonoBehaviour mb) || b.gameObject == null || !Live(b.gameObject) || mb.destroyed) return;
            if (value) WakeComponent(mb);
            else if (mb.onEnabled) { mb.onEnabled = false; Send(mb, "OnDisable"); }
        }

        internal static void SetParent(Transform t, Transform p, bool worldStays)
        {
            if (t.parentValue == p) return;
            bool was = t.gameObject.activeInHierarchy;
            Vector3 pos = t.position; Quaternion rot = t.rotation; Vector3 scale = t.lossyScale;
            t.parentValue?.children.Remove(t);
            t.parentValue = p;
            if (p != null) { p.children.Add(t); t.gameObject.sceneValue = p.root.gameObject.sceneValue; }
            if (worldStays)
            {
                t.position = pos; t.rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                t.localScale = new Vector3(ps.x == 0 ? 0 : scale.x / ps.x, ps.y == 0 ? 0 : scale.y / ps.y, ps.z == 0 ? 0 : scale.z / ps.z);
            }
            ActivityChanged(t.gameObject, was);
        }

        // ---- messages ----
        static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name, int argc)
        {
            if (methodCache.TryGetValue((type, name, argc), out var cached)) return cached;
            MethodInfo found = null;
            for (Type t = type; t != null && t.Assembly != typeof(Engine).Assembly; t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argc);
                if (found != null) break;
            }
            methodCache[(type, name, argc)] = found;
            return found;
        }

        internal static object Send(object target, string name, params object[] args)
        {
            MethodInfo m = FindMethod(target.GetType(), name, args.Length);
            if (m == null) return null;
            object result = null;
            try { result = m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
            if (result is IEnumerator routine && target is MonoBehaviour mb) StartCoroutine(mb, routine, name);
            return result;
        }

        internal static IEnumerator InvokeLater(MonoBehaviour mb, string method, float time)
        {
            yield return new WaitForSeconds(time);
            Send(mb, method);
        }

        // ---- destruction ----
        internal static void Destroy(Object obj, float t)
        {
            if (!obj) return;
            pendingDestroy.Add((obj, t > 0 ? Time.time + t : -1f));
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy && !go.isAsset) Sleep(go);
                DestroyTree(go);
                go.transform.parentValue?.children.Remove(go.transform);
                go.transform.parentValue = null;
            }
            else if (obj is Transform tr) DestroyNow(tr.gameObject);
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    StopCoroutines(mb, x => true);
                    if (mb.onEnabled) { mb.onEnabled = false; Send(mb, "OnDisable"); }
                    if (mb.awoken) Send(mb, "OnDestroy");
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                components.Remove(c);
            }
            else
            {
                if (obj is ScriptableObject) { Send(obj, "OnDisable"); Send(obj, "OnDestroy"); }
                obj.destroyed = true;
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (var ch in go.transform.children.ToArray()) DestroyTree(ch.gameObject);
            foreach (var c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.awoken && !go.isAsset) { StopCoroutines(mb, x => true); Send(mb, "OnDestroy"); }
                c.destroyed = true;
                components.Remove(c);
            }
            go.destroyed = true;
            objects.Remove(go);
        }

        internal static void FlushDestroy(bool all)
        {
            var due = pendingDestroy.Where(p => all || p.at < 0 || p.at <= Time.time).ToList();
            foreach (var p in due) { pendingDestroy.Remove(p); DestroyNow(p.obj); }
        }

        internal static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (go == null) return;
            go.transform.root.gameObject.sceneValue = Scenes.DontDestroy;
        }

        internal static IEnumerable<Object> FindObjects(Type t, bool includeInactive)
        {
            var gos = objects.Where(g => !g.destroyed && !g.isAsset && (includeInactive || g.activeInHierarchy)).ToList();
            if (t == typeof(GameObject)) return gos;
            return gos.SelectMany(g => g.components.Where(c => !c.destroyed && t.IsInstanceOfType(c))).ToList();
        }

        // ---- the serializer ----
        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
            if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
            return IsSerializableType(f.FieldType);
        }

        static bool IsSerializableType(Type t)
        {
            if (t.IsArray) return IsSerializableType(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && IsSerializableType(t.GetGenericArguments()[0]);
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract) return false;
            return t.IsSerializable && (t.Namespace == null || t.Namespace != "System" && !t.Namespace.StartsWith("System."));
        }

        internal static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }

        static bool HasDefaultConstructor(Type t) =>
            t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;

        internal static void ApplyDefaults(object obj, int depth = 0)
        {
            if (depth > 6 || obj.GetType().Assembly == typeof(Engine).Assembly) return;
            foreach (var f in Fields(obj.GetType()))
            {
                if (!IsSerialized(f) || f.GetValue(obj) != null) continue;
                Type t = f.FieldType;
                if (t.IsValueType || typeof(Object).IsAssignableFrom(t)) continue;
                if (t == typeof(string)) f.SetValue(obj, "");
                else if (t.IsArray) f.SetValue(obj, Array.CreateInstance(t.GetElementType(), 0));
                else if (HasDefaultConstructor(t))
                {
                    object v = Activator.CreateInstance(t, true);
                    ApplyDefaults(v, depth + 1);
                    f.SetValue(obj, v);
                }
            }
        }

        static readonly HashSet<Type> engineBases = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(ScriptableObject) };

        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            for (Type t = src.GetType(); t != null && !engineBases.Contains(t) && t != typeof(object); t = t.BaseType)
            {
                bool stubType = t.Assembly == typeof(Engine).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (stubType ? !f.IsStatic : IsSerialized(f) || f.IsPublic && typeof(UnityEventBase).IsAssignableFrom(f.FieldType))
                        f.SetValue(dst, CopyValue(f.GetValue(src), map));
            }
        }

        internal static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map != null && map.TryGetValue(o, out var r) ? r : o;
                case string s: return s;
                case Array a:
                    var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
                    return na;
                case UnityEventBase e: return e.CopyWith(map);
                case Delegate _: return v;
            }
            Type t = v.GetType();
            if (t.IsValueType) return v;
            if (v is IList list && t.IsGenericType)
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var item in list) nl.Add(CopyValue(item, map));
                return nl;
            }
            if (t.IsSerializable && HasDefaultConstructor(t))
            {
                object n = Activator.CreateInstance(t, true);
                foreach (var f in Fields(t)) if (!f.IsStatic) f.SetValue(n, CopyValue(f.GetValue(v), map));
                return n;
            }
            return v;
        }

        internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject || original is Component)
            {
                GameObject srcGo = original as GameObject ?? ((Component)original).gameObject;
                var map = new Dictionary<Object, Object>();
                bool wasAsset = assetMode;
                assetMode = false;
                dormant++;
                GameObject clone;
                try
                {
                    clone = CloneTree(srcGo, map);
                    foreach (var pair in map.ToList())
                        if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map);
                        else if (pair.Key is RectTransform rt) CopyFields(rt, pair.Value, map);
                    clone.name = srcGo.name + "(Clone)";
                    clone.sceneValue = Scenes.Building ?? SceneManager.GetActiveScene();
                    if (parent != null) SetParent(clone.transform, parent, worldStays);
                    if (pos.HasValue) clone.transform.position = pos.Value;
                    if (rot.HasValue) clone.transform.rotation = rot.Value;
                }
                finally { dormant--; assetMode = wasAsset; }
                WakeIfLive(clone);
                return original is GameObject ? clone : map[original];
            }
            if (original is ScriptableObject so)
            {
                var n = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                CopyFields(so, n, null);
                n.name = so.name + "(Clone)";
                Send(n, "Awake"); Send(n, "OnEnable");
                return n;
            }
            if (original is Material m) return new Material(m) { name = m.name + "(Clone)" };
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, copy, null);
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name);
            go.activeSelfValue = src.activeSelfValue;
            go.layer = src.layer; go.tag = src.tag;
            if (src.transform.GetType() != typeof(Transform)) ReplaceTransform(go, (Transform)Activator.CreateInstance(src.transform.GetType(), true));
            go.transform.CopyPose(src.transform);
            map[src] = go; map[src.transform] = go.transform;
            foreach (var c in src.components)
            {
                if (c is Transform) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                if (c is Behaviour b) ((Behaviour)n).enabledValue = b.enabledValue;
                Attach(go, n);
                map[c] = n;
            }
            foreach (var ch in src.transform.children)
            {
                var cc = CloneTree(ch.gameObject, map);
                cc.transform.parentValue = go.transform;
                go.transform.children.Add(cc.transform);
            }
            return go;
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string name)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!mb || !mb.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{mb.gameObject.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = mb, root = routine, methodName = name };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                if (co.stack.Count == 0) { co.done = true; return; }
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.done = true; return; }
                if (co.done) return;
                if (!more) { co.stack.Pop(); continue; }
                object cur = top.Current;
                if (cur is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.wait = cur;
                co.readyFrame = frame + 1;
                co.resumeAt = cur is WaitForSeconds w ? Time.time + w.seconds : 0f;
                return;
            }
        }

        static bool Ready(Coroutine co)
        {
            switch (co.wait)
            {
                case WaitForSeconds _: return Time.time >= co.resumeAt - 1e-5f;
                case Coroutine c: return c.done;
                case AsyncOperation op: return op.isDone;
                case WaitForEndOfFrame _: return false;
                // A WaitForFixedUpdate falls through to this case, so here it resumes on the next
                // frame like a null yield, unlike Unity, which resumes it after the next
                // FixedUpdate.
                default: return frame >= co.readyFrame;
            }
        }

        internal static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToList())
            {
                if (co.done) continue;
                if (!co.owner || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
                if (endOfFrame ? co.wait is WaitForEndOfFrame : Ready(co)) Advance(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void StopCoroutines(MonoBehaviour mb, Func<Coroutine, bool> which)
        {
            foreach (var co in coroutines.ToList()) if (co.owner == (object)mb && which(co)) co.done = true;
        }

        // ---- the frame ----
        internal static void Step()
        {
            frame++;
            // deltaTime here is always the unscaled step, unlike Unity, where deltaTime is
            // multiplied by timeScale and is 0 when timeScale is 0; only Time.time is scaled in
            // this stub.
            Time.deltaTime = Time.unscaledDeltaTime = Time.stepDelta;
            Time.time += Time.stepDelta * Time.timeScale;
            Time.unscaledTime += Time.stepDelta;
            // realtimeSinceStartup advances by the fixed step each Step rather than by wall-clock
            // time, so WaitForSecondsRealtime in this stub counts simulated steps.
            Time.realtimeSinceStartup += Time.stepDelta;
            Time.frameCount = frame;
            Input.BeginFrame();
            Scenes.ProcessOps();
            XR.InputTracking.ApplyToCameras();
            EventSystems.EventSystem.DispatchPointerDown();

            fixedAccumulator += Time.stepDelta;
            while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                // Time.time and Time.deltaTime keep the frame's values during FixedUpdate here,
                // unlike Unity, where inside FixedUpdate they return fixedTime and fixedDeltaTime.
                foreach (var mb in Behaviours()) if (mb.started && mb.isActiveAndEnabled) Send(mb, "FixedUpdate");
                Physics.UpdateTriggers();
            }
            foreach (var mb in Behaviours())
            {
                if (mb.awoken && !mb.started && mb.isActiveAndEnabled && !mb.destroyed)
                {
                    mb.started = true;
                    Send(mb, "Start");
                }
            }
            foreach (var mb in Behaviours()) if (mb.started && mb.isActiveAndEnabled) Send(mb, "Update");
            RunCoroutines(false);
            foreach (var mb in Behaviours()) if (mb.started && mb.isActiveAndEnabled) Send(mb, "LateUpdate");
            foreach (var c in components.OfType<ITick>().ToList()) if (!((Component)c).destroyed && !((Component)c).isAsset) c.Tick(Time.stepDelta);
            RunCoroutines(true);
            FlushDestroy(false);
        }

        internal static void Reset()
        {
            foreach (var go in objects.ToList()) if (!go.destroyed) DestroyTree(go);
            objects.Clear(); components.Clear(); coroutines.Clear(); pendingDestroy.Clear();
            dormant = 0; assetMode = false; frame = 0; fixedAccumulator = 0;
        }
    }

    internal interface ITick { void Tick(float dt); }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float _until;
        public WaitForSecondsRealtime(float time) { _until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting => Time.realtimeSinceStartup < _until - 1e-5f;
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> _predicate;
        public WaitUntil(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting => !_predicate();
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> _predicate;
        public WaitWhile(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting => _predicate();
    }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal object wait;
        internal int readyFrame;
        internal float resumeAt;
    }
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        /// <summary>
        /// progress is only ever 0 or 1 in this stub, unlike Unity, which reports intermediate
        /// progress while a scene loads.
        /// </summary>
        public float progress => isDone ? 1f : 0f;
        /// <summary>
        /// allowSceneActivation is stored but ignored here, so the load still finishes on the next
        /// Step, unlike Unity, where setting it to false holds the operation before activation with
        /// isDone false.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed;
        internal void Finish() { isDone = true; completed?.Invoke(this); }
    }

    public static class Time
    {
        internal static float stepDelta = 1f / 60f;
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
        /// <summary>
        /// smoothDeltaTime is just deltaTime in this stub, with no smoothing over frames as in
        /// Unity.
        /// </summary>
        public static float smoothDeltaTime => deltaTime;
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene : IEquatable<Scene>
    {
        internal int handle;
        internal Scene(int handle) { this.handle = handle; }
        Scenes.Data D => Scenes.Get(handle);
        public int buildIndex => D?.buildIndex ?? -1;
        public string name => D?.name;
        public bool isLoaded => D != null && D.loaded;
        public bool IsValid() => D != null;
        public int handleValue => handle;
        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
        public bool Equals(Scene o) => handle == o.handle;
        public override bool Equals(object o) => o is Scene s && s.handle == handle;
        public override int GetHashCode() => handle;
        public GameObject[] GetRootGameObjects() { int h = handle; return Engine.AllObjects().Where(g => g.transform.parent == null && g.sceneValue.handle == h).ToArray(); }
    }

    internal static class Scenes
    {
        internal class Data { public int handle, buildIndex; public string name; public bool loaded; }
        internal static readonly Dictionary<int, (string name, Action build)> registry = new Dictionary<int, (string, Action)>();
        static readonly List<Data> loaded = new List<Data>();
        static readonly List<(int index, LoadSceneMode mode, bool unload, AsyncOperation op, int frame)> ops = new List<(int, LoadSceneMode, bool, AsyncOperation, int)>();
        static int nextHandle = 2;
        static Data active;
        internal static Scene? Building;
        internal static readonly Scene DontDestroy = new Scene(1);
        static readonly Data ddol = new Data { handle = 1, buildIndex = -1, name = "DontDestroyOnLoad", loaded = true };
        static readonly Data untitled = new Data { handle = 0, buildIndex = -1, name = "", loaded = true };

        internal static Data Get(int handle) => handle == 1 ? ddol : handle == 0 ? untitled : loaded.FirstOrDefault(d => d.handle == handle);
        internal static Scene Active => new Scene((active ?? untitled).handle);
        internal static IEnumerable<Data> Loaded => loaded;

        internal static void Reset()
        {
            registry.Clear(); loaded.Clear(); ops.Clear(); active = null; Building = null; nextHandle = 2;
        }

        internal static AsyncOperation Queue(int index, LoadSceneMode mode, bool unload)
        {
            var op = new AsyncOperation();
            ops.Add((index, mode, unload, op, Engine.frame));
            return op;
        }

        internal static bool IsQueuedOrLoaded(int index) => loaded.Any(d => d.buildIndex == index) || ops.Any(o => !o.unload && o.index == index);

        internal static void ProcessOps()
        {
            foreach (var o in ops.Where(o => o.frame < Engine.frame).ToList())
            {
                ops.Remove(o);
                if (o.unload) Unload(loaded.FirstOrDefault(d => d.buildIndex == o.index));
                else LoadNow(o.index, o.mode);
                o.op.Finish();
            }
        }

        internal static void LoadNow(int index, LoadSceneMode mode)
        {
            if (!registry.TryGetValue(index, out var entry))
            {
                Debug.LogError($"Scene with build index: {index} couldn't be loaded because it has not been added to the build settings");
                return;
            }
            Scene old = Active;
            var data = new Data { handle = nextHandle++, buildIndex = index, name = entry.name, loaded = true };
            if (mode == LoadSceneMode.Single)
            {
                foreach (var d in loaded.ToList()) Unload(d);
                foreach (var go in Engine.AllObjects()) if (go.sceneValue.handle == 0) go.sceneValue = new Scene(data.handle);
            }
            loaded.Add(data);
            if (mode == LoadSceneMode.Single || active == null) active = data;
            var scene = new Scene(data.handle);
            Building = scene;
            Engine.dormant++;
            try { entry.build?.Invoke(); }
            finally { Engine.dormant--; Building = null; }
            foreach (var root in scene.GetRootGameObjects()) Engine.WakeIfLive(root);
            if (mode == LoadSceneMode.Single && old != scene) SceneManager.RaiseActiveChanged(old, scene);
            SceneManager.RaiseLoaded(scene, mode);
        }

        static void Unload(Data d)
        {
            if (d == null) return;
            foreach (var root in new Scene(d.handle).GetRootGameObjects()) Engine.DestroyNow(root);
            loaded.Remove(d);
            d.loaded = false;
            if (active == d) active = loaded.FirstOrDefault();
            SceneManager.RaiseUnloaded(new Scene(d.handle));
        }

        internal static bool SetActive(Scene s)
        {
            var d = loaded.FirstOrDefault(x => x.handle == s.handle);
            if (d == null) return false;
            if (d == active) return true;
            Scene old = Active;
            active = d;
            SceneManager.RaiseActiveChanged(old, s);
            return true;
        }
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;
        internal static void RaiseLoaded(Scene s, LoadSceneMode m) => sceneLoaded?.Invoke(s, m);
        internal static void RaiseUnloaded(Scene s) => sceneUnloaded?.Invoke(s);
        internal static void RaiseActiveChanged(Scene a, Scene b) => activeSceneChanged?.Invoke(a, b);
        internal static void ClearEvents() { sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null; }

        public static int sceneCount => Scenes.Loaded.Count();
        public static int sceneCountInBuildSettings => Scenes.registry.Count;
        public static Scene GetActiveScene() => Scenes.Active;
        public static bool SetActiveScene(Scene scene) => Scenes.SetActive(scene);
        public static Scene GetSceneAt(int i) => new Scene(Scenes.Loaded.ElementAt(i).handle);
        public static Scene GetSceneByBuildIndex(int index)
        {
            var d = Scenes.Loaded.FirstOrDefault(x => x.buildIndex == index);
            return d == null ? new Scene(-1) : new Scene(d.handle);
        }
        public static Scene GetSceneByName(string name)
        {
            var d = Scenes.Loaded.FirstOrDefault(x => x.name == name);
            return d == null ? new Scene(-1) : new Scene(d.handle);
        }
        public static AsyncOperation LoadSceneAsync(int index) => Scenes.Queue(index, LoadSceneMode.Single, false);
        public static AsyncOperation LoadSceneAsync(int index, LoadSceneMode mode) => Scenes.Queue(index, mode, false);
        public static void LoadScene(int index) => Scenes.Queue(index, LoadSceneMode.Single, false);
        public static void LoadScene(int index, LoadSceneMode mode) => Scenes.Queue(index, mode, false);
        /// <summary>
        /// Unloading is queued for any loaded build index, even if it is the only loaded scene,
        /// unlike Unity, which refuses to unload the last loaded scene.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(int index) =>
            Scenes.Loaded.Any(d => d.buildIndex == index) ? Scenes.Queue(index, LoadSceneMode.Single, true) : null;
        public static AsyncOperation UnloadSceneAsync(Scene scene) => scene.isLoaded ? UnloadSceneAsync(scene.buildIndex) : null;
    }
}

// Stand-in for the Unity engine's editor data and player (not the engine): what the engine's scenes,
// prefabs, Resources and devices would hand the project, for the start program and the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.Video;
using UnityEngine.XR;

namespace UnityEngine
{
    public static class Host
    {
        static readonly Dictionary<FieldInfo, object> pristine = new Dictionary<FieldInfo, object>();
        static readonly HashSet<Assembly> snapshotted = new HashSet<Assembly>();

        // ---- what the editor holds ----
        public static void Scene(int buildIndex, string name, Action build) => Scenes.registry[buildIndex] = (name, build);
        public static void Resource(string path, Object asset) => Resources.registry[path] = asset;
        public static void Layer(string name, int index) => LayerMask.names[name] = index;

        /// <summary>Builds a prefab asset: outside every scene, never woken, never found.</summary>
        public static GameObject Prefab(Func<GameObject> build)
        {
            bool was = Engine.assetMode;
            Engine.assetMode = true;
            try { return build(); }
            finally { Engine.assetMode = was; }
        }

        /// <summary>Sets a serialized field by name, as the deserializer does; several values fill an array or list.</summary>
        public static T Set<T>(T target, string field, params object[] values)
        {
            FieldInfo f = Engine.Fields(target.GetType()).FirstOrDefault(x => x.Name == field)
                ?? throw new ArgumentException($"{target.GetType().Name} has no field {field}");
            Type t = f.FieldType;
            object value;
            if (t.IsArray && !(values.Length == 1 && t.IsInstanceOfType(values[0])))
            {
                var a = Array.CreateInstance(t.GetElementType(), values.Length);
                for (int i = 0; i < values.Length; i++) a.SetValue(values[i], i);
                value = a;
            }
            else if (typeof(IList).IsAssignableFrom(t) && t.IsGenericType && !(values.Length == 1 && t.IsInstanceOfType(values[0])))
            {
                var l = (IList)Activator.CreateInstance(t);
                foreach (var v in values) l.Add(v);
                value = l;
            }
            else value = values.Length == 1 ? Coerce(values[0], t) : throw new ArgumentException($"{field} takes one value");
            f.SetValue(target, value);
            return target;
        }

        static object Coerce(object v, Type t)
        {
            if (v == null || t.IsInstanceOfType(v)) return v;
            if (t == typeof(LayerMask) && v is int m) return (LayerMask)m;
            if (t.IsEnum) return Enum.ToObject(t, v);
            return Convert.ChangeType(v, t);
        }

        /// <summary>Adds a persistent listener, as the inspector wires one.</summary>
        public static void Listen(object owner, string eventField, Object target, string method, object argument = null)
        {
            var evt = (UnityEventBase)Engine.Fields(owner.GetType()).First(x => x.Name == eventField).GetValue(owner);
            evt.AddPersistent(target, method, argument);
        }

        public static AudioClip Clip(string name, float seconds) => new AudioClip { name = name, length = seconds };
        public static VideoClip Video(string name, double seconds) => new VideoClip { name = name, length = seconds };
        public static AudioMixer Mixer(string name, string[] groups, string[] snapshots)
        {
            var m = new AudioMixer { name = name };
            foreach (var g in groups) m.AddGroup(g);
            foreach (var s in snapshots) m.AddSnapshot(s);
            return m;
        }

        // ---- the player ----
        public static void Start(Assembly project)
        {
            Snapshot(project);
            var methods = project.GetTypes()
                .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                .Select(m => (m, a: m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>()))
                .Where(p => p.a != null).ToList();
            // Only BeforeSceneLoad and AfterSceneLoad methods are called here. Methods marked
            // SubsystemRegistration, AfterAssembliesLoaded or BeforeSplashScreen are never run,
            // whereas Unity also calls those before the first scene loads.
            foreach (var p in methods.Where(p => p.a.loadType == RuntimeInitializeLoadType.BeforeSceneLoad)) Call(p.m);
            Scenes.LoadNow(0, LoadSceneMode.Single);
            foreach (var p in methods.Where(p => p.a.loadType == RuntimeInitializeLoadType.AfterSceneLoad)) Call(p.m);
        }

        static void Call(MethodInfo m)
        {
            try { m.Invoke(null, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        public static float FrameTime { get { return Time.stepDelta; } set { Time.stepDelta = value; } }
        public static void Step(int frames = 1) { for (int i = 0; i < frames && !Application.quitRequested; i++) Engine.Step(); }
        public static void Wait(float seconds) => Step(Mathf.Max(1, Mathf.RoundToInt(seconds / Time.stepDelta)));
        public static bool QuitRequested => Application.quitRequested;
        public static IReadOnlyList<(LogType type, string message)> Logs => Debug.logs;
        public static bool Echo { get { return Debug.echo; } set { Debug.echo = value; } }
        public static int Exceptions => Debug.logs.Count(l => l.type == LogType.Exception);

        /// <summary>Any scene object of that name, active or not.</summary>
        public static GameObject Find(string name) => (GameObject)Engine.FindObjects(typeof(GameObject), true).FirstOrDefault(o => o.name == name);

        /// <summary>Closes the player as the engine does: every object is disabled and destroyed.</summary>
        public static void Shutdown()
        {
            foreach (var go in Engine.AllObjects().Where(g => g.transform.parent == null)) Engine.DestroyNow(go);
        }

        // ---- the devices ----
        public static string DataPath { get { return Application.persistentDataPath; } set { Application.persistentDataPath = value; } }
        public static Vector2 ScreenCentre => new Vector2(Screen.width / 2f, Screen.height / 2f);
        /// <summary>Puts a finger on the screen at a point, or lifts it with null.</summary>
        public static void Touch(Vector2? position) => Input.finger = position;
        public static void Mouse(int button, bool held) => Input.mouseHeld[button] = held;
        public static void MousePosition(Vector2 p) => Input.mousePosition = p;
        public static void Key(string keyOrButton, bool held) { if (held) Input.held.Add(keyOrButton); else Input.held.Remove(keyOrButton); }
        public static void Key(KeyCode key, bool held) => Key(key.ToString(), held);
        public static void Axis(string name, float value) => Input.axes[name] = value;
        public static void Head(Quaternion rotation) => InputTracking.head = rotation;
        public static void PointerDown(GameObject target) => EventSystem.pendingPointerDown.Enqueue(target);
        public static void Pause(bool paused)
        {
            foreach (var mb in Engine.Behaviours()) if (mb.isActiveAndEnabled) Engine.Send(mb, "OnApplicationPause", paused);
        }

        // ---- a clean start ----
        public static void Reset()
        {
            Engine.Reset();
            Scenes.Reset();
            SceneManager.ClearEvents();
            Resources.registry.Clear();
            LayerMask.names.Clear();
            Input.Reset();
            XRSettings.Reset();
            InputTracking.head = Quaternion.identity;
            EventSystem.pendingPointerDown.Clear();
            Physics.Reset();
            Shader.globalMatrices.Clear();
            RenderSettings.skybox = null;
            RenderTexture.active = null;
            Application.quitRequested = false;
            Debug.logs.Clear();
            Random.rng = new System.Random(1);
            Time.time = Time.unscaledTime = Time.realtimeSinceStartup = Time.deltaTime = Time.unscaledDeltaTime = 0;
            Time.frameCount = 0; Time.timeScale = 1; Time.stepDelta = 1f / 60f; Time.fixedDeltaTime = 0.02f;
            Cursor.visible = true;
            // The project's statics as a fresh domain holds them.
            foreach (var p in pristine) p.Key.SetValue(null, Clone(p.Value, new Dictionary<object, object>(ReferenceEqualityComparer.Instance)));
        }

        static void Snapshot(Assembly project)
        {
            if (!snapshotted.Add(project)) return;
            foreach (var t in project.GetTypes().Where(t => !t.IsGenericTypeDefinition))
            {
                RuntimeHelpers.RunClassConstructor(t.TypeHandle);
                foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsLiteral && !f.IsInitOnly)
                        pristine[f] = Clone(f.GetValue(null), new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
            }
        }

        static object Clone(object v, Dictionary<object, object> seen)
        {
            if (v == null || v is string || v is Delegate || v is Object || v is Type || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
            if (seen.TryGetValue(v, out var done)) return done;
            Type t = v.GetType();
            if (v is Array a)
            {
                var na = (Array)a.Clone();
                seen[v] = na;
                for (int i = 0; i < a.Length; i++) na.SetValue(Clone(a.GetValue(i), seen), i);
                return na;
            }
            object n = t.IsValueType ? v : RuntimeHelpers.GetUninitializedObject(t);
            seen[v] = n;
            for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                foreach (var f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(n, Clone(f.GetValue(v), seen));
            return n;
        }
    }
}

// Stand-in for the Unity engine (not the engine): input devices, the headset, the event system,
// the application, logging, resources and the inspector's attributes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        LeftShift = 304, LeftControl = 306, Mouse0 = 323, Mouse1, Mouse2
    }

    public static class Input
    {
        // What the host holds now; the edges are worked out once a frame.
        internal static Vector2? finger;
        internal static bool fingerWas;
        internal static Vector2 fingerPrev;
        internal static readonly bool[] mouseHeld = new bool[3];
        static readonly bool[] mousePrev = new bool[3], mouseDown = new bool[3], mouseUp = new bool[3];
        internal static readonly HashSet<string> held = new HashSet<string>();
        static readonly HashSet<string> heldPrev = new HashSet<string>(), down = new HashSet<string>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static Touch? _touch;

        public static Vector3 mousePosition { get; internal set; }
        /// <summary>
        /// Both values are fixed to true here; Unity reports whether the device has touch or a
        /// mouse.
        /// </summary>
        public static bool touchSupported => true;
        public static bool mousePresent => true;
        public static int touchCount => _touch.HasValue ? 1 : 0;
        public static Touch GetTouch(int i) => i == 0 && _touch.HasValue ? _touch.Value : throw new ArgumentException("Index out of bounds.");
        public static bool GetMouseButton(int b) => mouseHeld[b];
        public static bool GetMouseButtonDown(int b) => mouseDown[b];
        public static bool GetMouseButtonUp(int b) => mouseUp[b];
        public static bool GetKey(KeyCode k) => held.Contains(k.ToString());
        public static bool GetKeyDown(KeyCode k) => down.Contains(k.ToString());
        /// <summary>
        /// The string overloads read the same set as GetKey(KeyCode), which uses KeyCode names such
        /// as "A". Unity takes names like "a" here and looks buttons up in its input settings.
        /// </summary>
        public static bool GetKey(string k) => held.Contains(k);
        public static bool GetKeyDown(string k) => down.Contains(k);
        public static bool GetButton(string b) => held.Contains(b);
        public static bool GetButtonDown(string b) => down.Contains(b);
        public static float GetAxisRaw(string a) => axes.TryGetValue(a, out var v) ? v : 0f;
        /// <summary>
        /// Gives the raw value without the smoothing Unity's GetAxis applies to keyboard axes.
        /// </summary>
        public static float GetAxis(string a) => GetAxisRaw(a);

        internal static void BeginFrame()
        {
            // A finger is also the mouse's first button, as the engine simulates.
            if (finger.HasValue)
            {
                Vector2 p = finger.Value;
                TouchPhase phase = !fingerWas ? TouchPhase.Began : p != fingerPrev ? TouchPhase.Moved : TouchPhase.Stationary;
                _touch = new Touch { position = p, deltaPosition = fingerWas ? p - fingerPrev : Vector2.zero, phase = phase, tapCount = 1 };
                mousePosition = p;
                fingerPrev = p;
                fingerWas = true;
            }
            else if (fingerWas)
            {
                _touch = new Touch { position = fingerPrev, phase = TouchPhase.Ended, tapCount = 1 };
                fingerWas = false;
            }
            else _touch = null;
            for (int i = 0; i < 3; i++)
            {
                bool now = mouseHeld[i] || i == 0 && finger.HasValue;
                mouseDown[i] = now && !mousePrev[i];
                mouseUp[i] = !now && mousePrev[i];
                mousePrev[i] = now;
            }
            down.Clear();
            foreach (var k in held) if (!heldPrev.Contains(k)) down.Add(k);
            heldPrev.Clear(); heldPrev.UnionWith(held);
        }

        internal static void Reset()
        {
            finger = null; fingerWas = false; _touch = null; held.Clear(); heldPrev.Clear(); down.Clear(); axes.Clear();
            for (int i = 0; i < 3; i++) mouseHeld[i] = mousePrev[i] = mouseDown[i] = mouseUp[i] = false;
            mousePosition = Vector3.zero;
        }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }
    public enum CursorLockMode { None, Locked, Confined }

    public enum RuntimePlatform { Android, IPhonePlayer, WindowsPlayer, OSXPlayer, LinuxPlayer, WindowsEditor }

    public static class Application
    {
        public static string persistentDataPath { get; internal set; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "persistent");
        /// <summary>
        /// These values are fixed: a playing Android mobile player outside the editor. Unity
        /// reports the real state.
        /// </summary>
        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static bool isMobilePlatform => true;
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static int targetFrameRate { get; set; } = 60;
        internal static bool quitRequested;
        /// <summary>
        /// Only sets a flag; Unity's Quit closes the player.
        /// </summary>
        public static void Quit() { quitRequested = true; }
        /// <summary>
        /// Logs the URL instead of opening it as Unity does.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        internal static readonly List<(LogType type, string message)> logs = new List<(LogType, string)>();
        internal static bool echo = true;
        static void Write(LogType t, object m)
        {
            string s = m?.ToString() ?? "Null";
            logs.Add((t, s));
            if (echo) Console.WriteLine(t == LogType.Log ? s : $"{t}: {s}");
        }
        public static void Log(object message) => Write(LogType.Log, message);
        /// <summary>
        /// The context object is ignored here; Unity uses it to link the message to that object in
        /// the editor.
        /// </summary>
        public static void Log(object message, Object context) => Write(LogType.Log, message);
        public static void LogFormat(string f, params object[] a) => Write(LogType.Log, string.Format(f, a));
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
        public static void LogWarningFormat(string f, params object[] a) => Write(LogType.Warning, string.Format(f, a));
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        public static void LogErrorFormat(string f, params object[] a) => Write(LogType.Error, string.Format(f, a));
        public static void LogErrorFormat(Object context, string f, params object[] a) => Write(LogType.Error, string.Format(f, a));
        public static void LogException(Exception e) => Write(LogType.Exception, e);
        public static void LogException(Exception e, Object context) => Write(LogType.Exception, e);
        /// <summary>
        /// These bodies are empty, so nothing is drawn; Unity draws these lines in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 a, Vector3 b) { }
        public static void DrawLine(Vector3 a, Vector3 b, Color c) { }
        public static void DrawLine(Vector3 a, Vector3 b, Color c, float d) { }
        public static void DrawRay(Vector3 a, Vector3 d) { }
        public static void DrawRay(Vector3 a, Vector3 d, Color c) { }
        public static void DrawRay(Vector3 a, Vector3 d, Color c, float t) { }
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> registry = new Dictionary<string, Object>();
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type t)
        {
            if (!registry.TryGetValue(path, out var o) || !o) return null;
            if (t.IsInstanceOfType(o)) return o;
            if (o is GameObject go && typeof(Component).IsAssignableFrom(t)) return go.GetComponent(t);
            return null;
        }
        public static T[] LoadAll<T>(string path) where T : Object => registry.Where(p => p.Key.StartsWith(path)).Select(p => p.Value).OfType<T>().ToArray();
        /// <summary>
        /// Completes at once; in Unity the unloading runs over later frames.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Finish(); return op; }
        /// <summary>
        /// Empty body; Unity frees the asset from memory.
        /// </summary>
        public static void UnloadAsset(Object o) { }
    }

    // ---- the inspector's and the player's attributes ----
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    public class PropertyAttribute : Attribute { }
    public sealed class HeaderAttribute : PropertyAttribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    public sealed class TooltipAttribute : PropertyAttribute { public readonly string tooltip; public TooltipAttribute(string tooltip) { this.tooltip = tooltip; } }
    public sealed class SpaceAttribute : PropertyAttribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    public sealed class TextAreaAttribute : PropertyAttribute { public TextAreaAttribute() { } public TextAreaAttribute(int minLines, int maxLines) { } }
    public sealed class RangeAttribute : PropertyAttribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
    public sealed class MultilineAttribute : PropertyAttribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1;
        public RequireComponent(Type t) { m_Type0 = t; }
        public RequireComponent(Type t, Type t2) { m_Type0 = t; m_Type1 = t2; }
    }
    public sealed class CreateAssetMenuAttribute : Attribute { public string menuName { get; set; } public string fileName { get; set; } public int order { get; set; } }
    public sealed class ExecuteInEditMode : Attribute { }
    public sealed class ExecuteAlways : Attribute { }
    public sealed class SelectionBaseAttribute : Attribute { }
    public sealed class DisallowMultipleComponent : Attribute { }
    public sealed class ContextMenu : Attribute { public ContextMenu(string name) { } }
    public enum RuntimeInitializeLoadType { AfterSceneLoad = 0, BeforeSceneLoad = 1 }
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeLoadType loadType { get; }
        public RuntimeInitializeOnLoadMethodAttribute() { loadType = RuntimeInitializeLoadType.AfterSceneLoad; }
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) { this.loadType = loadType; }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute
    {
        public string oldName { get; }
        public FormerlySerializedAsAttribute(string oldName) { this.oldName = oldName; }
    }
}

namespace UnityEngine.XR
{
    public enum XRNode { LeftEye, RightEye, CenterEye, Head, LeftHand, RightHand }

    public static class XRSettings
    {
        public static bool enabled { get; set; }
        public static string loadedDeviceName { get; private set; } = "";
        public static string[] supportedDevices => new[] { "cardboard", "daydream", "None" };
        /// <summary>
        /// Takes effect at once; Unity loads the device at the end of the frame.
        /// </summary>
        public static void LoadDeviceByName(string deviceName) => loadedDeviceName = deviceName;
        public static void LoadDeviceByName(string[] names) => loadedDeviceName = names.FirstOrDefault() ?? "";
        /// <summary>
        /// Half the screen width here; Unity reports the real eye texture width.
        /// </summary>
        public static int eyeTextureWidth => Screen.width / 2;
        internal static void Reset() { enabled = false; loadedDeviceName = ""; }
    }

    public static class XRDevice
    {
        /// <summary>
        /// Follows XRSettings.enabled only; Unity reports whether a device is present.
        /// </summary>
        public static bool isPresent => XRSettings.enabled;
    }

    public static class InputTracking
    {
        internal static Quaternion head = Quaternion.identity;
        public static Quaternion GetLocalRotation(XRNode node) => node == XRNode.Head || node == XRNode.CenterEye ? head : Quaternion.identity;
        /// <summary>
        /// Empty body; Unity resets the tracking origin.
        /// </summary>
        public static void Recenter() { }

        // With the headset on, the engine drives every stereo camera from the head's pose.
        internal static void ApplyToCameras()
        {
            if (!XRSettings.enabled) return;
            foreach (var c in Engine.FindObjects(typeof(Camera), false).Cast<Camera>())
                if (c.enabled && c.stereoTargetEye != StereoTargetEyeMask.None) c.transform.localRotation = head;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

    public class BaseEventData { public BaseEventData(EventSystem es) { } public GameObject selectedObject { get; set; } }
    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem es) : base(es) { }
        public Vector2 position { get; set; }
        public GameObject pointerPress { get; set; }
        /// <summary>
        /// A GameObject here, while Unity's pointerCurrentRaycast is a RaycastResult.
        /// </summary>
        public GameObject pointerCurrentRaycast { get; set; }
    }

    public class EventSystem : Behaviour
    {
        public static EventSystem current => Engine.FindObjects(typeof(EventSystem), false).Cast<EventSystem>().FirstOrDefault();
        internal static readonly Queue<GameObject> pendingPointerDown = new Queue<GameObject>();
        /// <summary>
        /// Always false here; Unity reports whether the pointer is over an event-system object.
        /// </summary>
        public bool IsPointerOverGameObject() => false;

        // The host names the object under the pointer; its handlers get the press before the frame's Updates.
        internal static void DispatchPointerDown()
        {
            while (pendingPointerDown.Count > 0)
            {
                GameObject target = pendingPointerDown.Dequeue();
                if (!target || !target.activeInHierarchy) continue;
                var data = new PointerEventData(current) { position = Input.mousePosition, pointerPress = target };
                for (Transform t = target.transform; t != null; t = t.parent)
                {
                    var handlers = t.gameObject.GetComponents<IPointerDownHandler>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToList();
                    if (handlers.Count == 0) continue;
                    foreach (var h in handlers)
                    {
                        try { h.OnPointerDown(data); } catch (Exception e) { Debug.LogException(e); }
                    }
                    break;
                }
            }
        }
    }
}

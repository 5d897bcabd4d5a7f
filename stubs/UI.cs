// Stand-in for the Unity engine's UI and events (not the engine), TextMeshPro (not TextMeshPro)
// and Odin Inspector's attributes (not Odin Inspector). The graphics hold their values; nothing draws.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public abstract class UnityEventBase
    {
        internal List<(Object target, string method, object arg)> persistent = new List<(Object, string, object)>();
        public int GetPersistentEventCount() => persistent.Count;
        public Object GetPersistentTarget(int i) => persistent[i].target;
        public string GetPersistentMethodName(int i) => persistent[i].method;
        internal void AddPersistent(Object target, string method, object arg) => persistent.Add((target, method, arg));

        protected void InvokePersistent(object[] args)
        {
            foreach (var (target, method, arg) in persistent.ToList())
            {
                if (!target) continue;
                object[] call = arg != null ? new[] { arg } : args;
                MethodInfo m = Engine.FindMethod(target.GetType(), method, call.Length)
                    ?? (call.Length > 0 ? Engine.FindMethod(target.GetType(), method, 0) : null);
                if (m == null) { Debug.LogError($"Missing method {method} on {target}"); continue; }
                try { m.Invoke(target, m.GetParameters().Length == 0 ? null : call); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
        }

        internal UnityEventBase CopyWith(Dictionary<Object, Object> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            copy.persistent = persistent.Select(p => (map != null && p.target != null && map.TryGetValue(p.target, out var t) ? t : p.target, p.method, p.arg)).ToList();
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> _calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => _calls.Add(call);
        public void RemoveListener(UnityAction call) => _calls.Remove(call);
        public void RemoveAllListeners() => _calls.Clear();
        public void Invoke()
        {
            InvokePersistent(new object[0]);
            foreach (var c in _calls.ToList()) c();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> _calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => _calls.Add(call);
        public void RemoveListener(UnityAction<T0> call) => _calls.Remove(call);
        public void RemoveAllListeners() => _calls.Clear();
        public void Invoke(T0 a)
        {
            InvokePersistent(new object[] { a });
            foreach (var c in _calls.ToList()) c(a);
        }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public Material material { get; set; }
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform => (RectTransform)transform;
        /// <summary>
        /// In this stub the alpha of color is set at once, and duration and ignoreTimeScale are
        /// ignored. Unity instead fades the canvas renderer's alpha over the duration and leaves
        /// color unchanged.
        /// </summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { var c = color; c.a = alpha; color = c; }
    }
    public class MaskableGraphic : Graphic { }
    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1f;
    }
    public class RawImage : MaskableGraphic { public Texture texture { get; set; } }
    public class Text : MaskableGraphic { public string text { get; set; } = ""; }

    public class Selectable : Behaviour { public bool interactable { get; set; } = true; }
    public class Button : Selectable
    {
        public Events.UnityEvent onClick { get; set; } = new Events.UnityEvent();
    }
    public class Toggle : Selectable { public bool isOn { get; set; } }
    public class Slider : Selectable { public float value { get; set; } }
}

namespace TMPro
{
    using UnityEngine;

    public enum TextAlignmentOptions { Center = 514, Left = 513, Right = 516 }

    [RequireComponent(typeof(RectTransform))]
    public class TMP_Text : UnityEngine.UI.MaskableGraphic
    {
        public string text { get; set; } = "";
        public float fontSize { get; set; } = 36f;
        public float alpha { get { return color.a; } set { var c = color; c.a = value; color = c; } }
        public Color faceColor { get; set; } = Color.white;
        public TextAlignmentOptions alignment { get; set; }
        public bool enableWordWrapping { get; set; } = true;
        public void SetText(string t) => text = t;
    }
    public class TextMeshPro : TMP_Text { }
    public class TextMeshProUGUI : TMP_Text { }
}

namespace Sirenix.OdinInspector
{
    /// <summary>
    /// None of these constructors keeps its arguments in this stub. Odin Inspector's attributes
    /// instead store them as properties that its inspector reads.
    /// </summary>
    public sealed class BoxGroupAttribute : Attribute { public BoxGroupAttribute(string group = "_DefaultBoxGroup", bool showLabel = true, bool centerLabel = false, float order = 0) { } }
    public sealed class HorizontalGroupAttribute : Attribute { public HorizontalGroupAttribute(string group = "_DefaultHorizontalGroup", float width = 0, int marginLeft = 0, int marginRight = 0, float order = 0) { } }
    public sealed class ReadOnlyAttribute : Attribute { }
    public sealed class ButtonAttribute : Attribute { public ButtonAttribute() { } public ButtonAttribute(string name) { } }
    public sealed class MinMaxSliderAttribute : Attribute { public MinMaxSliderAttribute(float minValue, float maxValue, bool showFields = false) { } }
    public sealed class ShowIfAttribute : Attribute { public ShowIfAttribute(string condition, bool animate = true) { } }
}

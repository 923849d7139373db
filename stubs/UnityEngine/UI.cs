// Stand-in for the Unity engine (UnityEngine.Events, UnityEngine.EventSystems, UnityEngine.UI): state only, no drawing.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal List<Delegate> calls = new List<Delegate>();
        // A copy with its own listener list (used by Instantiate).
        internal UnityEventBase Copy()
        {
            var e = (UnityEventBase)MemberwiseClone();
            e.calls = new List<Delegate>(calls);
            return e;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => calls.Add(call);
        public void Invoke() { foreach (UnityAction c in calls.ToArray()) c(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> c in calls.ToArray()) c(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current
        {
            get
            {
                foreach (var b in Engine.behaviours)
                    if (b is EventSystem e && e.enabled && e.Live) return e;
                return null;
            }
        }
        public bool IsPointerOverGameObject() => Engine.pointerOverUI;
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.EventSystems;

    public class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
    }

    public class Text : Graphic
    {
        public virtual string text { get; set; } = "";
    }

    public class Image : Graphic { }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Slider : Selectable
    {
        float min = 0, max = 1, val;
        /// <summary>
        /// Clamped to a fixed range of 0 to 1, and no change event fires, whereas Unity's Slider
        /// clamps to its minValue and maxValue and invokes onValueChanged when the value changes.
        /// </summary>
        public float value { get => val; set => val = Mathf.Clamp(value, min, max); }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public OptionData(string text) { this.text = text; }
            public string text { get; set; }
        }
        public class DropdownEvent : UnityEvent<int> { }

        int val;
        public List<OptionData> options { get; set; } = new List<OptionData>();
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        // Clamped to the options; fires onValueChanged when it changes. Ignored while there are no options.
        public int value
        {
            get => val;
            set
            {
                if (options.Count == 0) return;
                int v = Mathf.Clamp(value, 0, options.Count - 1);
                if (v == val) return;
                val = v;
                onValueChanged.Invoke(v);
            }
        }

        public void ClearOptions() { options.Clear(); val = 0; }
        public void AddOptions(List<OptionData> list) => options.AddRange(list);
        public void AddOptions(List<string> list) { foreach (var s in list) options.Add(new OptionData(s)); }

        internal override void OnClone(Dictionary<Object, Object> map)
        {
            base.OnClone(map);
            options = options.ConvertAll(o => new OptionData(o.text));
        }
    }

    public class ScrollRect : UIBehaviour
    {
        public RectTransform content { get; set; }
    }
}

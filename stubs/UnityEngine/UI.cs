// Stand-in for Unity's UI (UnityEngine.UI), its events (UnityEngine.Events) and the event system's
// selection (UnityEngine.EventSystems): state holders whose events call the listeners the scene builder adds.
// Selecting an item deselects the previous one and runs the Select/Deselect entries of an EventTrigger on
// their objects, as the event system's select handlers did.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class UnityEvent
    {
        List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void Invoke()
        {
            foreach (UnityAction call in calls.ToArray()) call();
        }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in calls.ToArray()) call(arg0);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData { }
    public class PointerEventData : BaseEventData { }
    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }

    /// <summary>The event system's selection: the item that Select() last picked.</summary>
    public class EventSystem
    {
        /// <summary>
        /// This is always present, where Unity's current is null until an EventSystem exists.
        /// </summary>
        public static EventSystem current { get; } = new EventSystem();
        internal UI.Selectable selected;
        public GameObject currentSelectedGameObject => selected ? selected.gameObject : null;
    }

    public enum EventTriggerType { Select, Deselect }

    /// <summary>The listeners an object runs when it is selected or deselected.</summary>
    public class EventTrigger : MonoBehaviour
    {
        public class TriggerEvent : Events.UnityEvent<BaseEventData> { }
        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }
        public List<Entry> triggers = new List<Entry>();

        internal static void Execute(Component target, EventTriggerType id, BaseEventData data)
        {
            foreach (EventTrigger trigger in target.GetComponents<EventTrigger>())
                foreach (Entry entry in trigger.triggers.ToArray())
                    if (entry.eventID == id) entry.callback.Invoke(data);
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;
    using UnityEngine.EventSystems;

    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        /// <summary>
        /// This is null unless the object was given a RectTransform, which Unity's UI objects
        /// always have.
        /// </summary>
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;

        public virtual void Select()
        {
            Selectable previous = EventSystem.current.selected;
            if (previous == this) return;
            EventSystem.current.selected = this;
            var data = new BaseEventData();
            if (previous)
            {
                previous.OnDeselect(data);
                EventTrigger.Execute(previous, EventTriggerType.Deselect, data);
            }
            EventTrigger.Execute(this, EventTriggerType.Select, data);
        }
        public virtual void OnDeselect(BaseEventData eventData) { }
    }

    public class Button : Selectable
    {
        /// <summary>
        /// Nothing here clicks; only code that calls Invoke runs the listeners.
        /// </summary>
        public UnityEvent onClick = new UnityEvent();
    }

    public class Toggle : Selectable
    {
        bool state;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
        public bool isOn
        {
            get => state;
            set
            {
                if (state == value) return;
                state = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Slider : Selectable
    {
        float currentValue;
        /// <summary>
        /// Changing min or max later does not re-clamp the value, as Unity's slider does.
        /// </summary>
        public float minValue = 0f, maxValue = 1f;
        public bool wholeNumbers;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();
        public float value
        {
            get => currentValue;
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (wholeNumbers) v = Mathf.Round(v);
                if (v == currentValue) return;
                currentValue = v;
                onValueChanged.Invoke(v);
            }
        }
    }
}

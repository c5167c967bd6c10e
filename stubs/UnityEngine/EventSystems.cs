// Stand-in for UnityEngine.EventSystems: the current EventSystem and its selection (which raises the
// EventTriggers' Select and Deselect entries), the input module's button names, event data,
// EventTrigger's entries and the pointer handler interfaces. No raycasts are made: a click is whatever
// the host invokes (a Button's onClick, an EventTrigger entry's callback, a selection).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Keeps one current EventSystem and its selected object; a selection change raises the
    /// matching entries of every enabled EventTrigger on the old and new objects, when those
    /// objects are active.
    /// </summary>
    public class EventSystem : MonoBehaviour
    {
        static EventSystem currentSystem;

        static EventSystem()
        {
            Engine.Resetting += () => currentSystem = null;
        }

        [NonSerialized] internal GameObject selected;

        public static EventSystem current
        {
            get { return currentSystem; }
            set { currentSystem = value; }
        }

        // As in Unity, the old selection's EventTriggers hear Deselect and the new one's Select.
        public void SetSelectedGameObject(GameObject selected)
        {
            if (selected == this.selected) return;
            // Only EventTrigger entries hear Deselect and Select in this stub. Unity also calls
            // OnDeselect and OnSelect on every other active component that implements
            // IDeselectHandler or ISelectHandler. It also logs an error and ignores a selection
            // made while another selection change is running, a guard this stub lacks.
            EventTrigger.Raise(this.selected, EventTriggerType.Deselect, new BaseEventData(this));
            this.selected = selected;
            EventTrigger.Raise(selected, EventTriggerType.Select, new BaseEventData(this));
        }

        void OnEnable()
        {
            currentSystem = this;
        }

        void OnDisable()
        {
            if (currentSystem == this) currentSystem = null;
        }
    }

    public class StandaloneInputModule : MonoBehaviour
    {
        [SerializeField] private string m_SubmitButton = "Submit";
        [SerializeField] private string m_CancelButton = "Cancel";

        public string submitButton
        {
            get { return m_SubmitButton; }
            set { m_SubmitButton = value; }
        }

        public string cancelButton
        {
            get { return m_CancelButton; }
            set { m_CancelButton = value; }
        }
    }

    public class BaseEventData
    {
        internal readonly EventSystem eventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            this.eventSystem = eventSystem;
        }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }
    }

    public enum EventTriggerType
    {
        PointerEnter,
        PointerExit,
        PointerDown,
        PointerUp,
        PointerClick,
        Drag,
        Drop,
        Scroll,
        UpdateSelected,
        Select,
        Deselect,
        Move,
        InitializePotentialDrag,
        BeginDrag,
        EndDrag,
        Submit,
        Cancel,
    }

    public class EventTrigger : MonoBehaviour
    {
        [Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData>
        {
        }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        [SerializeField] private List<Entry> m_Delegates;

        public List<Entry> triggers
        {
            get
            {
                if (m_Delegates == null) m_Delegates = new List<Entry>();
                return m_Delegates;
            }
            set { m_Delegates = value; }
        }

        internal static void Raise(GameObject target, EventTriggerType type, BaseEventData data)
        {
            if (target == null) return;
            foreach (EventTrigger trigger in target.GetComponents<EventTrigger>())
                if (trigger.enabled && trigger.gameObject.activeInHierarchy)
                    foreach (Entry entry in trigger.triggers.ToArray())
                        if (entry.eventID == type) entry.callback.Invoke(data);
        }
    }

    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }
}

// Stand-in for Unity's UnityEngine.EventSystems (plain, not Unity's code): EventTrigger with its entries.
// Host hook: EventTrigger.Fire(EventTriggerType) invokes the callbacks of the matching entries (what a press on the object does).
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public enum EventTriggerType
    {
        PointerEnter = 0, PointerExit = 1, PointerDown = 2, PointerUp = 3, PointerClick = 4, Drag = 5, Drop = 6, Scroll = 7,
        UpdateSelected = 8, Select = 9, Deselect = 10, Move = 11, InitializePotentialDrag = 12, BeginDrag = 13, EndDrag = 14,
        Submit = 15, Cancel = 16
    }

    public class BaseEventData
    {
        public bool used;
        public void Use() { used = true; }
    }

    public class EventTrigger : MonoBehaviour
    {
        [System.Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData> { }

        [System.Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        public void Fire(EventTriggerType type)
        {
            var data = new BaseEventData();
            foreach (var e in triggers.ToArray())
                if (e.eventID == type) e.callback.Invoke(data);
        }
    }
}

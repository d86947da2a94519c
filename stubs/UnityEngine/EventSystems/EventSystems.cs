// Stand-in for Unity's UnityEngine.EventSystems (plain, not Unity's code): EventTrigger with its entries.
// Host hook: EventTrigger.Fire(EventTriggerType) invokes the callbacks of the matching entries (what a press on the object does).
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public enum EventTriggerType { PointerDown = 2, PointerUp = 3, PointerClick = 4 }

    public class BaseEventData { }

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

// Stand-in for the game engine (UnityEngine): plain, no rendering; written for this project.
// The event system's components, event data and event triggers (no raycasting).
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems;

public class UIBehaviour : MonoBehaviour
{
    public virtual bool IsActive() => isActiveAndEnabled;
}

public class EventSystem : UIBehaviour { }

public class BaseInputModule : UIBehaviour { }

public class PointerInputModule : BaseInputModule { }

public class BaseEventData
{
    public BaseEventData(EventSystem eventSystem = null) { }
}

public class PointerEventData : BaseEventData
{
    public PointerEventData(EventSystem eventSystem = null) : base(eventSystem) { }

    public Vector2 position { get; set; }
    public Vector2 delta { get; set; }
    public Camera pressEventCamera { get; set; }
}

public enum EventTriggerType
{
    PointerEnter, PointerExit, PointerClick, Select
}

public class EventTrigger : MonoBehaviour
{
    public class TriggerEvent : UnityEvent<BaseEventData> { }

    public class Entry
    {
        public EventTriggerType eventID = EventTriggerType.PointerClick;
        public TriggerEvent callback = new TriggerEvent();
    }

    public List<Entry> triggers { get; set; } = new List<Entry>();
}

// Stand-in for Unity's event system (UnityEngine.EventSystems): the EventSystem with `current`, the
// input module, the event data and the click handler interface. Nothing reads the screen here: the
// host delivers a click by calling the object's IPointerClickHandler.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public class EventSystem : MonoBehaviour
    {
        // As in Unity: the enabled event systems, in the order they were enabled; the first is current.
        private static readonly List<EventSystem> systems = new List<EventSystem>();

        public static EventSystem current { get { return systems.Count > 0 ? systems[0] : null; } }

        public int pixelDragThreshold = 10;
        public bool sendNavigationEvents = true;

        private void OnEnable() { systems.Add(this); }
        private void OnDisable() { systems.Remove(this); }
    }

    [RequireComponent(typeof(EventSystem))]
    public class StandaloneInputModule : MonoBehaviour { }
}

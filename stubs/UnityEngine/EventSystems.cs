// Stand-in for Unity's UnityEngine.EventSystems: the current EventSystem and its raycasts, which hit nothing without raycasters.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> _systems = new List<EventSystem>();

        public static EventSystem current => _systems.Count > 0 ? _systems[0] : null;

        void OnEnable()
        {
            _systems.Add(this);
        }

        void OnDisable()
        {
            _systems.Remove(this);
        }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            // Always leaves the list empty, while Unity fills it with the sorted hits of every
            // active raycaster.
            raycastResults.Clear();
        }
    }

    public class BaseEventData
    {
        readonly EventSystem _eventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            _eventSystem = eventSystem;
        }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public Vector2 position { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }
}

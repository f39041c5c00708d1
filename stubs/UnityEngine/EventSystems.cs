// Stand-in for the Unity engine (not the real thing): the UI event system. No UI is drawn, so raycasts hit nothing.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        /// <summary>
        /// Null by default (no UI); set by the host, or by the first EventSystem component that wakes.
        /// </summary>
        public static EventSystem current { get; set; }

        private void Awake()
        {
            if (current == null)
            {
                current = this;
            }
        }

        private void OnDestroy()
        {
            if (ReferenceEquals(current, this))
            {
                current = null;
            }
        }

        /// <summary>
        /// Clears the list: nothing is drawn, so no raycaster can report a hit.
        /// </summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
        }
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem)
        {
        }

        public Vector2 position { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; }
    }
}

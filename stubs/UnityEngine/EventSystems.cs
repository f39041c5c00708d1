// Stand-in for the Unity engine (not the real thing): the UI event system. No UI is drawn, so raycasts hit nothing.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        /// <summary>
        /// Null: there is no UI.
        /// </summary>
        public static EventSystem current { get; }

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

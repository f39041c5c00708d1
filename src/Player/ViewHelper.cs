/*
 * Checks whether a screen point hits UI. It raycasts through the current EventSystem and tests
 * each hit object's layer against the layer named "UI".
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace RalvoRo.PlayerCore.Player
{
    public static class ViewHelper
    {
        private const string UILayerName = "UI";

        /// <summary>
        /// 屏幕点下是否有 UI 对象（UI 层）；3D 对象的射线结果不算
        /// </summary>
        public static bool IsPointerOverUIObject(Vector2 screenPoint)
        {
            EventSystem eventSystem = EventSystem.current;
            // Without an EventSystem nothing can be hit, so the result is false.
            if (eventSystem == null)
                return false;

            PointerEventData pointer = new PointerEventData(eventSystem);
            pointer.position = screenPoint;
            List<RaycastResult> results = new List<RaycastResult>();
            eventSystem.RaycastAll(pointer, results);

            // If no "UI" layer exists, NameToLayer gives -1, no hit matches, and the result is
            // false.
            int uiLayer = LayerMask.NameToLayer(UILayerName);
            for (int i = 0; i < results.Count; i++)
            {
                var gameObject = results[i].gameObject;
                if (gameObject != null && gameObject.layer == uiLayer)
                    return true;
            }

            return false;
        }
    }
}

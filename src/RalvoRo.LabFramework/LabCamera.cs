/*
 * Wraps a Unity Camera; only the constructor sets it, so the wrapped camera never changes.
 */
using UnityEngine;

namespace RalvoRo.LabFramework
{
    /// <summary>
    /// 已注册的相机
    /// </summary>
    public class LabCamera
    {
        public LabCamera(Camera cameraObject)
        {
            CameraObject = cameraObject;
        }

        public Camera CameraObject { get; private set; }
    }
}

/*
 * Abstract base for mouse operators whose fixed-view snapshot records the camera's current
 * position, rotation and field of view.
 */
using UnityEngine;

namespace RalvoRo.PlayerCore.Player
{
    [DisallowMultipleComponent]
    internal abstract class MouseFreeCameraOperater : IFreeCameraOperater
    {
        protected override CameraFixedData CalCameraFixedData(Camera camera)
        {
            return new CameraFixedData(camera.transform.position, camera.transform.rotation, camera.fieldOfView);
        }
    }
}

/*
 * Abstract camera operator base that captures the camera's current world position, rotation and
 * field of view as the data for a fixed view.
 */
using UnityEngine;

namespace RalvoRo.PlayerCore.Player
{
    /// <summary>
    /// 支持通过触屏操作的IFreeCameraOperater组件基类
    /// </summary>
    [DisallowMultipleComponent]
    internal abstract class TouchFreeCameraOperater : IFreeCameraOperater
    {
        protected override CameraFixedData CalCameraFixedData(Camera camera)
        {
            return new CameraFixedData(camera.transform.position, camera.transform.rotation, camera.fieldOfView);
        }
    }
}

/*
 * Declares camera operations: moving to or looking at a transform, setting position, angle,
 * distance and field of view directly, and restoring views, with two reset methods that return to
 * different saved states.
 */
using UnityEngine;

namespace RalvoRo.LabFramework
{
    /// <summary>
    /// 相机控制
    /// </summary>
    public interface ICameraControl
    {
        /// <summary>
        /// 相机视角是否被用户改变过
        /// </summary>
        bool IsCameraChange { get; }

        void MoveToElement(Transform elementTrans);

        /// <summary>
        /// 恢复课件设置的相机视角
        /// </summary>
        void ResetCameraAngle();

        void SetCameraAngle(Vector3 position, Vector3 angle, float distance, float fov);

        void SetCameraAngle(Vector3 position, Vector3 angle, float distance, float fov, bool notifyChanged);

        void LookAtObject(Transform lookObj, Transform labBaseObject, float distance);

        /// <summary>
        /// 恢复 LookAtObject 之前的视角
        /// </summary>
        void ResetVisualAngle();
    }
}

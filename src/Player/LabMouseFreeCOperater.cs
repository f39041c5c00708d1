/*
 * Turns raw mouse axis deltas into camera and target inputs: moves scale by 0.1, rotations by 35,
 * and zoom multiplies the scroll axis by 420, so a scroll reading of 0.1 gives 42.
 */
using UnityEngine;

namespace RalvoRo.PlayerCore.Player
{
    internal class LabMouseFreeCOperater : MouseFreeCameraOperater
    {
        protected override Vector2 CalCameraMoveValue(Camera camera)
        {
            var horizontal = Input.GetAxis("Mouse X");
            var vertical = Input.GetAxis("Mouse Y");
            return new Vector2(horizontal, vertical) * 0.1f;
        }

        protected override Vector2 CalTargetMoveValue(GameObject target)
        {
            var horizontal = Input.GetAxis("Mouse X");
            var vertical = Input.GetAxis("Mouse Y");
            return new Vector2(horizontal, vertical) * 0.1f;
        }

        protected override Vector2 CalCameraRotateValue(Camera camera, Vector3 eularAngle)
        {
            var horizontal = Input.GetAxis("Mouse X");
            var vertical = Input.GetAxis("Mouse Y");
            // The vertical axis is negated for camera rotation only, so the same mouse motion
            // gives opposite vertical signs for camera and target rotation.
            return new Vector2(horizontal, -vertical) * 35f;
        }

        protected override Vector2 CalTargetRotateValue(GameObject target)
        {
            var horizontal = Input.GetAxis("Mouse X");
            var vertical = Input.GetAxis("Mouse Y");
            return new Vector2(horizontal, vertical) * 35f;
        }

        protected override float CalCameraZoomValue(Camera camera)
        {
            return Input.GetAxis("Mouse ScrollWheel") * 420f;
        }
    }
}

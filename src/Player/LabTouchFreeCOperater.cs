/*
 * Converts touch input into camera and target deltas: camera pan uses the first finger's movement
 * times 0.01, orbit uses it times 2.1, and zoom uses the change in spacing between two fingers.
 * Target move and rotate read the mouse axes instead.
 */
using UnityEngine;

namespace RalvoRo.PlayerCore.Player
{
    internal class LabTouchFreeCOperater : TouchFreeCameraOperater
    {
        protected override Vector2 CalCameraMoveValue(Camera camera)
        {
            return Input.GetTouch(0).deltaPosition * 0.01f;
        }


        protected override Vector2 CalTargetMoveValue(GameObject target)
        {
            var horizontal = Input.GetAxis("Mouse X");
            var vertical = Input.GetAxis("Mouse Y");
            return new Vector2(horizontal, vertical) * 2f;
        }

        protected override Vector2 CalCameraRotateValue(Camera camera, Vector3 eularAngle)
        {
            // The frame a touch begins yields no rotation, so an orbit starts from the next
            // frame's movement.
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                return Vector2.zero;
            }
            else
            {
                return Input.GetTouch(0).deltaPosition * 2.1f;
            }
        }

        protected override Vector2 CalTargetRotateValue(GameObject target)
        {
            var horizontal = Input.GetAxis("Mouse X");
            var vertical = Input.GetAxis("Mouse Y");
            return new Vector2(horizontal, vertical) * 70f;
        }

        /// <summary>
        /// Finger spacing from the previous zoom frame, kept between calls.
        /// </summary>
        protected float lastDistance = 0f;

        protected override float CalCameraZoomValue(Camera camera)
        {
            // Needs two active touches. Resetting on the second finger's first frame makes that
            // frame's zoom 0; later frames give the change times 1.4, e.g. spacing going from 200
            // to 210 px gives 14.
            if (Input.GetTouch(1).phase == TouchPhase.Began)
            {
                lastDistance = Vector2.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position);
            }

            var currentDistance = Vector2.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position);
            var zoomValue = (currentDistance - lastDistance) * 1.4f;
            lastDistance = currentDistance;
            return zoomValue;
        }
    }
}

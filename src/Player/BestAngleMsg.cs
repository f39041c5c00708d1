/*
 * Carries a look-at transform, a camera-angle transform and a distance together as one mutable
 * message object.
 */
using UnityEngine;

namespace RalvoRo.PlayerCore.Player
{
    class BestAngleMsg
    {
        public Transform lookAtPos;
        public Transform cameraAngle;
        public float distance;

        public BestAngleMsg(Transform lookAtPos, Transform cameraAngle, float distance)
        {
            this.lookAtPos = lookAtPos;
            this.cameraAngle = cameraAngle;
            this.distance = distance;
        }
    }
}

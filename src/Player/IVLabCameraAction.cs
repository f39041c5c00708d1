/*
 * Listeners for camera rotate and move, with RotateCamera and MoveCamera as the matching triggers.
 */
using System;

namespace RalvoRo.PlayerCore.Player
{
    public interface IVLabCameraAction
    {
        void AddListenerOnRotateCamera(Action callback);

        void AddListenerOnMoveCamera(Action callback);

        void RotateCamera();

        void MoveCamera();
    }
}

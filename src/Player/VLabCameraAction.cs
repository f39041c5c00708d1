/*
 * Registered as a singleton, it relays camera rotate and move notifications. Listeners are added
 * to multicast delegates, and null callbacks are skipped. RotateCamera or MoveCamera calls every
 * listener added so far, or does nothing if there are none.
 */
using System;
using Autofac;

namespace RalvoRo.PlayerCore.Player
{
    [RegisterAttribute(Singleton = true)]
    class VLabCameraAction : IVLabCameraAction
    {
        System.Action _rotateCamera;
        System.Action _moveCamera;

        public void AddListenerOnRotateCamera(Action callback)
        {
            if (callback != null)
            {
                _rotateCamera += callback;
            }
        }

        public void RotateCamera()
        {
            _rotateCamera?.Invoke();
        }

        public void AddListenerOnMoveCamera(Action callback)
        {
            if (callback != null)
            {
                _moveCamera += callback;
            }
        }

        public void MoveCamera()
        {
            _moveCamera?.Invoke();
        }
    }
}

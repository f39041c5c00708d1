/*
 * Internal observer for a red on/off state: register and unregister handlers, then notify them
 * with the new state.
 */
using System;

namespace RalvoRo.PlayerCore.RedSys
{
    internal interface IRedStateNode
    {
        void RegisterStateChange(Action<bool> action);

        void UnRegisterStateChange(Action<bool> action);

        void NotifyStateChanged(bool isRed);
    }
}

using UnityEngine;

namespace RalvoRo.PlayerCore.Player
{
    [DisallowMultipleComponent]
    internal abstract class MouseFreeCameraOperater : IFreeCameraOperater
    {
    }
}

using UnityEngine;

namespace RalvoRo.PlayerCore.Player
{
    /// <summary>
    /// 支持通过触屏操作的IFreeCameraOperater组件基类
    /// </summary>
    [DisallowMultipleComponent]
    internal class TouchFreeCameraOperater : IFreeCameraOperater
    {
    }
}

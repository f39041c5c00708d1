/*
 * Two hooks, each given the scene root GameObject: OnInitialize and OnEnter.
 */
using UnityEngine;

namespace RalvoRo.PlayerCore.Player
{
    /// <summary>
    /// 播放器初始化器
    /// </summary>
    public interface IPlayerInitializer
    {
        void OnInitialize(GameObject sceneRoot);

        void OnEnter(GameObject sceneRoot);
    }
}

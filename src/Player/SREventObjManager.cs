using Autofac;
using RalvoRo.LabFramework;
using UnityEngine;

namespace RalvoRo.PlayerCore.Player
{
    /// <summary>
    /// 用于管理结构树组件事件
    /// </summary>
    class SREventObjManager : MonoBehaviour
    {
    }
}

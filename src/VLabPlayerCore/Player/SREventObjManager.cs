using Autofac;
using RalvoRo.LabFramework;
using RalvoRo.PlayerCore.ObjectControl;
using UnityASE;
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

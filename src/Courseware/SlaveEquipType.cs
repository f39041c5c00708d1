/*
 * Two kinds of slave equipment, with explicit values 0 and 1.
 */
using UnityEngine;

namespace RalvoRo.PlayerCore.Courseware
{
    public enum SlaveEquipType
    {
        /// <summary> 聚物</summary>
        Clump = 0,
        /// <summary> 独立的组件</summary>
        Independent = 1,
    }
}

using RalvoRo.PlayerCore.Player;
using UnityEngine;

namespace RalvoRo.PlayerCore.Courseware
{
    /// <summary>
    /// Implicit values 0 to 3 in declaration order. Append new members to keep stored numbers
    /// valid.
    /// </summary>
    public enum EquipObjectType
    {
        Scene,
        EquipTemplate,
        /// <summary> 仪器库 </summary>
        EquipLibrary,
        /// <summary> 动态物体 </summary>
        EquipDynamic,
    }
}

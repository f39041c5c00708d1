/*
 * Slave deletion strategies, where None is 0. Indept and Common are aliases, so they compare equal
 * to Independent and Related.
 */
using UnityEngine;

namespace RalvoRo.PlayerCore.Courseware
{
    public enum SlaveEquipDelStrategy
    {
        None = 0,
        /// <summary> 单装备和从装备相互关联</summary>
        Related = 1,
        /// <summary> 单装备和从装备相互独立</summary>
        Independent = 2,
        Indept = Independent,
        Common = Related,
    }
}

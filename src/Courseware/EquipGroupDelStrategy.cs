/*
 * Group deletion strategies start at 1, so the default value 0 matches no member.
 */
namespace RalvoRo.PlayerCore.Courseware
{
    public enum EquipGroupDelStrategy
    {
        Related = 1,
        /// <summary> 主装备直接删</summary>
        Independent = 2,
        /// <summary> 从装备直接删</summary>
        SlaveIndependent = 3,
    }
}

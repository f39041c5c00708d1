/*
 * Holds an equipment type ID and an equipment code, both set only by the constructor.
 */
namespace RalvoRo.PlayerCore.Courseware
{
    /// <summary>
    /// 器材基本信息：类型ID与器材编号
    /// </summary>
    public class EquipmentBasicInfo
    {
        public EquipmentBasicInfo(int equipTypeID, string equipCode)
        {
            EquipTypeID = equipTypeID;
            // The code is stored as given, with no check for null or empty.
            EquipCode = equipCode;
        }

        /// <summary>
        /// 器材类型ID
        /// </summary>
        public int EquipTypeID { get; private set; }

        /// <summary>
        /// 器材编号
        /// </summary>
        public string EquipCode { get; private set; }
    }
}

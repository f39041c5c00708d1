/*
 * Models equipment in the 2.0.0 courseware format. An EquipData carries a GUID, a combination
 * name, item data with the equipment code and JSON payloads, a transform, and optional group data
 * that lists slave equipment. Templates wrap an EquipData with a count, an unlimited flag, a fixed
 * flag and a template type. Placed objects wrap one with a fixed flag and the GUID of a template.
 * The two model classes hold a scene's template list and object list, and the three local enums
 * match Courseware's group enums by value so values can be cast between them.
 */
using System.Collections.Generic;

namespace LabModel_2_0_0
{
    /// <summary>
    /// 器材数据
    /// </summary>
    public class EquipData
    {
        public string GUID;
        public string EquipCombinaName;
        public ItemData itemData = new ItemData();
        // 组数据，添加第一个从器材时才创建
        public GroupData groupData;
        public TransformInfo transformInfo = new TransformInfo();
    }

    public class ItemData
    {
        public int labObjType;
        // 器材编码
        public string classAndABName;
        public CommonJsonData commonJsonData = new CommonJsonData();
    }

    public class CommonJsonData
    {
        // 器材基础json数据
        public string jsonData;
        public string paramsJsonData;
    }

    /// <summary>
    /// 组合器材的组数据
    /// </summary>
    public class GroupData
    {
        public int groupID;
        // 三个策略字段用 Courseware 的枚举(CourseEquipDataV20 按其读写)；
        // 本命名空间的 DelStrategy/SlaveType/SlaveDelStrategy 数值与之一一对应，两者相遇处强转
        public RalvoRo.PlayerCore.Courseware.EquipGroupDelStrategy delStrategy = RalvoRo.PlayerCore.Courseware.EquipGroupDelStrategy.Related;
        public RalvoRo.PlayerCore.Courseware.SlaveEquipType slaveType = RalvoRo.PlayerCore.Courseware.SlaveEquipType.Clump;
        public RalvoRo.PlayerCore.Courseware.SlaveEquipDelStrategy slaveDelStrategy = RalvoRo.PlayerCore.Courseware.SlaveEquipDelStrategy.None;
        /// <summary>
        /// Slaves are full EquipData, so a slave may carry its own groupData and slaves of its own,
        /// nesting groups to any depth.
        /// </summary>
        public List<EquipData> listSlaveItem = new List<EquipData>();
    }

    public class TransformInfo
    {
        // 1: posY 相对桌面高度
        public int releativeHeight;
        public float posX;
        public float posY;
        public float posZ;
        public float rotateX;
        public float rotateY;
        public float rotateZ;
        /// <summary>
        /// The defaults are the identity rotation quaternion and unit scale.
        /// </summary>
        public float rotateW = 1f;
        public float scaleX = 1f;
        public float scaleY = 1f;
        public float scaleZ = 1f;
    }

    /// <summary>
    /// 器材模板(元件)数据
    /// </summary>
    public class EquipTemplateData
    {
        public EquipData equipData = new EquipData();
        public int numCount;
        public bool isNotLimit;
        public bool isFixed;
        // 类型取 Courseware 的枚举(CoursewareManager.CreateEquipTemplate 直接赋值)
        public RalvoRo.PlayerCore.Courseware.CourseEquipTemplateType equipType;
    }

    /// <summary>
    /// 器材实例数据
    /// </summary>
    public class EquipObjectData
    {
        public EquipData equipData = new EquipData();
        public bool isFixed;
        public string equipTemplateGUID;
    }

    public class EquipmentTemplateModel
    {
        public List<EquipTemplateData> listEquipTemplateData = new List<EquipTemplateData>();
    }

    public class EquipObjectModel
    {
        public List<EquipObjectData> listEquipObjectData = new List<EquipObjectData>();
    }

    // 以下三个枚举由 Lua 的 groupConf 反序列化(EquipGroupCfg)，
    // 数值与 Courseware 的 EquipGroupDelStrategy/SlaveEquipType/SlaveEquipDelStrategy 一致

    /// <summary>
    /// 主器材删除策略
    /// </summary>
    public enum DelStrategy
    {
        /// <summary>
        /// No member has the value 0, so a default-initialized DelStrategy holds 0, which matches
        /// none of its named members.
        /// </summary>
        如果删除组的主器材则先删除所有从器材 = 1,
        Independent = 2,
        SlaveIndependent = 3,
    }

    /// <summary>
    /// 从器材类型
    /// </summary>
    public enum SlaveType
    {
        Clump = 0,
        IndependentSlave = 1,
    }

    /// <summary>
    /// 从器材删除策略
    /// </summary>
    public enum SlaveDelStrategy
    {
        /// <summary>
        /// None is 0, so it is also the default value of any field of this type.
        /// </summary>
        None = 0,
        Related = 1,
        Independent = 2,
    }
}

using System.Collections.Generic;

namespace RalvoRo.PlayerCore.Courseware
{
    /// <summary>
    /// 课件场景
    /// </summary>
    public abstract class CourseScene
    {
        /// <summary>
        /// 场景ID
        /// </summary>
        public abstract int ID { get; }

        /// <summary>
        /// 器材模版列表
        /// </summary>
        public abstract CourseEquipTemplateList EquipTemplateList { get; }

        /// <summary>
        /// 器材列表
        /// </summary>
        public abstract CourseEquipObjectList EquipObjectList { get; }

        /// <summary>
        /// 相机设置
        /// </summary>
        public abstract CourseCameraSetting CameraSetting { get; }

        /// <summary>
        /// 步骤模型（1.0课件为null）
        /// </summary>
        public abstract CourseStepModel StepModel { get; }

        /// <summary>
        /// 教学信息模型
        /// </summary>
        public abstract CourseTeachInfoModel TeachInfoModel { get; }

        /// <summary>
        /// 场景内用到的所有器材（去重）
        /// </summary>
        public abstract ICollection<EquipmentBasicInfo> GetSceneEquipments();

        /// <summary>
        /// 获取主器材的所有从器材ID
        /// </summary>
        public abstract ICollection<string> GetSlaveIds(string masterGuid);

        /// <summary>
        /// 下一个未使用的器材组ID
        /// </summary>
        internal abstract int NextGroupId();

        /// <summary>
        /// 从场景中的物体刷新数据
        /// </summary>
        internal abstract void Refresh();

        /// <summary>
        /// 把数据写回数据模型
        /// </summary>
        internal abstract void Pack();

        /// <summary>
        /// 组合场景只写回器材数据
        /// </summary>
        internal abstract void PackCombination();
    }
}

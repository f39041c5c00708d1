/*
 * Abstract, serializable model of one equipment entry in the instrument library. It pairs a
 * CourseEquipData with a count, an unlimited-count flag, a fixed flag, drug configuration,
 * introduction and picture collections, and a set of slave equipment attached to it. Owner and
 * Pack are internal, so only this assembly can attach a template to a CourseEquipTemplateList or
 * pack it.
 */
using System;
using System.Collections.Generic;
using VLabPlatform;
using RalvoRo.PlayerCore.Player;

namespace RalvoRo.PlayerCore.Courseware
{
    /// <summary>
    /// 器材模版（仪器库中的器材，带数量）
    /// </summary>
    [Serializable]
    public abstract class CourseEquipTemplate
    {
        /// <summary>
        /// 器材数据
        /// </summary>
        public abstract CourseEquipData EquipData { get; }

        /// <summary>
        /// GUID can be set, but the type ID, name and code are read-only, so only the identity can
        /// change after construction.
        /// </summary>
        public abstract string GUID { get; set; }

        public abstract int EquipTypeID { get; }

        public abstract string EquipName { get; }

        public abstract string EquipCode { get; }

        /// <summary>
        /// 数量
        /// </summary>
        public abstract int NumCount { get; set; }

        /// <summary>
        /// 数量不限
        /// </summary>
        public abstract bool IsNotLimit { get; set; }

        /// <summary>
        /// 器材组ID
        /// </summary>
        public abstract int GroupID { get; }

        /// <summary>
        /// 是否固定
        /// </summary>
        public abstract bool IsFixed { get; set; }

        /// <summary>
        /// 药剂配置
        /// </summary>
        public abstract AbstractDrugCfg DrugCfg { get; }

        /// <summary>
        /// 器材介绍
        /// </summary>
        public abstract ICollection<IntroduceMetaData> EquipIntrocements { get; }

        /// <summary>
        /// 器材图片
        /// </summary>
        public abstract ICollection<IllustrationMetaData> EquipPictures { get; }

        /// <summary>
        /// These two methods empty the collections that EquipIntrocements and EquipPictures expose.
        /// </summary>
        public abstract void ClearEquipIntrocements();

        public abstract void ClearEquipPictures();

        /// <summary>
        /// Needs both the master and the slave GUID, plus the slave's type ID, group configuration
        /// and data. RemoveSlave takes a single GUID, and GetAllSlaves returns the slaves as
        /// CourseEquipData.
        /// </summary>
        public abstract void AddSlave(string masterGUID, string slaveGUID, int slaveTypeId, EquipGroupCfg egCfg, CourseEquipData slaveEquipData);

        public abstract void RemoveSlave(string guid);

        public abstract ICollection<CourseEquipData> GetAllSlaves();

        /// <summary>
        /// 所属器材模版列表
        /// </summary>
        internal abstract CourseEquipTemplateList Owner { get; set; }

        /// <summary>
        /// Internal, so packing runs only from inside this assembly.
        /// </summary>
        internal abstract void Pack();
    }
}

/*
 * Describes one piece of equipment in a scene: its identity and type, placement, group and fixed
 * state, drug configuration, introduction and picture collections, its template link, and the
 * slave equipment data attached to it by GUID. Every member is abstract. The internal Refresh,
 * Pack and Owner members let code in this assembly keep the object in step with the scene and with
 * the list that owns it.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using VLabPlatform;
using RalvoRo.PlayerCore.Player;

namespace RalvoRo.PlayerCore.Courseware
{
    /// <summary>
    /// 场景中的器材
    /// </summary>
    [Serializable]
    public abstract class CourseEquipObject
    {
        /// <summary>
        /// 器材数据
        /// </summary>
        public abstract CourseEquipData EquipData { get; }

        /// <summary>
        /// Key used by the slave lookups here and by the GUID lookups of the owning list.
        /// </summary>
        public abstract string GUID { get; }

        public abstract int EquipTypeId { get; }

        public abstract string EquipName { get; }

        public abstract string EquipCode { get; }

        /// <summary>
        /// 器材来源类型
        /// </summary>
        public abstract EquipObjectType EquipObjectType { get; set; }

        public abstract JsonData BaseJsonData { get; }

        public abstract Vector3 Position { get; }

        public abstract Quaternion LocalRotation { get; }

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
        /// 器材模版
        /// </summary>
        public abstract CourseEquipTemplate EquipTemplate { get; set; }

        /// <summary>
        /// 器材模版GUID
        /// </summary>
        public abstract string TemplateGUID { get; }

        /// <summary>
        /// Takes the master GUID along with the slave's GUID, type, group configuration and data;
        /// the slave is then looked up by its GUID through GetSlave and GetSlaveIds.
        /// </summary>
        public abstract void AddSlave(string masterGUID, string slaveGUID, int slaveTypeId, EquipGroupCfg egCfg, CourseEquipData slaveEquipData);

        public abstract ICollection<CourseEquipData> GetAllSlaves();

        public abstract ICollection<CourseEquipData> GetIndeptSlaves();

        public abstract CourseEquipData GetSlave(string guid);

        public abstract ICollection<string> GetSlaveIds();

        public abstract bool HaveSlave();

        public abstract void RemoveSlave(string guid);

        public abstract void ClearEquipIntrocements();

        public abstract void ClearEquipPictures();

        /// <summary>
        /// 从场景中的物体刷新位置等数据
        /// </summary>
        internal abstract void Refresh();

        /// <summary>
        /// Internal, like Refresh, so only code inside this assembly can trigger it.
        /// </summary>
        internal abstract void Pack();

        /// <summary>
        /// 所属器材列表
        /// </summary>
        internal abstract CourseEquipObjectList Owner { get; set; }
    }
}

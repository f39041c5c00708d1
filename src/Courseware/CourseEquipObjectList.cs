/*
 * Declares the equipment list of one scene: lookup by GUID, by index or by type id, resolution of
 * masters and slaves within groups, removal, and updates driven by messages. Refresh, Pack,
 * ContainsGroup and NotifyDataDirty are internal to this assembly. Every member is abstract, so
 * derived classes decide how misses and duplicates are handled.
 */
using System;
using System.Collections.Generic;

namespace RalvoRo.PlayerCore.Courseware
{
    /// <summary>
    /// 场景中的器材列表
    /// </summary>
    [Serializable]
    public abstract class CourseEquipObjectList
    {
        /// <summary>
        /// 器材数量
        /// </summary>
        public abstract int EquipObjectsCount { get; }

        public abstract CourseEquipObject GetEquipObject(string guid);

        /// <summary>
        /// Index-based access goes with EquipObjectsCount when walking the list.
        /// </summary>
        public abstract CourseEquipObject GetEquipObjectByIndex(int index);

        public abstract CourseEquipObject GetEquipObjectByTypeId(int equipTypeId);

        /// <summary>
        /// 获取从器材所属的主器材
        /// </summary>
        public abstract CourseEquipObject GetMasterEquipObject(string guid);

        public abstract ICollection<CourseEquipObject> GetAllEquipObjects();

        public abstract void RemoveEquipObject(string guid);

        /// <summary>
        /// 获取用来监控的器材
        /// </summary>
        public abstract ICollection<CourseEquipData> GetObserveList();

        public abstract CourseEquipData GetSlave(string guid);

        /// <summary>
        /// 获取需要删除的同组器材
        /// </summary>
        public abstract ICollection<string> GetDeleteGroupObjects(string guid);

        public abstract bool IsSlaveOfGroup(string guid);

        /// <summary>
        /// Slave GUIDs are queried by the master's GUID, while GetMasterEquipObject goes from a
        /// slave's GUID back to its master.
        /// </summary>
        public abstract ICollection<string> GetSlaveIds(string masterGUID);

        public abstract bool IsGroupEquipObject(string guid);

        /// <summary>
        /// 按消息更新器材（SceneEditCommand.EquipToScene 添加，SceneEditCommand.LabObjDelete 删除），并广播该消息
        /// </summary>
        public abstract void UpdateEquipObject(CourseEquipObject equipObject, string msgName, string equipGuid);

        internal abstract void Refresh();

        internal abstract void Pack();

        internal abstract bool ContainsGroup(int groupId);

        internal abstract void NotifyDataDirty();
    }
}

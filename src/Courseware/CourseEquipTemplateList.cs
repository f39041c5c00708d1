/*
 * Declares the abstract contract for a scene's equipment template library: lookups by GUID, by
 * type ID or by index, bulk queries, and add, update and remove operations, plus internal hooks
 * that only code in the same assembly can call. Being abstract, it holds no data itself, and every
 * result comes from the concrete subclass.
 */
using System;
using System.Collections.Generic;

namespace RalvoRo.PlayerCore.Courseware
{
    /// <summary>
    /// 器材模版列表（仪器库）
    /// </summary>
    [Serializable]
    public abstract class CourseEquipTemplateList
    {
        /// <summary>
        /// 器材模版数量
        /// </summary>
        public abstract int EquipTemplatesCount { get; }

        public abstract CourseEquipTemplate GetEquipTemplate(string guid);

        /// <summary>
        /// The overload is chosen by argument type: a string is looked up as a GUID, and an int as
        /// an equipment type ID.
        /// </summary>
        public abstract CourseEquipTemplate GetEquipTemplate(int equipTypeId);

        public abstract ICollection<CourseEquipTemplate> GetAllEquipTemplates();

        public abstract ICollection<CourseEquipTemplate> GetAllEquipTemplatesByType(int equipTypeId);

        public abstract CourseEquipTemplate GetEquipTemplateByIndex(int index);

        public abstract void RemoveEquipTemplate(string guid);

        /// <summary>
        /// 获取从器材所属的主器材模版
        /// </summary>
        public abstract CourseEquipTemplate GetMasterEquipTemplate(string guid);

        /// <summary>
        /// 按消息更新器材模版（SceneEditCommand.EquipToEditorParticleEquipCreate 添加，"EditorEquipListDelete" 删除），并广播该消息
        /// </summary>
        public abstract void UpdateEquipTemplate(CourseEquipTemplate equipTemplate, string msgName, string equipGuid);

        public abstract bool AddEquipTemplate(CourseEquipTemplate equipTemplate);

        internal abstract void Refresh();

        internal abstract void Pack();

        internal abstract bool ContainsGroup(int groupId);

        internal abstract void NotifyDataDirty();
    }
}

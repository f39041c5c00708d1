namespace RalvoRo.PlayerCore.Courseware
{
    /// <summary>
    /// 场景编辑消息，名称即消息名（CourseEquipObjectList.UpdateEquipObject / CourseEquipTemplateList.UpdateEquipTemplate）
    /// </summary>
    public enum SceneEditCommand
    {
        /// <summary> 器材放入场景 </summary>
        EquipToScene,
        /// <summary> 删除场景中的器材 </summary>
        LabObjDelete,
        /// <summary> 仪器库中创建器材模版 </summary>
        EquipToEditorParticleEquipCreate,
    }
}

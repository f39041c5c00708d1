/*
 * Holds the deserialized content of the courseware rules file: base info, an overview step, the
 * ordered steps, condition groups, conditions, knowledge cards, and a map from sub-step Guid to
 * that sub-step's condition group. Every member except OverView starts as an empty instance, so a
 * fresh model can be filled without null checks.
 */
using System.Collections.Generic;
using LabStepComponent.Model;

namespace BuildLabStepData.Model
{
    /// <summary>
    /// 课件规则文件(LabStepInfo.json)的内容
    /// </summary>
    internal class LabStepInfoModel
    {
        public LabBaseInfoModel BaseInfo = new LabBaseInfoModel();
        // 实验操作总览
        public LabStepData OverView;
        // 按 StepIndex 排序
        public List<LabStepData> Steps = new List<LabStepData>();
        public List<ConditionGroupData> ConditionGroups = new List<ConditionGroupData>();
        public List<ConditionData> Conditions = new List<ConditionData>();
        public List<KnowledgeCardData> KnowledgeCards = new List<KnowledgeCardData>();
        // 子步骤Guid -> 子步骤的条件组
        public Dictionary<string, ConditionGroupDesc> SubStepConditionGroups = new Dictionary<string, ConditionGroupDesc>();
    }
}

/*
 * Describes one lab operation step, sorted by StepIndex, with its text, hint images, prefab name
 * and ordered sub-steps; each sub-step holds an id, two source paths and an AttentionType for how
 * it is prompted.
 */
using System.Collections.Generic;

namespace LabStepComponent.Model
{
    /// <summary>
    /// 实验操作步骤
    /// </summary>
    public class LabStepData
    {
        public string Id;
        // 排序下标
        public int StepIndex;
        public string StepTitle;
        public string StepContent;
        public string StepSummary;
        // 步骤提示图片
        public List<string> SketchMaps = new List<string>();
        // 步骤预制件(AB包)
        public string StepPrefabName;
        // 旧版本的模型AB包名，加载时转到 StepPrefabName
        public string LabModelABName;
        /// <summary>
        /// Starts empty, as SketchMaps does, so a new step has no sub-steps rather than null.
        /// </summary>
        public List<SubStepData> SubSteps = new List<SubStepData>();
    }

    /// <summary>
    /// 实验操作子步骤
    /// </summary>
    public class SubStepData
    {
        public string SubID;
        public string SourcePath;
        public string RightSourcePath;
        public AttentionType Type;
    }

    /// <summary>
    /// 子步骤提示方式
    /// </summary>
    public enum AttentionType
    {
        Picture,
        BigText,
        Nothing,
    }
}

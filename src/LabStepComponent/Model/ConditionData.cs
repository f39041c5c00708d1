namespace LabStepComponent.Model
{
    /// <summary>
    /// 条件组，Conditions 为条件Guid的表达式: '*' 与, '+' 或
    /// </summary>
    public class ConditionGroupData
    {
        public string Id;
        public string Conditions;
    }

    /// <summary>
    /// 子步骤关联的条件组
    /// </summary>
    public class ConditionGroupDesc
    {
        public string groupGuid;
    }

    /// <summary>
    /// 条件
    /// </summary>
    public class ConditionData
    {
        public string Id;
        public ConditionType ConditionType;
        // 条件内容(json)，按 ConditionType 解析
        public string Content;
    }

    public enum ConditionType
    {
        None = 0,
        // 电路接线状态，Content 为 ElectCircuitRule
        ElectCircuitStatus,
    }

    /// <summary>
    /// 电路接线判断规则
    /// </summary>
    public class ElectCircuitRule
    {
        // 电路截图
        public string ElectScreenShot;
    }
}

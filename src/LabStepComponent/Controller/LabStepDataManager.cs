namespace LabStepComponent.Controller
{
    /// <summary>
    /// 课件规则数据的文件名
    /// </summary>
    public static class LabStepDataManager
    {
        /// <summary>
        /// 课件内已选择的通用错误操作文件(全军覆没文件)
        /// </summary>
        public static readonly string CommonStepFileName = "CommonStep.json";

        /// <summary>
        /// 配置目录(Configs/Common)下的全部通用错误操作文件
        /// </summary>
        public static readonly string GeneralFaultyFileName = "GeneralFaultyOperations.json";

        /// <summary>
        /// 课件内的实验步骤规则文件
        /// </summary>
        public static readonly string LabStepInfoFileName = "LabStepInfo.json";

        /// <summary>
        /// 课件内的实验报告文件
        /// </summary>
        public static readonly string LabReportFileName = "LabReport.json";
    }
}

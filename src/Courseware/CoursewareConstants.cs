/*
 * Fixed names for lab files: the suffix, the blank preview document, the main data file, the
 * resource directory and the experiment data file, plus a default version.
 */
namespace RalvoRo.PlayerCore.Courseware
{
    /// <summary>
    /// 课件常量
    /// </summary>
    public static class CoursewareConstants
    {
        /// <summary> lab文件后缀 </summary>
        public const string LabFileSuffix = ".lab";

        /// <summary> 默认将文档名称（为和资源文件包区分，命名为文档） </summary>
        public const string BlankLabName = "预览文档";
        /// <summary>
        /// Built at compile time from the blank name and the suffix, so it always ends in ".lab".
        /// </summary>
        public const string BlankLabFileName = BlankLabName + LabFileSuffix;

        /// <summary> 课件数据文件名 </summary>
        public const string CourseDataFileName = "main.ndlab";

        /// <summary> 资源目录名称 </summary>
        public const string LabResDirName = "resource";

        public const string ExperDataFileName = "experdatas.json";

        public const string DefaultVersion = "2.0.0";
        
        internal const string Multi_ExperimentStep = "Multi_CU_ExperimentStep";
    }
}

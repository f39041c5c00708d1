namespace RalvoRo.PlayerCore.Player
{
    /// <summary>
    /// 题目选项中的实验对象信息，字段名也是实验对象数据中的键名
    /// </summary>
    public class VLabQuestionOption
    {
        /// <summary>
        /// 编号名称（如 "工位"）
        /// </summary>
        public string NumberName { get; set; }

        /// <summary>
        /// 编号文本（如 "工位1"）
        /// </summary>
        public string NumberText { get; set; }

        /// <summary>
        /// 对象类型
        /// </summary>
        public string LabObjectType { get; set; }

        /// <summary>
        /// 对象名称
        /// </summary>
        public string ObjName { get; set; }
    }
}

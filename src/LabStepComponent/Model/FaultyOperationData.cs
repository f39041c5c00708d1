namespace LabStepComponent.Model
{
    /// <summary>
    /// 错误操作注解
    /// </summary>
    public class FaultyOperationData
    {
        public string Id;
        public string Title;
        // 错误分析
        public string ErrorAnaly;
        // 操作错误提示
        public string ErrorPrompt;
        // 操作正确提示
        public string CorrectPrompt;
        // 图片文件名(配置目录 ErrorPic 下)
        public string SkatchMap;
        public int Priority;
        public int Score;
    }
}

namespace VLabPlatform
{
    /// <summary>
    /// 器材说明书的一项
    /// </summary>
    public class IntroduceMetaData
    {
        public string Title { get; set; }

        public string Content { get; set; }
    }

    /// <summary>
    /// 器材图示的一项
    /// </summary>
    public class IllustrationMetaData
    {
        public string Title { get; set; }

        /// <summary> 图片文件路径 </summary>
        public string ImagePath { get; set; }
    }
}

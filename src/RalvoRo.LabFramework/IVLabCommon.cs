namespace RalvoRo.LabFramework
{
    /// <summary>
    /// 应用的运行信息，由宿主应用实现并注册到容器
    /// </summary>
    public interface IVLabCommon
    {
        /// <summary>
        /// true：从 Resources 加载资源；false：从 AssetBundle 加载
        /// </summary>
        bool UseLocalResource { get; }

        /// <summary>
        /// 应用类型
        /// </summary>
        ApplicationType ApplicationType { get; }
    }
}

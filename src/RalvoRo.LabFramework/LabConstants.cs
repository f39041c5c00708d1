namespace RalvoRo.LabFramework
{
    public static class LabConstants
    {
        /// <summary>
        /// 单机发布的本地 Lua 代理目录后缀
        /// </summary>
        public const string PublishStandalone = "_Standalone";
    }
}

namespace RalvoRo.LabFramework
{
    /// <summary>
    /// 应用类型
    /// </summary>
    public enum ApplicationType
    {
        /// <summary>
        /// PC 端（可编辑参数设置）
        /// </summary>
        PC,

        /// <summary>
        /// 播放器
        /// </summary>
        Player,

        /// <summary>
        /// 播放器内核
        /// </summary>
        PlayerCore,

        /// <summary>
        /// 原型
        /// </summary>
        Proto,
    }
}

namespace RalvoRo.PlayerCore.Player
{
    /// <summary> 实验播放器设置 </summary>
    public interface ICoursePlayerSettings
    {
        /// <summary> 设置调试模式 </summary>
        bool IsDebugMode { get; set; }

        /// <summary>
        /// 启用实验步骤引擎
        /// 注：实验步骤引擎不检查违规操作，生成可执行lua数据，运行效率更高，精度更高，但不可编辑。
        /// </summary>
        bool EnableCourseStepRule { get; set; }

        /// <summary>
        /// Settable like the other flags. When a change takes effect is up to the implementer.
        /// </summary>
        bool EnableCourseReprot { get; set; }
    }
}

namespace RalvoRo.LabFramework
{
    /// <summary>
    /// 实验场景相机类型
    /// </summary>
    public enum LabCameraType
    {
        /// <summary>
        /// 自由模式相机（受控相机）
        /// </summary>
        FreeModeCamera,

        /// <summary>
        /// 视野跟随的第二个相机
        /// </summary>
        LModeCamera,
    }
}

/*
 * Abstract mechanics settings. Each option pairs a value with a change event and a Player-prefixed
 * bool, while the trajectory members add a read-only data object and four read/write style
 * properties that have no change events.
 */
namespace RalvoRo.PlayerCore.Courseware
{
    /// <summary>
    /// 力学实验专用设置
    /// </summary>
    public abstract class CourseMechanicsSetting
    {
        /// <summary>
        /// 空气阻力
        /// </summary>
        public abstract bool KongQiZuLi { get; set; }
        public abstract SettingBoolChangeEvent OnKongQiZuLiChanged { get; }
        public abstract bool PlayerKongQiZuLi { get; set; }

        /// <summary>
        /// 重力加速度
        /// </summary>
        public abstract float ZhongLiJiaSuDu { get; set; }
        /// <summary>
        /// It uses the float change event to match the float value, but its Player-prefixed
        /// companion below stays a bool.
        /// </summary>
        public abstract SettingFloatChangeEvent OnZhongLiJiaSuDuChanged { get; }
        public abstract bool PlayerZhongLiJiaSuDu { get; set; }

        /// <summary>
        /// 运动轨迹
        /// </summary>
        public abstract bool YunDongGuiJi { get; set; }
        public abstract SettingBoolChangeEvent OnYunDongGuiJiChanged { get; }
        public abstract bool PlayerYunDongGuiJi { get; set; }

        /// <summary>
        /// 轨迹数据
        /// </summary>
        public abstract object TrajactoryData { get; }
        public abstract TrajactoryType TrajactoryType { get; set; }
        public abstract float TrajactoryStepTime { get; set; }
        public abstract TrajactoryColor TrajactoryColorType { get; set; }
        public abstract TrajactoryPattern TrajactoryPatternType { get; set; }
    }
}

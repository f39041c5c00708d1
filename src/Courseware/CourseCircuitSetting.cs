/*
 * Declares one circuit display flag with a change event, plus a Player-prefixed counterpart.
 */
namespace RalvoRo.PlayerCore.Courseware
{
    /// <summary>
    /// 电学实验专用设置
    /// </summary>
    public abstract class CourseCircuitSetting
    {
        /// <summary>
        /// 显示导线电流
        /// </summary>
        public abstract bool XianShiDaoXianDianLiu { get; set; }
        /// <summary>
        /// Only the unprefixed flag exposes a change event; the Player flag has none.
        /// </summary>
        public abstract SettingBoolChangeEvent OnXianShiDaoXianDianLiuChange { get; }
        public abstract bool PlayerXianShiDaoXianDianLiu { get; set; }
    }
}

/*
 * Abstract electromagnetism settings. Each of the three display options is a triple: a read/write
 * value, a get-only SettingBoolChangeEvent and a separate Player-prefixed bool, all implemented by
 * a subclass.
 */
namespace RalvoRo.PlayerCore.Courseware
{
    /// <summary>
    /// 电磁学实验专用设置
    /// </summary>
    public abstract class CourseMagnetismSetting
    {
        /// <summary>
        /// 显示电场线
        /// </summary>
        public abstract bool XianShiDianChangXian { get; set; }
        public abstract SettingBoolChangeEvent OnXianShiDianChangXianChanged { get; }
        /// <summary>
        /// This is declared as a property separate from the value above, and the two are read and
        /// written independently.
        /// </summary>
        public abstract bool PlayerXianShiDianChangXian { get; set; }

        /// <summary>
        /// 显示等势线
        /// </summary>
        public abstract bool XianShiDengShiXian { get; set; }
        public abstract SettingBoolChangeEvent OnXianShiDengShiXianChanged { get; }
        public abstract bool PlayerXianShiDengShiXian { get; set; }

        /// <summary>
        /// 显示磁感线
        /// </summary>
        public abstract bool XianShiCiGanXian { get; set; }
        public abstract SettingBoolChangeEvent OnXianShiCiGanXianChanged { get; }
        public abstract bool PlayerXianShiCiGanXian { get; set; }
    }
}

/*
 * Abstract optics settings. Four display options are each expressed as a read/write bool value, a
 * SettingBoolChangeEvent to observe it and a separate Player-prefixed bool, with all storage and
 * event raising left to a subclass.
 */
namespace RalvoRo.PlayerCore.Courseware
{
    /// <summary>
    /// 光学实验专用设置
    /// </summary>
    public abstract class CourseOpticsSetting
    {
        /// <summary>
        /// 显示角度
        /// </summary>
        public abstract bool XianShiJiaoDu { get; set; }
        /// <summary>
        /// It is get-only, so callers subscribe through the returned event object rather than
        /// replacing it.
        /// </summary>
        public abstract SettingBoolChangeEvent OnXianShiJiaoDuChanged { get; }
        public abstract bool PlayerXianShiJiaoDu { get; set; }

        /// <summary>
        /// 显示反射光线
        /// </summary>
        public abstract bool XianShiFanSheGuangXian { get; set; }
        public abstract SettingBoolChangeEvent OnXianShiFanSheGuangXianChanged { get; }
        public abstract bool PlayerXianShiFanSheGuangXian { get; set; }

        /// <summary>
        /// 显示光路方向
        /// </summary>
        public abstract bool XianShiGuangLuFangXiang { get; set; }
        public abstract SettingBoolChangeEvent OnXianShiGuangLuFangXiangChanged { get; }
        public abstract bool PlayerXianShiGuangLuFangXiang { get; set; }

        /// <summary>
        /// 显示成像
        /// </summary>
        public abstract bool XianShiChengXiang { get; set; }
        public abstract SettingBoolChangeEvent OnXianShiChengXiangChanged { get; }
        public abstract bool PlayerXianShiChengXiang { get; set; }
    }
}

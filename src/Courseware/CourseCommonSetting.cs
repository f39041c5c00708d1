namespace RalvoRo.PlayerCore.Courseware
{
    /// <summary>
    /// 通用设置
    /// </summary>
    public abstract class CourseCommonSetting
    {
        /// <summary>
        /// 任一通用设置被修改
        /// </summary>
        public abstract SettingChangeEvent OnGeneralSettingChanged { get; }

        /// <summary>
        /// 启动音效
        /// </summary>
        public abstract bool QiDongYinXiao { get; set; }
        /// <summary>
        /// Each bool setting is paired with its own change event, in addition to
        /// OnGeneralSettingChanged above.
        /// </summary>
        public abstract SettingBoolChangeEvent OnQiDongYinXiaoChanged { get; }

        /// <summary>
        /// 显示损坏
        /// </summary>
        public abstract bool XianShiSunHuai { get; set; }
        public abstract SettingBoolChangeEvent OnXianShiSunHuaiChanged { get; }

        /// <summary>
        /// 显示读数
        /// </summary>
        public abstract bool XianShiDuShu { get; set; }
        public abstract SettingBoolChangeEvent OnXianShiDuShuChanged { get; }

        /// <summary>
        /// 显示序号
        /// </summary>
        public abstract bool XianShiXuHao { get; set; }
        public abstract SettingBoolChangeEvent OnXianShiXuHaoChanged { get; }

        /// <summary>
        /// 时间控制
        /// </summary>
        public abstract bool ShiJianKongZhi { get; set; }
        public abstract SettingBoolChangeEvent OnShiJianKongZhiChanged { get; }

        /// <summary>
        /// 缩放比例
        /// </summary>
        public abstract float SuoFangBiLi { get; set; }
        /// <summary>
        /// Float counterpart of the per-setting events. The members after this one expose no change
        /// event of their own.
        /// </summary>
        public abstract SettingFloatChangeEvent OnSuoFangBiLiChanged { get; }

        /// <summary>
        /// 学科（模块）
        /// </summary>
        public abstract string Subject { get; set; }

        /// <summary>
        /// 桌面高度
        /// </summary>
        public abstract float TableHeight { get; }

        /// <summary>
        /// 导线半径
        /// </summary>
        public abstract float EleLineRaidus { get; set; }

        /// <summary>
        /// 显示观察窗口
        /// </summary>
        public abstract bool XianShiGuanChaChuangKou { get; set; }

        /// <summary>
        /// 选中观察窗口
        /// </summary>
        public abstract bool XuanZhongGuanChaChuangKou { get; set; }
    }
}

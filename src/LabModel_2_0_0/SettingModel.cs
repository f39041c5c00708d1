/*
 * Groups courseware settings into one object per area: common, circuit, optics, mechanics,
 * chemistry, electromagnetism and time control. Each area is a plain holder of flags and values,
 * created together with SettingModel so no area starts null. Outside the common area, most flags
 * come in pairs: one field, plus a field with the same name prefixed with player. The three
 * trajectory enums are cast to and from Courseware enums.
 */
using System.Collections.Generic;

namespace LabModel_2_0_0
{
    /// <summary>
    /// 课件设置
    /// </summary>
    public class SettingModel
    {
        public CommonSettingData commonSetting = new CommonSettingData();
        public CircuitSettingData circuitSetting = new CircuitSettingData();
        public OpticsSettingData opticsSetting = new OpticsSettingData();
        /// <summary>
        /// The field name and the type name differ here: dynamicsSetting holds the mechanics
        /// settings.
        /// </summary>
        public MechanicsSettingData dynamicsSetting = new MechanicsSettingData();
        public ChemistrySettingData chemistrySettingData = new ChemistrySettingData();
        public ElectromagnetismSettingData electromagnetismSetting = new ElectromagnetismSettingData();
        public TimeControlSettingData timeControlSetting = new TimeControlSettingData();
    }

    /// <summary>
    /// 通用设置
    /// </summary>
    public class CommonSettingData
    {
        public bool qiDongYinXiao;
        public bool xianShiSunHuai;
        public bool xianShiDuShu;
        public bool xianShiXuHao;
        public bool shiJianKongZhi;
        public bool xianShiGuanChaChuangKou;
        public bool xuanZhongGuanChaChuangKou;
        // 缩放比例
        public float suoFangBiLi = 1f;
        // 模块(学科)
        public string moKuai;
    }

    /// <summary>
    /// 电路设置
    /// </summary>
    public class CircuitSettingData
    {
        public bool xianShiDaoXianDianLiu;
        public bool playerXianShiDaoXianDianLiu;
    }

    /// <summary>
    /// 光学设置
    /// </summary>
    public class OpticsSettingData
    {
        public bool xianShiJiaoDu;
        public bool playerXianShiJiaoDu;
        public bool xianShiFanSheGuangXian;
        public bool playerXianShiFanSheGuangXian;
        public bool xianShiGuangLuFangXiang;
        public bool playerXianShiGuangLuFangXiang;
        public bool xianShiChengXiang;
        public bool playerXianShiChengXiang;
    }

    /// <summary>
    /// 力学设置
    /// </summary>
    public class MechanicsSettingData
    {
        public bool kongQiZuLi;
        public bool playerKongQiZuLi;
        // 重力加速度
        public float zhongLiJiaSuDu = 9.8f;
        public bool playerZhongLiJiaSuDu;
        public bool yunDongGuiJi;
        public bool playerYunDongGuiJi;
        public TrajactoryData trajactoryData = new TrajactoryData();
    }

    /// <summary>
    /// 运动轨迹
    /// </summary>
    public class TrajactoryData
    {
        /// <summary>
        /// All three enums start at 0, so a new TrajactoryData is shadow, red and moveTrajactory.
        /// </summary>
        public TrajactoryType type;
        public float stepTime;
        public MotionTrailColor colorType;
        public PatternType patternType;
    }

    // 以下三个枚举与 RalvoRo.PlayerCore.Courseware 的 TrajactoryType/TrajactoryColor/TrajactoryPattern 相互强转，顺序须一致
    public enum TrajactoryType
    {
        /// <summary>
        /// Only the first member has an explicit value and the rest follow in order (fullline=1,
        /// dottedline=2), so inserting a member in the middle shifts every later value and breaks
        /// the casts.
        /// </summary>
        shadow = 0,
        fullline,
        dottedline,
    }

    public enum MotionTrailColor
    {
        red = 0,
        black,
        blue,
        green,
        orange,
        /// <summary>
        /// By the same counting from red=0, yellow is 5.
        /// </summary>
        yellow,
    }

    public enum PatternType
    {
        moveTrajactory = 0,
        allTrajactory,
    }

    /// <summary>
    /// 化学设置
    /// </summary>
    public class ChemistrySettingData
    {
        public bool XianShiZhiLiang;
        public bool XianShiNongDu;
        public bool XianShiHuaXueFangChengShi;
        public bool XianShiMoEr;
        public bool XianShiTiJi;
        public bool XianShiWenDu;
        public bool PlayerXianShiWenDu;
        public bool PlayerXianShiTiJi;
        public bool PlayerXianShiMoEr;
        public bool PlayerXianShiHuaXueFangChengShi;
        public bool PlayerXianShiNongDu;
        public bool PlayerXianShiZhiLiang;
        public ChemContainerSettingData ChemContainerSetting = new ChemContainerSettingData();
    }

    /// <summary>
    /// 化学容器的显示设置
    /// </summary>
    public class ChemContainerSettingData
    {
        public List<ChemContainerSettingItem> ContainerSettings = new List<ChemContainerSettingItem>();
    }

    public class ChemContainerSettingItem
    {
        public string Guid;
        public bool ShowState;
    }

    /// <summary>
    /// 电磁设置
    /// </summary>
    public class ElectromagnetismSettingData
    {
        public bool xianShiDianChangXian;
        public bool playerXianShiDianChangXian;
        public bool xianShiDengShiXian;
        public bool playerXianShiDengShiXian;
        public bool xianShiCiGanXian;
        public bool playerXianShiCiGanXian;
    }

    /// <summary>
    /// 时间控制设置
    /// </summary>
    public class TimeControlSettingData
    {
        public TimeControlStateData stateData = new TimeControlStateData();
    }

    public class TimeControlStateData
    {
        public int state;
        /// <summary>
        /// state starts at 0 and speed at 1, so a new TimeControlStateData runs at speed 1 with its
        /// point at the origin.
        /// </summary>
        public int speed = 1;
        public TimeControlPoint point = new TimeControlPoint();
    }

    public class TimeControlPoint
    {
        /// <summary>
        /// Uses double, unlike the float coordinates elsewhere in these models.
        /// </summary>
        public double x;
        public double y;
        public double z;
    }
}

/*
 * Declares the chemistry setting contract: two groups of six boolean flags, one plain and one
 * prefixed Player, plus a show state for each container keyed by a GUID string. Every member is
 * abstract, so storage, defaults and what happens for an unknown GUID all come from derived
 * classes.
 */
using System.Collections.Generic;

namespace RalvoRo.PlayerCore.Courseware
{
    /// <summary>
    /// 化学实验专用设置
    /// </summary>
    public abstract class CourseChemistrySetting
    {
        public abstract bool XianShiZhiLiang { get; set; }
        public abstract bool XianShiNongDu { get; set; }
        public abstract bool XianShiHuaXueFangChengShi { get; set; }
        public abstract bool XianShiMoEr { get; set; }
        public abstract bool XianShiTiJi { get; set; }
        public abstract bool XianShiWenDu { get; set; }

        /// <summary>
        /// The Player-prefixed flags repeat the six names above in reverse order, so pair them by
        /// name, never by position.
        /// </summary>
        public abstract bool PlayerXianShiWenDu { get; set; }
        public abstract bool PlayerXianShiTiJi { get; set; }
        public abstract bool PlayerXianShiMoEr { get; set; }
        public abstract bool PlayerXianShiHuaXueFangChengShi { get; set; }
        public abstract bool PlayerXianShiNongDu { get; set; }
        public abstract bool PlayerXianShiZhiLiang { get; set; }

        /// <summary>
        /// 设置容器的显示状态
        /// </summary>
        public abstract void SetChemContainerShowState(string guid, bool isShow);

        /// <summary>
        /// 移除容器的显示设置
        /// </summary>
        public abstract void RemoveChemContainerSetting(List<string> guids);

        /// <summary>
        /// 获取容器的显示状态
        /// </summary>
        public abstract bool GetChemContainerShowState(string guid);

        /// <summary>
        /// 是否有该容器的显示设置
        /// </summary>
        public abstract bool IsContainsID(string guid);
    }
}

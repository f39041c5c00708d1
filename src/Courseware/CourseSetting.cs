namespace RalvoRo.PlayerCore.Courseware
{
    /// <summary>
    /// 课件设置
    /// 各设置节点修改后通过 NotifyChangeEvent 通知 CourseSetting，CourseSetting 再通知课件状态
    /// </summary>
    public abstract class CourseSetting
    {
        /// <summary>
        /// 设置项被修改，参数为设置项名称（如 "KongQiZuLi"）
        /// </summary>
        public event System.Action<string> SettingChanged;

        /// <summary>
        /// 通用设置
        /// </summary>
        public abstract CourseCommonSetting Common { get; }

        /// <summary>
        /// 电学设置
        /// </summary>
        public abstract CourseCircuitSetting Circuit { get; }

        /// <summary>
        /// 电磁学设置
        /// </summary>
        public abstract CourseMagnetismSetting Magnetism { get; }

        /// <summary>
        /// 光学设置
        /// </summary>
        public abstract CourseOpticsSetting Optics { get; }

        /// <summary>
        /// 力学设置
        /// </summary>
        public abstract CourseMechanicsSetting Mechanics { get; }

        /// <summary>
        /// 化学设置
        /// </summary>
        public abstract CourseChemistrySetting Chemistry { get; }

        /// <summary>
        /// 时间控制设置
        /// </summary>
        public abstract CourseTimeSetting Time { get; }

        /// <summary>
        /// 恢复默认设置
        /// </summary>
        public abstract void Reset();

        /// <summary>
        /// 设置节点通知设置项被修改；子类构造过程中也可调用（此时尚无监听者）
        /// </summary>
        /// <param name="settingName">设置项名称</param>
        public void NotifyChangeEvent(string settingName)
        {
            // The handler is copied to a local so that an unsubscribe between the null check and
            // the call cannot null it. It is null when nobody listens, for example while a
            // subclass constructor raises notifications.
            var handler = SettingChanged;
            if (handler != null)
            {
                handler(settingName);
            }
        }
    }
}

namespace RalvoRo.PlayerCore.Courseware
{
    /// <summary>
    /// 时间控制设置
    /// </summary>
    public abstract class CourseTimeSetting
    {
        /// <summary>
        /// 状态
        /// </summary>
        public abstract int State { get; set; }

        /// <summary>
        /// 速度
        /// </summary>
        public abstract int Speed { get; set; }

        /// <summary>
        /// 位置
        /// </summary>
        public abstract UnityEngine.Vector3 Position { get; set; }
    }
}

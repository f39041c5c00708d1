/*
 * Wraps LabModel_2_0_0.CircuitSettingData so the course-level and player-level wire-current
 * display switches read and write through to it, and reports changes to IRedStateNode listeners
 * through a dirty callback.
 */
using RalvoRo.PlayerCore.RedSys;
using System;

namespace RalvoRo.PlayerCore.Courseware
{
    /// <summary>
    /// 电学实验专用设置
    /// </summary>
    internal class CourseCircuitSettingV20 : CourseCircuitSetting, IRedStateNode
    {
        private LabModel_2_0_0.CircuitSettingData settingData;
        private CourseSetting courseSetting;
        private Action<bool> stateChangeAction;
        public CourseCircuitSettingV20(CourseSetting courseSetting, LabModel_2_0_0.CircuitSettingData settingData)
        {
            this.SetData(courseSetting, settingData);
        }

        public void SetData(CourseSetting courseSetting, LabModel_2_0_0.CircuitSettingData settingData)
        {
            this.settingData = settingData;
            this.courseSetting = courseSetting;
        }
        /// <summary>
        /// Created once per instance and readonly, so its subscribers stay attached when SetData
        /// swaps the backing data.
        /// </summary>
        private readonly SettingBoolChangeEvent onXianShiDaoXianDianLiuChange = new();

        public void RegisterStateChange(Action<bool> action)
        {
            stateChangeAction += action;
        }

        public void UnRegisterStateChange(Action<bool> action)
        {
            stateChangeAction -= action;
        }

        public void NotifyStateChanged(bool isRed)
        {
        }

        protected void InvokeStateChange(bool isDirty = true)
        {
            stateChangeAction?.Invoke(isDirty);
        }

        /// <summary>
        /// A change raises the per-setting event with the new value first, then the course-wide
        /// name notification, then the dirty callback; an equal value skips all three.
        /// </summary>
        public override bool XianShiDaoXianDianLiu
        {
            get => settingData.xianShiDaoXianDianLiu;
            set
            {
                if (settingData.xianShiDaoXianDianLiu == value)
                    return;

                settingData.xianShiDaoXianDianLiu = value;
                OnXianShiDaoXianDianLiuChange.Invoke(value);
                courseSetting.NotifyChangeEvent(nameof(XianShiDaoXianDianLiu));
                InvokeStateChange();
            }
        }
        public override SettingBoolChangeEvent OnXianShiDaoXianDianLiuChange => onXianShiDaoXianDianLiuChange;

        /// <summary>
        /// The player flag only stores the value and raises the dirty callback; it sends no
        /// per-setting event and no course-level notification.
        /// </summary>
        public override bool PlayerXianShiDaoXianDianLiu
        {
            get => settingData.playerXianShiDaoXianDianLiu;
            set
            {
                if (settingData.playerXianShiDaoXianDianLiu == value)
                    return;

                settingData.playerXianShiDaoXianDianLiu = value;
                InvokeStateChange();
            }
        }
    }
}

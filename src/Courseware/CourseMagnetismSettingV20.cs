/*
 * Wraps LabModel_2_0_0.ElectromagnetismSettingData for three electromagnetism display switches,
 * each with a course-level and a player-level flag that are read and written straight through. A
 * course-level change raises its own SettingBoolChangeEvent, then the owning CourseSetting's name
 * notification, then the dirty callback for IRedStateNode listeners. A player-level change only
 * marks dirty. Writing the current value does nothing in either case.
 */
using RalvoRo.PlayerCore.RedSys;
using System;

namespace RalvoRo.PlayerCore.Courseware
{
    /// <summary>
    /// 电磁学实验专用设置
    /// </summary>
    internal class CourseMagnetismSettingV20 : CourseMagnetismSetting, IRedStateNode
    {
        private LabModel_2_0_0.ElectromagnetismSettingData settingData;
        private CourseSetting courseSetting;
        /// <summary>
        /// Multicast dirty callback; it stays null until RegisterStateChange runs, and until then
        /// InvokeStateChange does nothing.
        /// </summary>
        private Action<bool> stateChangeAction;

        public CourseMagnetismSettingV20(CourseSetting courseSetting, LabModel_2_0_0.ElectromagnetismSettingData settingData)
        {
            this.SetData(courseSetting, settingData);
        }

        /// <summary>
        /// Swaps the backing data silently: no events or dirty callback fire, and the event fields
        /// below keep their subscribers.
        /// </summary>
        public void SetData(CourseSetting courseSetting, LabModel_2_0_0.ElectromagnetismSettingData settingData)
        {
            this.settingData = settingData;
            this.courseSetting = courseSetting;
        }

        public void RegisterStateChange(Action<bool> action)
        {
            stateChangeAction += action;
        }

        public void UnRegisterStateChange(Action<bool> action)
        {
            stateChangeAction -= action;
        }

        /// <summary>
        /// Required by IRedStateNode; incoming state is ignored here.
        /// </summary>
        public void NotifyStateChanged(bool isRed)
        {
        }

        protected void InvokeStateChange(bool isDirty = true)
        {
            stateChangeAction?.Invoke(isDirty);
        }
        /// <summary>
        /// One event per course-level switch, created with the instance and readonly, so
        /// subscribers persist across SetData.
        /// </summary>
        private readonly SettingBoolChangeEvent onXianShiDianChangXianChanged = new();

        /// <summary>
        /// Example: false to true stores true, invokes the event with true, notifies the course
        /// with the name XianShiDianChangXian, then raises dirty with true.
        /// </summary>
        public override bool XianShiDianChangXian
        {
            get => settingData.xianShiDianChangXian;
            set
            {
                if (settingData.xianShiDianChangXian == value)
                    return;

                settingData.xianShiDianChangXian = value;
                OnXianShiDianChangXianChanged.Invoke(value);
                courseSetting.NotifyChangeEvent(nameof(XianShiDianChangXian));
                InvokeStateChange();
            }
        }

        public override SettingBoolChangeEvent OnXianShiDianChangXianChanged => onXianShiDianChangXianChanged;

        /// <summary>
        /// Independent of XianShiDianChangXian; setting one never changes the other.
        /// </summary>
        public override bool PlayerXianShiDianChangXian
        {
            get => settingData.playerXianShiDianChangXian;
            set
            {
                if (settingData.playerXianShiDianChangXian == value)
                    return;

                settingData.playerXianShiDianChangXian = value;
                InvokeStateChange();
            }
        }

        private readonly SettingBoolChangeEvent onXianShiDengShiXianChanged = new();
        public override bool XianShiDengShiXian
        {
            get => settingData.xianShiDengShiXian;
            set
            {
                if (settingData.xianShiDengShiXian == value)
                    return;

                settingData.xianShiDengShiXian = value;
                OnXianShiDengShiXianChanged.Invoke(value);
                courseSetting.NotifyChangeEvent(nameof(XianShiDengShiXian));
                InvokeStateChange();
            }
        }

        public override SettingBoolChangeEvent OnXianShiDengShiXianChanged => onXianShiDengShiXianChanged;

        public override bool PlayerXianShiDengShiXian
        {
            get => settingData.playerXianShiDengShiXian;
            set
            {
                if (settingData.playerXianShiDengShiXian == value)
                    return;

                settingData.playerXianShiDengShiXian = value;
                InvokeStateChange();
            }
        }

        private readonly SettingBoolChangeEvent onXianShiCiGanXianChanged = new();
        public override bool XianShiCiGanXian
        {
            get => settingData.xianShiCiGanXian;
            set
            {
                if (settingData.xianShiCiGanXian == value)
                    return;

                settingData.xianShiCiGanXian = value;
                OnXianShiCiGanXianChanged.Invoke(value);
                courseSetting.NotifyChangeEvent(nameof(XianShiCiGanXian));
                InvokeStateChange();
            }
        }

        public override SettingBoolChangeEvent OnXianShiCiGanXianChanged => onXianShiCiGanXianChanged;

        /// <summary>
        /// Same rule as the other player flags: store the value and mark dirty, with no event or
        /// course notification.
        /// </summary>
        public override bool PlayerXianShiCiGanXian
        {
            get => settingData.playerXianShiCiGanXian;
            set
            {
                if (settingData.playerXianShiCiGanXian == value)
                    return;

                settingData.playerXianShiCiGanXian = value;
                InvokeStateChange();
            }
        }

    }
}

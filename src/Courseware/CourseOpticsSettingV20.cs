/*
 * Wraps an OpticsSettingData object and turns assignments to its display options into
 * notifications. For XianShiJiaoDu, XianShiFanSheGuangXian, XianShiGuangLuFangXiang and
 * XianShiChengXiang, a changed value is stored first. Then the matching SettingBoolChangeEvent
 * fires, then the owning CourseSetting receives the property name through NotifyChangeEvent, and
 * last the registered state callbacks receive a dirty flag of true. The Player* counterparts store
 * the value and only invoke the state callbacks. Assigning the current value does nothing.
 */
using LabModel_2_0_0;
using RalvoRo.PlayerCore.RedSys;

namespace RalvoRo.PlayerCore.Courseware
{
    internal class CourseOpticsSettingV20 : CourseOpticsSetting, IRedStateNode
    {
        private OpticsSettingData settingData = null;
        private CourseSetting courseSetting = null;

        /// <summary>
        /// Each option owns one event object for the life of the wrapper, so handlers attached
        /// through the On...Changed getters are kept when SetData swaps the data.
        /// </summary>
        private SettingBoolChangeEvent onXianShiJiaoDuChanged = new SettingBoolChangeEvent();
        private readonly SettingBoolChangeEvent onXianShiFanSheGuangXianChanged = new SettingBoolChangeEvent();
        private readonly SettingBoolChangeEvent onXianShiGuangLuFangXiangChanged = new SettingBoolChangeEvent();
        private readonly SettingBoolChangeEvent onXianShiChengXiangChanged = new SettingBoolChangeEvent();

        public CourseOpticsSettingV20(CourseSetting courseSetting, OpticsSettingData settingData)
        {
            SetData(courseSetting, settingData);
        }

        /// <summary>
        /// Needs a non-null data object and owner before any property is used, because every
        /// accessor dereferences settingData and the main setters call courseSetting; no callback
        /// fires here.
        /// </summary>
        public void SetData(CourseSetting courseSetting, OpticsSettingData settingData)
        {
            this.settingData = settingData;
            this.courseSetting = courseSetting;
        }

        /// <summary>
        /// Multicast delegate holding every callback added by RegisterStateChange; removing a
        /// delegate that was never added leaves it unchanged.
        /// </summary>
        System.Action<bool> stateChangeAction;
        public void RegisterStateChange(System.Action<bool> action)
        {
            stateChangeAction += action;
        }


        public void UnRegisterStateChange(System.Action<bool> action) {
            stateChangeAction -= action;
        }

        public void NotifyStateChanged(bool isRed) {
        }

        protected void InvokeStateChange(bool isDirty = true)
        {
            // Passes the dirty flag through unchanged; every caller in this class uses the default
            // true.
            if (stateChangeAction != null) { stateChangeAction(isDirty); }
        }

        public override bool XianShiJiaoDu
        {
            get { return settingData.xianShiJiaoDu; }
            set
            {
                // An unchanged value returns here and skips all three notifications.
                if (settingData.xianShiJiaoDu == value) return;
                settingData.xianShiJiaoDu = value;

                OnXianShiJiaoDuChanged.Invoke(value);
                // Passes the property's own name as a string literal, so renaming the property
                // does not change what NotifyChangeEvent receives.
                courseSetting.NotifyChangeEvent("XianShiJiaoDu");

                InvokeStateChange();
            }
        }

        public override SettingBoolChangeEvent OnXianShiJiaoDuChanged
        {
            get { return onXianShiJiaoDuChanged; }
        }

        public override bool PlayerXianShiJiaoDu
        {
            get { return settingData.playerXianShiJiaoDu; }
            set
            {
                // Player flags skip the typed event and NotifyChangeEvent; only dirty-state
                // callbacks hear about them.
                if (settingData.playerXianShiJiaoDu == value) return;
                settingData.playerXianShiJiaoDu = value;

                InvokeStateChange();
            }
        }

        public override bool XianShiFanSheGuangXian
        {
            get { return settingData.xianShiFanSheGuangXian; }
            set
            {
                if (settingData.xianShiFanSheGuangXian == value) return;
                settingData.xianShiFanSheGuangXian = value;

                OnXianShiFanSheGuangXianChanged.Invoke(value);
                courseSetting.NotifyChangeEvent("XianShiFanSheGuangXian");

                InvokeStateChange();
            }
        }

        public override SettingBoolChangeEvent OnXianShiFanSheGuangXianChanged
        {
            get { return onXianShiFanSheGuangXianChanged; }
        }

        public override bool PlayerXianShiFanSheGuangXian
        {
            get { return settingData.playerXianShiFanSheGuangXian; }
            set
            {
                if (settingData.playerXianShiFanSheGuangXian == value) return;
                settingData.playerXianShiFanSheGuangXian = value;

                InvokeStateChange();
            }
        }

        public override bool XianShiGuangLuFangXiang
        {
            get { return settingData.xianShiGuangLuFangXiang; }
            set
            {
                if (settingData.xianShiGuangLuFangXiang == value) return;
                settingData.xianShiGuangLuFangXiang = value;

                OnXianShiGuangLuFangXiangChanged.Invoke(value);
                courseSetting.NotifyChangeEvent("XianShiGuangLuFangXiang");

                InvokeStateChange();
            }
        }

        public override SettingBoolChangeEvent OnXianShiGuangLuFangXiangChanged
        {
            get { return onXianShiGuangLuFangXiangChanged; }
        }

        public override bool PlayerXianShiGuangLuFangXiang
        {
            get { return settingData.playerXianShiGuangLuFangXiang; }
            set
            {
                if (settingData.playerXianShiGuangLuFangXiang == value) return;
                settingData.playerXianShiGuangLuFangXiang = value;

                InvokeStateChange();
            }
        }

        public override bool XianShiChengXiang
        {
            get { return settingData.xianShiChengXiang; }
            set
            {
                if (settingData.xianShiChengXiang == value) return;
                settingData.xianShiChengXiang = value;

                OnXianShiChengXiangChanged.Invoke(value);
                courseSetting.NotifyChangeEvent("XianShiChengXiang");

                InvokeStateChange();
            }
        }

        public override SettingBoolChangeEvent OnXianShiChengXiangChanged
        {
            get { return onXianShiChengXiangChanged; }
        }

        public override bool PlayerXianShiChengXiang
        {
            get { return settingData.playerXianShiChengXiang; }
            set
            {
                // Uses the same guard as the other setters, so an unchanged value is ignored.
                if (settingData.playerXianShiChengXiang == value)
                    return;
                settingData.playerXianShiChengXiang = value;
                InvokeStateChange();
            }
        }
    }
}

/*
 * Wraps a MechanicsSettingData object so that changes to mechanics options reach listeners. Each
 * setter compares the new value with the stored field and returns early when nothing changes;
 * otherwise it writes the data. For KongQiZuLi, ZhongLiJiaSuDu and YunDongGuiJi, it then fires
 * that option's typed event, passes the property name to the owning CourseSetting through
 * NotifyChangeEvent, and reports dirty state, in that order. The Player* flags and the trajectory
 * fields only report dirty state. SetData can swap the data and owner at any time without firing
 * anything, while the event objects and registered callbacks stay with the wrapper.
 */
using LabModel_2_0_0;
using RalvoRo.PlayerCore.RedSys;

namespace RalvoRo.PlayerCore.Courseware
{
    /// <summary>
    /// Implements IRedStateNode with a multicast callback: RegisterStateChange and
    /// UnRegisterStateChange add and remove delegates, and InvokeStateChange calls all of them with
    /// the dirty flag.
    /// </summary>
    internal class CourseMechanicsSettingV20 : CourseMechanicsSetting, IRedStateNode
    {
        private MechanicsSettingData settingData = null;
        private CourseSetting courseSetting = null;

        /// <summary>
        /// Created once per instance and never replaced, so subscribers added through the
        /// On...Changed properties are kept across a later SetData call.
        /// </summary>
        private readonly SettingBoolChangeEvent onKongQiZuLiChanged = new SettingBoolChangeEvent();
        private readonly SettingFloatChangeEvent onZhongLiJiaSuDuChanged = new SettingFloatChangeEvent();
        private readonly SettingBoolChangeEvent onYunDongGuiJiChanged = new SettingBoolChangeEvent();

        public CourseMechanicsSettingV20(CourseSetting courseSetting, MechanicsSettingData settingData)
        {
            SetData(courseSetting, settingData);
        }

        /// <summary>
        /// Only rebinds the two references; no typed event or state callback fires, so listeners
        /// see the new values only when they read them again.
        /// </summary>
        public void SetData(CourseSetting courseSetting, MechanicsSettingData settingData)
        {
            this.settingData = settingData;
            this.courseSetting = courseSetting;
        }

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
            // The null check covers the case where nothing has registered yet; the setters still
            // store the value and fire their typed events.
            if (stateChangeAction != null) { stateChangeAction(isDirty); }
        }

        public override bool KongQiZuLi
        {
            get { return settingData.kongQiZuLi; }
            set
            {
                // Returning on an equal value keeps a repeated assignment from firing the event,
                // the name notification and the dirty callback; setting true twice notifies only
                // once.
                if (settingData.kongQiZuLi == value) return;
                settingData.kongQiZuLi = value;

                // The value is stored before this call, so typed handlers already read the new
                // value, and they run before the CourseSetting name notification.
                OnKongQiZuLiChanged.Invoke(value);
                courseSetting.NotifyChangeEvent("KongQiZuLi");

                InvokeStateChange();
            }
        }

        public override SettingBoolChangeEvent OnKongQiZuLiChanged
        {
            get { return onKongQiZuLiChanged; }
        }

        public override bool PlayerKongQiZuLi
        {
            get { return settingData.playerKongQiZuLi; }
            set
            {
                if (settingData.playerKongQiZuLi == value) return;
                settingData.playerKongQiZuLi = value;

                // Player-side flags have no typed event and no name notification; only the state
                // callbacks learn of the change.
                InvokeStateChange();
            }
        }

        public override float ZhongLiJiaSuDu
        {
            get { return settingData.zhongLiJiaSuDu; }
            set
            {
                if (settingData.zhongLiJiaSuDu == value) return;
                settingData.zhongLiJiaSuDu = value;

                OnZhongLiJiaSuDuChanged.Invoke(value);
                courseSetting.NotifyChangeEvent("ZhongLiJiaSuDu");

                InvokeStateChange();
            }
        }

        public override SettingFloatChangeEvent OnZhongLiJiaSuDuChanged
        {
            get { return onZhongLiJiaSuDuChanged; }
        }

        public override bool PlayerZhongLiJiaSuDu
        {
            get { return settingData.playerZhongLiJiaSuDu; }
            set
            {
                if (settingData.playerZhongLiJiaSuDu == value) return;
                settingData.playerZhongLiJiaSuDu = value;

                InvokeStateChange();
            }
        }

        public override bool YunDongGuiJi
        {
            get { return settingData.yunDongGuiJi; }
            set
            {
                if (settingData.yunDongGuiJi == value) return;
                settingData.yunDongGuiJi = value;

                OnYunDongGuiJiChanged.Invoke(value);
                courseSetting.NotifyChangeEvent("YunDongGuiJi");

                InvokeStateChange();
            }
        }

        public override SettingBoolChangeEvent OnYunDongGuiJiChanged
        {
            get { return onYunDongGuiJiChanged; }
        }

        public override bool PlayerYunDongGuiJi
        {
            get { return settingData.playerYunDongGuiJi; }
            set
            {
                if (settingData.playerYunDongGuiJi == value) return;
                settingData.playerYunDongGuiJi = value;

                InvokeStateChange();
            }
        }

        public override object TrajactoryData
        {
            get { return settingData.trajactoryData; }
        }

        public override TrajactoryType TrajactoryType
        {
            // Casts the stored LabModel enum to the public TrajactoryType by its underlying
            // numeric value, so each member of the two enums must keep matching values.
            get { return (TrajactoryType)settingData.trajactoryData.type; }
            set
            {
                // Converts to the stored enum type before comparing, so the equality guard works
                // on like types; trajectory fields have no typed event or name notification.
                LabModel_2_0_0.TrajactoryType type = (LabModel_2_0_0.TrajactoryType)value;
                if (settingData.trajactoryData.type == type) return;
                settingData.trajactoryData.type = type;
                InvokeStateChange();
            }
        }

        public override float TrajactoryStepTime
        {
            get { return settingData.trajactoryData.stepTime; }
            set
            {
                if (settingData.trajactoryData.stepTime == value) return;
                settingData.trajactoryData.stepTime = value;
                InvokeStateChange();
            }
        }

        public override TrajactoryColor TrajactoryColorType
        {
            get { return (TrajactoryColor)settingData.trajactoryData.colorType; }
            set {
                // The colour maps onto MotionTrailColor by numeric value, the same way the type
                // and pattern setters map theirs.
                MotionTrailColor color = (MotionTrailColor)value;
                if (settingData.trajactoryData.colorType == color) return;
                settingData.trajactoryData.colorType = color;
                InvokeStateChange();
            }
        }

        public override TrajactoryPattern TrajactoryPatternType
        {
            get { return (TrajactoryPattern)settingData.trajactoryData.patternType; }
            set {
                LabModel_2_0_0.PatternType pattern = (LabModel_2_0_0.PatternType)value;
                if (settingData.trajactoryData.patternType == pattern) return;
                settingData.trajactoryData.patternType = pattern;
                InvokeStateChange();
            }
        }
    }
}

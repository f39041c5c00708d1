/*
 * Aggregates seven per-domain setting wrappers behind the CourseSetting accessors: common,
 * circuit, optics, mechanics, chemistry, magnetism and time. The constructor gives each wrapper
 * fresh default data. SetData rebinds all the wrappers to the sections of a loaded SettingModel,
 * and Reset rebinds them to fresh defaults. The wrapper objects themselves are built once and
 * kept, so handlers registered on them survive both SetData and Reset.
 */
using Autofac;
using RalvoRo.PlayerCore.RedSys;

namespace RalvoRo.PlayerCore.Courseware
{
    [Autofac.RegisterAttribute(Singleton = true)]
    internal class CourseSettingV20 : CourseSetting, IRedStateNode
    {
        private CourseCommonSettingV20 commonSetting = null;
        private CourseCircuitSettingV20 circuitSetting = null;
        private CourseOpticsSettingV20 opticsSetting = null;
        private CourseMechanicsSettingV20 mechanicsSetting = null;
        private CourseChemistrySettingV20 chemistrySetting = null;
        private CourseMagnetismSettingV20 magnetismSetting = null;
        private CourseTimeSettingV20 timeSetting = null;

        /// <summary>
        /// The time wrapper takes no owner and so has no route to NotifyChangeEvent; every other
        /// wrapper receives this instance as its owner.
        /// </summary>
        public CourseSettingV20()
        {
            commonSetting = new CourseCommonSettingV20(this, new LabModel_2_0_0.CommonSettingData());
            circuitSetting = new CourseCircuitSettingV20(this, new LabModel_2_0_0.CircuitSettingData());
            opticsSetting = new CourseOpticsSettingV20(this, new LabModel_2_0_0.OpticsSettingData());
            mechanicsSetting = new CourseMechanicsSettingV20(this, new LabModel_2_0_0.MechanicsSettingData());
            chemistrySetting = new CourseChemistrySettingV20(this ,new LabModel_2_0_0.ChemistrySettingData());
            magnetismSetting = new CourseMagnetismSettingV20(this ,new LabModel_2_0_0.ElectromagnetismSettingData());
            timeSetting = new CourseTimeSettingV20(new LabModel_2_0_0.TimeControlSettingData());
        }

        public override CourseCommonSetting Common
        {
            get { return commonSetting; }
        }

        public override CourseCircuitSetting Circuit
        {
            get { return circuitSetting; }
        }

        public override CourseMagnetismSetting Magnetism
        {
            get { return magnetismSetting; }
        }

        public override CourseOpticsSetting Optics
        {
            get { return opticsSetting; }
        }

        public override CourseMechanicsSetting Mechanics
        {
            get { return mechanicsSetting; }
        }

        public override CourseChemistrySetting Chemistry
        {
            get { return chemistrySetting; }
        }

        public override CourseTimeSetting Time
        {
            get { return timeSetting; }
        }

        /// <summary>
        /// Maps each model section onto its wrapper; note that the mechanics wrapper reads
        /// dynamicsSetting and the chemistry wrapper reads chemistrySettingData. Unlike Reset, this
        /// method fires no state callback itself.
        /// </summary>
        public void SetData(LabModel_2_0_0.SettingModel settingModel)
        {
            commonSetting.SetData(this ,settingModel.commonSetting);
			circuitSetting.SetData(this ,settingModel.circuitSetting);
			opticsSetting.SetData(this ,settingModel.opticsSetting);
			mechanicsSetting.SetData(this ,settingModel.dynamicsSetting);
            chemistrySetting.SetData(this ,settingModel.chemistrySettingData);
			magnetismSetting.SetData(this ,settingModel.electromagnetismSetting);

			timeSetting.SetData(settingModel.timeControlSetting);
        }

        /// <summary>
        /// The optics, mechanics and time wrappers fire no per-property event when SetData runs, so
        /// the single InvokeStateChange at the end is how listeners of this node learn that every
        /// value went back to its default.
        /// </summary>
        public override void Reset()
        {
			commonSetting.SetData(this ,new LabModel_2_0_0.CommonSettingData());
			circuitSetting.SetData(this ,new LabModel_2_0_0.CircuitSettingData());
			opticsSetting.SetData(this ,new LabModel_2_0_0.OpticsSettingData());
			mechanicsSetting.SetData(this ,new LabModel_2_0_0.MechanicsSettingData());
			chemistrySetting.SetData(this ,new LabModel_2_0_0.ChemistrySettingData());
			magnetismSetting.SetData(this ,new LabModel_2_0_0.ElectromagnetismSettingData());
			
			timeSetting.SetData(new LabModel_2_0_0.TimeControlSettingData());
            InvokeStateChange();
        }

        #region CourseStateNode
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

        /// <summary>
        /// Called only from Reset in this class, with the default dirty flag of true.
        /// </summary>
        protected void InvokeStateChange(bool isDirty = true)
        {
            if (stateChangeAction != null) { stateChangeAction(isDirty); }
        }
        #endregion

    }
}

/*
 * Wraps a TimeControlSettingData object and exposes the state, speed and position held in its
 * stateData. Setters store a changed value and report dirty state through the registered state
 * callbacks. Unlike the other setting wrappers, it has no owner and fires no per-property event.
 */
using UnityEngine;
using LabModel_2_0_0;
using RalvoRo.PlayerCore.RedSys;

namespace RalvoRo.PlayerCore.Courseware
{
    internal class CourseTimeSettingV20 : CourseTimeSetting, IRedStateNode
    {
        private TimeControlSettingData settingData = null;

        public CourseTimeSettingV20(TimeControlSettingData settingData)
        {
            SetData(settingData);
        }

        /// <summary>
        /// Requires a data object whose stateData and point are non-null, because every accessor
        /// reaches through them; no callback fires here.
        /// </summary>
        public void SetData(TimeControlSettingData settingData)
        {
            this.settingData = settingData;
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
            if (stateChangeAction != null) { stateChangeAction(isDirty); }
        }

        public override int State
        {
            get { return settingData.stateData.state; }
            set
            {
                if (settingData.stateData.state == value) return;
                settingData.stateData.state = value;
                InvokeStateChange();
            }
        }

        public override int Speed
        {
            get { return settingData.stateData.speed; }
            set
            {
                if (settingData.stateData.speed == value) return;
                settingData.stateData.speed = value;
                InvokeStateChange();
            }
        }

        public override Vector3 Position
        {
            get
            {
                // Builds a fresh Vector3 on each read from the three point components, each cast
                // to float.
                return new Vector3((float)settingData.stateData.point.x, (float)settingData.stateData.point.y, (float)settingData.stateData.point.z);
            }
            set
            {
                // Compares all three components before writing. A Vector3 that equals the stored
                // point on x, y and z fires no callback, while a single differing component
                // rewrites all three and fires once.
                if (settingData.stateData.point.x == value.x && settingData.stateData.point.y == value.y && settingData.stateData.point.z == value.z) return;
                settingData.stateData.point.x = value.x;
                settingData.stateData.point.y = value.y;
                settingData.stateData.point.z = value.z;
                InvokeStateChange();
            }
        }
    }
}

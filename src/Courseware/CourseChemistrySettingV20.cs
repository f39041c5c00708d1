/*
 * Holds the chemistry-experiment display switches and per-container visibility flags for a course
 * by reading and writing straight through to a LabModel_2_0_0.ChemistrySettingData object, so no
 * values are cached here. Each boolean setter ignores a write of the current value. Otherwise it
 * stores the value, sends the property name to the owning CourseSetting through NotifyChangeEvent,
 * then raises the dirty callback used by IRedStateNode listeners. Container flags are entries in a
 * list keyed by Guid, which the container methods search linearly and edit in place. The
 * constructor calls SetData, so the backing data is bound before any member is used.
 */
using RalvoRo.PlayerCore.RedSys;
using System;
using System.Collections.Generic;

namespace RalvoRo.PlayerCore.Courseware
{
    /// <summary>
    /// 化学实验专用设置
    /// </summary>
    internal class CourseChemistrySettingV20 : CourseChemistrySetting, IRedStateNode
    {
        /// <summary>
        /// Backing data that every property and container method reads and writes directly.
        /// </summary>
        private LabModel_2_0_0.ChemistrySettingData settingData;
        /// <summary>
        /// Owning course setting; each course-level and player-level property setter reports its
        /// own name to it, while the container methods do not.
        /// </summary>
        private CourseSetting courseSetting;

        /// <summary>
        /// Multicast callback built by RegisterStateChange; it stays null until something
        /// registers, and until then InvokeStateChange does nothing.
        /// </summary>
        private Action<bool> stateChangeAction;

        public CourseChemistrySettingV20(CourseSetting courseSetting, LabModel_2_0_0.ChemistrySettingData settingData)
        {
            // Construction and later rebinding share the SetData path; no callbacks are registered
            // yet, so nothing is raised.
            this.SetData(courseSetting, settingData);
        }

        /// <summary>
        /// Rebinds this wrapper to new backing data without raising NotifyChangeEvent or the dirty
        /// callback, so listeners are not told the values may have changed.
        /// </summary>
        public void SetData(CourseSetting courseSetting, LabModel_2_0_0.ChemistrySettingData settingData)
        {
            this.settingData = settingData;
            this.courseSetting = courseSetting;
        }

        /// <summary>
        /// Course-level flag; setting it to its current value returns early, so listeners only hear
        /// real changes. Example: true to false stores false, sends the name XianShiZhiLiang to the
        /// course setting, then invokes the dirty callback with true.
        /// </summary>
        public override bool XianShiZhiLiang
        {
            get { return settingData.XianShiZhiLiang; }
            set
            {
                if (settingData.XianShiZhiLiang == value)
                    return;
                settingData.XianShiZhiLiang = value;
                courseSetting.NotifyChangeEvent(nameof(XianShiZhiLiang));
                InvokeStateChange();
            }
        }

        public override bool XianShiNongDu
        {
            get { return settingData.XianShiNongDu; }
            set
            {
                if (settingData.XianShiNongDu == value)
                    return;
                settingData.XianShiNongDu = value;
                courseSetting.NotifyChangeEvent(nameof(XianShiNongDu));
                InvokeStateChange();
            }
        }

        public override bool XianShiHuaXueFangChengShi
        {
            get { return settingData.XianShiHuaXueFangChengShi; }
            set 
            {
                if (settingData.XianShiHuaXueFangChengShi == value)
                    return;
                settingData.XianShiHuaXueFangChengShi = value;
                courseSetting.NotifyChangeEvent(nameof(XianShiHuaXueFangChengShi));
                InvokeStateChange();
            }
        }

        public override bool XianShiMoEr
        {
            get { return settingData.XianShiMoEr; }
            set 
            { 
                if (settingData.XianShiMoEr == value)
                    return;
                settingData.XianShiMoEr = value;
                courseSetting.NotifyChangeEvent(nameof(XianShiMoEr));
                InvokeStateChange();
            }
        }

        public override bool XianShiTiJi
        {
            get { return settingData.XianShiTiJi; }
            set { 
                if (settingData.XianShiTiJi == value)
                    return;
                settingData.XianShiTiJi = value;
                courseSetting.NotifyChangeEvent(nameof(XianShiTiJi));
                InvokeStateChange();
            }
        }

        public override bool XianShiWenDu
        {
            get { return settingData.XianShiWenDu; }
            set { 
                if (settingData.XianShiWenDu == value)
                    return;
                settingData.XianShiWenDu = value;
                courseSetting.NotifyChangeEvent(nameof(XianShiWenDu));
                InvokeStateChange();
            }
        }

        /// <summary>
        /// Player-side counterpart of XianShiWenDu with its own stored flag; the two are
        /// independent, and this setter follows the same compare, store, notify, dirty order.
        /// </summary>
        public override bool PlayerXianShiWenDu
        {
            get { return settingData.PlayerXianShiWenDu; }
            set { 
                if (settingData.PlayerXianShiWenDu == value)
                    return;
                settingData.PlayerXianShiWenDu = value;
                courseSetting.NotifyChangeEvent(nameof(PlayerXianShiWenDu));
                InvokeStateChange();
            }
        }

        public override bool PlayerXianShiTiJi
        {
            get { return settingData.PlayerXianShiTiJi; }
            set { 
                if (settingData.PlayerXianShiTiJi == value)
                    return;
                settingData.PlayerXianShiTiJi = value;
                courseSetting.NotifyChangeEvent(nameof(PlayerXianShiTiJi));
                InvokeStateChange();
            }
        }

        public override bool PlayerXianShiMoEr
        {
            get { return settingData.PlayerXianShiMoEr; }
            set { 
                if (settingData.PlayerXianShiMoEr == value)
                    return;
                settingData.PlayerXianShiMoEr = value; 
                courseSetting.NotifyChangeEvent(nameof(PlayerXianShiMoEr));
                InvokeStateChange();
            }
        }

        public override bool PlayerXianShiHuaXueFangChengShi
        {
            get { return settingData.PlayerXianShiHuaXueFangChengShi; }
            set { 
                if (settingData.PlayerXianShiHuaXueFangChengShi == value)
                    return;
                settingData.PlayerXianShiHuaXueFangChengShi = value;
                courseSetting.NotifyChangeEvent(nameof(PlayerXianShiHuaXueFangChengShi));
                InvokeStateChange();
            }
        }

        public override bool PlayerXianShiNongDu
        {
            get { return settingData.PlayerXianShiNongDu; }
            set { 
                if (settingData.PlayerXianShiNongDu == value)
                    return;
                settingData.PlayerXianShiNongDu = value; 
                courseSetting.NotifyChangeEvent(nameof(PlayerXianShiNongDu));
                InvokeStateChange();
            }
        }

        public override bool PlayerXianShiZhiLiang
        {
            get { return settingData.PlayerXianShiZhiLiang; }
            set { 
                if (settingData.PlayerXianShiZhiLiang == value)
                    return;
                settingData.PlayerXianShiZhiLiang = value;
                courseSetting.NotifyChangeEvent(nameof(PlayerXianShiZhiLiang));
                InvokeStateChange();
            }
        }
        /// <summary>
        /// Exposes the backing container-setting object itself, so edits made through it do not
        /// raise the dirty callback.
        /// </summary>
        public LabModel_2_0_0.ChemContainerSettingData ChemContainerSetting {  get => settingData.ChemContainerSetting;}
        /// <summary>
        /// Sets the visibility flag for one container, updating the first entry with a matching
        /// Guid or appending a new entry when none matches. An empty guid or any missing level of
        /// the data returns silently. The dirty callback fires even when the stored flag already
        /// equals isShow, and no course-level change notification is sent.
        /// </summary>
        public override void SetChemContainerShowState(string guid, bool isShow)
        {
            if (string.IsNullOrEmpty(guid))
                return;
            if (settingData == null || settingData.ChemContainerSetting == null || settingData.ChemContainerSetting.ContainerSettings == null)
                return;
            var index = settingData.ChemContainerSetting.ContainerSettings.FindIndex((item) => item.Guid == guid);
            if (index >= 0)
            {
                settingData.ChemContainerSetting.ContainerSettings[index].ShowState = isShow;
            }
            else
            {
                settingData.ChemContainerSetting.ContainerSettings.Add(new LabModel_2_0_0.ChemContainerSettingItem { Guid = guid, ShowState = isShow });
            }
            InvokeStateChange();
        }

        /// <summary>
        /// Removes container entries by Guid in two passes: the first collects the requested guids
        /// that currently have an entry, the second looks each one up again and removes the first
        /// match. The dirty callback fires only if something was removed. Example: entries A and B
        /// with guids [B, C, B] queue B twice; the first B removes the entry and the second finds
        /// nothing.
        /// </summary>
        public override void RemoveChemContainerSetting(List<string> guids)
        {
            if (guids == null || guids.Count < 1)
                return;
            if (settingData == null || settingData.ChemContainerSetting == null || settingData.ChemContainerSetting.ContainerSettings == null)
                return;

            bool isChanged = false;
            List<string> removeIds = new List<string>();
            foreach (var guid in guids)
            {
                var index = settingData.ChemContainerSetting.ContainerSettings.FindIndex((item) => item.Guid == guid);
                if (index >= 0)
                {
                    removeIds.Add(guid);
                }
            }

            foreach ( var id in removeIds)
            {
                var index = settingData.ChemContainerSetting.ContainerSettings.FindIndex((item) => item.Guid == id);
                if (index >= 0)
                {
                    settingData.ChemContainerSetting.ContainerSettings.RemoveAt(index);
                    isChanged = true;
                }
            }

            if(isChanged)
                InvokeStateChange();
        }

        /// <summary>
        /// Returns the stored flag of the first entry with this Guid. An empty guid, missing data
        /// and an unknown container all read as false, so a hidden container and an unlisted one
        /// look the same here; IsContainsID tells them apart.
        /// </summary>
        public override bool GetChemContainerShowState(string guid)
        {
            if (string.IsNullOrEmpty(guid))
                return false;
            if (settingData == null || settingData.ChemContainerSetting == null || settingData.ChemContainerSetting.ContainerSettings == null)
                return false;
            var index = settingData.ChemContainerSetting.ContainerSettings.FindIndex((item) => item.Guid == guid);
            if (index >= 0)
            {
                return settingData.ChemContainerSetting.ContainerSettings[index].ShowState;
            }
            return false;
        }

        /// <summary>
        /// Reports whether any entry carries this Guid, regardless of its show flag; an empty guid
        /// or missing data gives false.
        /// </summary>
        public override bool IsContainsID(string guid)
        {
            if (string.IsNullOrEmpty(guid))
                return false;
            if (settingData == null || settingData.ChemContainerSetting == null || settingData.ChemContainerSetting.ContainerSettings == null)
                return false;

            var index = settingData.ChemContainerSetting.ContainerSettings.FindIndex((item) => item.Guid == guid);
            if (index >= 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Adds a listener for dirty notifications; adding the same delegate twice makes it run
        /// twice per change, and each UnRegisterStateChange call removes one occurrence.
        /// </summary>
        public void RegisterStateChange(Action<bool> action)
        {
            stateChangeAction += action;
        }

        public void UnRegisterStateChange(Action<bool> action)
        {
            stateChangeAction -= action;
        }

        /// <summary>
        /// Required by IRedStateNode; this class ignores incoming state and only reports outward
        /// through InvokeStateChange.
        /// </summary>
        public void NotifyStateChanged(bool isRed)
        {
        }

        /// <summary>
        /// Raises the dirty callback; every caller in this class passes the default of true.
        /// </summary>
        protected void InvokeStateChange(bool isDirty = true)
        {
            stateChangeAction?.Invoke(isDirty);
        }
    }
}

/*
 * Holds the V1.0 teaching-info model: the source model record plus item wrappers built from a
 * separate list of item records. It also acts as a state node that reports changes to registered
 * listeners. SetData rebuilds the items, skipping nulls and setting this model as each item's
 * Owner. Adding, removing, renaming and clearing items all raise the state-change callback with
 * true, as does an owned item's title edit through NotifyDataDirty. Refresh and Pack pass through
 * to every item, so each item rewrites its own content data; the item list itself is not written
 * into srcData here.
 */
using System;
using System.Collections.Generic;

using RalvoRo.PlayerCore.RedSys;

using LabDataConvert;
using LabModel_2_0_0;

namespace RalvoRo.PlayerCore.Courseware
{
    internal class ConcreteTeachInfoModelV10 : CourseTeachInfoModelV10, IRedStateNode
    {
        public ConcreteTeachInfoModelV10(TeachInfoModel teachInfoModel, List<LabParticleIntroduceData> itemDatas)
        {
            SetData(teachInfoModel, itemDatas);
        }

        public void SetData(TeachInfoModel teachInfoModel, List<LabParticleIntroduceData> itemDatas)
        {
            srcData = teachInfoModel;
            teachItemDatas.Clear();
            if (itemDatas == null)
                return;

            foreach (var itemData in itemDatas)
            {
                if (itemData == null)
                    continue;
                var item = new ConcreteTeachInfoItemV10(itemData) { Owner = this };
                teachItemDatas.Add(item);
            }
        }

        public override string Version => "1.0.0";

        public override IEnumerable<CourseTeachInfoItemV10> TeachItemDatas { get { return teachItemDatas; } }

        /// <summary>
        /// Linear search that returns the first item whose Title matches exactly. A null or empty
        /// title returns null.
        /// </summary>
        public override CourseTeachInfoItemV10 GetTeachItemData(string title)
        {
            if (string.IsNullOrEmpty(title))
                return null;

            if (teachItemDatas == null)
                return null;

            foreach (var itemData in teachItemDatas)
            {
                if (itemData.Title == title)
                    return (itemData);
            }

            return null;
        }

        /// <summary>
        /// Adding the same instance twice is ignored without notification. This method does not set
        /// the item's Owner, unlike SetData.
        /// </summary>
        public override void AddTeachInfo(CourseTeachInfoItemV10 info)
        {
            if (info == null || teachItemDatas.Contains(info))
                return;

            teachItemDatas.Add(info);
            InvokeStateChange();
        }

        public override bool RemoveTeachInfo(CourseTeachInfoItemV10 info)
        {
            bool ret = teachItemDatas.Remove(info);
            if (ret) {
                InvokeStateChange();
            }

            return ret;
        }

        /// <summary>
        /// Removes only the first item with a matching title. Refresh then runs so the remaining
        /// items rewrite their content data before listeners are told.
        /// </summary>
        public override bool RemoveTeachInfo(string title)
        {
            if (string.IsNullOrEmpty(title))
                return false;

            for (int ii = 0; ii < teachItemDatas.Count; ii++)
            {
                var itemData = teachItemDatas[ii];
                if (itemData.Title == title)
                {
                    teachItemDatas.RemoveAt(ii);

                    Refresh();
                    InvokeStateChange();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Renames only the first match. Nothing is notified when either title is empty, when the
        /// titles are equal, or when no item matches. The item's Title setter also calls
        /// NotifyDataDirty, which reaches InvokeStateChange when the item's Owner is this model, so
        /// listeners can run twice for one rename.
        /// </summary>
        public override void UpdateTeachInfoTitle(string oldTitle, string newTitle)
        {
            if (string.IsNullOrEmpty(oldTitle) || string.IsNullOrEmpty(newTitle))
                return;

            if (oldTitle == newTitle)
                return;

            for (int ii = 0; ii < teachItemDatas.Count; ii++)
            {
                var itemData = teachItemDatas[ii];
                if (itemData.Title == oldTitle)
                {
                    itemData.Title = newTitle;
                    InvokeStateChange();
                    return;
                }
            }
        }

        /// <summary>
        /// Always returns true. The Refresh call has no items left to visit.
        /// </summary>
        public override bool Clear()
        {
            teachItemDatas.Clear();
            Refresh();
            InvokeStateChange();
            return true;
        }


        /// <summary>
        /// Uses delegate combination: registering a handler twice makes it run twice per change,
        /// and each UnRegister removes one copy.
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
        /// IRedStateNode member; incoming state is ignored here.
        /// </summary>
        public void NotifyStateChanged(bool isRed)
        {
        }


        /// <summary>
        /// With no listeners registered, raising a change does nothing.
        /// </summary>
        protected void InvokeStateChange(bool isDirty=true)
        {
            stateChangeAction?.Invoke(isDirty);
        }

        internal override void Refresh()
        {
            if (TeachItemDatas == null)
                return;
            foreach (var itemData in TeachItemDatas) {
                itemData.Refresh();
            }
        }

        internal override void Pack()
        {
            if (TeachItemDatas == null)
                return;
            foreach (var itemData in TeachItemDatas) {
                itemData.Pack();
            }
        }

        internal override void NotifyDataDirty()
        {
            InvokeStateChange();
        }

        internal override TeachInfoModel SrcData => srcData;

        protected TeachInfoModel srcData;

        

        private Action<bool> stateChangeAction;
        
        protected readonly List<CourseTeachInfoItemV10> teachItemDatas = new();
    }
}

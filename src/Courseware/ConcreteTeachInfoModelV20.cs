/*
 * Holds the V2.0 teaching-info model, wrapping each record in listTeachInfoData as an item and
 * reporting edits to registered state-change listeners. Items are keyed by title when added:
 * AddTeachInfo and UpdateTeachInfo replace an item with the same title or append a new one, then
 * make this model its Owner. Unlike the V1.0 model, Refresh writes back the whole tree. It
 * refreshes each item so its contents are copied into its record, then rebuilds listTeachInfoData
 * from the items' SrcData in list order. Pack only passes through to the items.
 */
using System;
using System.Collections.Generic;

using RalvoRo.PlayerCore.RedSys;

using LabDataConvert;
using LabModel_2_0_0;

namespace RalvoRo.PlayerCore.Courseware
{
    internal class ConcreteTeachInfoModelV20 : CourseTeachInfoModelV20, IRedStateNode
    {
        public ConcreteTeachInfoModelV20(TeachInfoModel teachInfoModel)
        {
            SetData(teachInfoModel);
        }

        public void SetData(TeachInfoModel teachInfoModel)
        {
            srcData = teachInfoModel;
            teachItemDatas.Clear();
            if (teachInfoModel == null || teachInfoModel.listTeachInfoData == null)
                return;

            foreach (var itemData in teachInfoModel.listTeachInfoData)
            {
                if (itemData == null)
                    continue;
                var item = new ConcreteTeachInfoItemV20(itemData) { Owner = this };
                teachItemDatas.Add(item);
            }
        }

        public override void AddTeachInfo(CourseTeachInfoItemV20 info)
        {
            UpdateTeachInfo(info);
        }

        /// <summary>
        /// Replaces the first item with an equal title, or appends when none matches. For example,
        /// items titled A and B plus an incoming B yield A followed by the new B in the old B's
        /// slot. Listeners are notified in both cases.
        /// </summary>
        public override void UpdateTeachInfo(CourseTeachInfoItemV20 info)
        {
            if (info == null)
                return;

            var index = teachItemDatas.FindIndex(item => item.Title == info.Title);
            if (index >= 0)
                teachItemDatas[index] = info;
            else
                teachItemDatas.Add(info);
            info.Owner = this;
            InvokeStateChange();
        }

        public override bool RemoveTeachInfo(CourseTeachInfoItemV20 info)
        {
            bool ret = teachItemDatas.Remove(info);
            if (ret) {
                InvokeStateChange();
            }

            return ret;
        }

        /// <summary>
        /// After removing the first item with a matching title, Refresh rebuilds listTeachInfoData,
        /// so the source model drops that record at once. Removing by instance does not call
        /// Refresh, so the record stays in listTeachInfoData until the next Refresh.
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
                    // The item's Title setter also reports dirty through its Owner, so one rename
                    // can notify listeners twice.
                    itemData.Title = newTitle;
                    InvokeStateChange();
                    return;
                }
            }
        }

        /// <summary>
        /// Always returns true. The Refresh call leaves listTeachInfoData empty because no items
        /// remain.
        /// </summary>
        public override bool Clear()
        {
            teachItemDatas.Clear();
            Refresh();
            InvokeStateChange();
            return true;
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
        /// IRedStateNode member; incoming state is ignored here.
        /// </summary>
        public void NotifyStateChanged(bool isRed)
        {
        }


        /// <summary>
        /// Every caller here passes no argument, so listeners always receive true.
        /// </summary>
        protected void InvokeStateChange(bool isDirty=true)
        {
            stateChangeAction?.Invoke(isDirty);
        }

        internal override void NotifyDataDirty()
        {
            InvokeStateChange();
        }

        public override string Version => "2.0.0";

        public override IEnumerable<CourseTeachInfoItemV20> TeachItemDatas { get { return teachItemDatas; } }

        public override int TeachItemDatasCount { get { return teachItemDatas.Count; } }

        internal override void Refresh()
        {
            // 无集合时，初始化集合为默认0个集合
            if (TeachItemDatas == null)
            {
                srcData.listTeachInfoData = new List<TeachInfoData>(0);
                return;
            }

            // 映射
            srcData.listTeachInfoData = new List<TeachInfoData>(teachItemDatas.Count);
            // The list is sized to the item count, and item x's record lands at index x. Each
            // item's Refresh runs first so its record carries its current contents.
            for (int x = 0; x < teachItemDatas.Count; x++)
            {
                var teachInfoItem = teachItemDatas[x];
                teachInfoItem.Refresh();
                srcData.listTeachInfoData.Add(teachInfoItem.SrcData);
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

        internal override TeachInfoModel SrcData => srcData;

        protected TeachInfoModel srcData;

        private Action<bool> stateChangeAction;
        
        protected List<CourseTeachInfoItemV20> teachItemDatas = new();
    }
}

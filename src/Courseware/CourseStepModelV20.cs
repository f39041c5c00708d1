/*
 * Holds the ordered step list of a version 2.0.0 course and, as an IRedStateNode, raises a change
 * event when the list or one of its steps changes. Either SetData overload rebuilds the list from
 * source records, skipping nulls and making this model each item's owner, without raising the
 * event. AddStep, RemoveStep and item dirty notices all go through InvokeStateChange, which calls
 * the registered handlers with true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LabModel_2_0_0;
using LabStepComponent.Model;
using LabStepComponent;
using RalvoRo.PlayerCore.RedSys;

namespace RalvoRo.PlayerCore.Courseware
{
    internal class CourseStepModelV20 : CourseStepModel, IRedStateNode
    {
        /// <summary>
        /// This is the live list that StepItemDatas returns directly rather than as a copy.
        /// </summary>
        protected List<CourseStepItem> stepItemDatas = new List<CourseStepItem>();
        private Action<bool> stateChangeAction;

        public CourseStepModelV20(StepsDataModel stepDataModel)
        {
            this.SetData(stepDataModel);
        }

        public CourseStepModelV20(IEnumerable<LabStepData> stepRuleDatas)
        {
            this.SetData(stepRuleDatas);
        }
        public void SetData(StepsDataModel stepDataModel)
        {
            this.stepItemDatas.Clear();
            if (stepDataModel == null || stepDataModel.listStepData == null)
                return;

            foreach (var src in stepDataModel.listStepData)
            {
                if (src == null)
                    continue;

                var item = new CourseStepItemV20(src);
                item.Owner = this;
                this.stepItemDatas.Add(item);
            }
        }

        public void SetData(IEnumerable<LabStepData> srcStepDatas)
        {
            this.stepItemDatas.Clear();
            if (srcStepDatas == null)
                return;

            foreach (var stepData in srcStepDatas)
            {
                if (stepData == null)
                    continue;

                var item = new CourseStepItemV20(stepData);
                item.Owner = this;
                this.stepItemDatas.Add(item);
            }
        }

        public override int StepItemCount
        {
            get { return this.stepItemDatas.Count; }
        }

        public override void AddStep(CourseStepItem step)
        {
            // Null and an item already in the list are ignored with no event; the added item's
            // Owner is left as it is.
            if (step == null)
                return;
            if (this.stepItemDatas.Contains(step))
                return;

            this.stepItemDatas.Add(step);
            this.InvokeStateChange();
        }

        public override bool RemoveStep(CourseStepItem step)
        {
            // The event fires only when the item was actually found and removed.
            var removed = this.stepItemDatas.Remove(step);
            if (removed)
                this.InvokeStateChange();
            return removed;
        }

        public void RegisterStateChange(Action<bool> action)
        {
            // Handlers are combined into one multicast delegate, so registering the same handler
            // twice makes it run twice per change.
            this.stateChangeAction += action;
        }

        public void UnRegisterStateChange(Action<bool> action)
        {
            this.stateChangeAction -= action;
        }

        public void NotifyStateChanged(bool isRed)
        {
        }

        protected void InvokeStateChange(bool isDirty = true)
        {
            this.stateChangeAction?.Invoke(isDirty);
        }

        internal override void NotifyDataDirty()
        {
            this.InvokeStateChange();
        }

        public override string Version
        {
            get { return "2.0.0"; }
        }

        public override IEnumerable<CourseStepItem> StepItemDatas
        {
            get { return this.stepItemDatas; }
        }
    }
}

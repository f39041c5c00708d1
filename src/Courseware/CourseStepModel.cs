/*
 * Declares an abstract list of course steps and the step item type it holds, with each item
 * keeping an internal back-reference to its owning model; implementations handle adding, removing
 * and dirty notification.
 */
using System.Collections.Generic;

namespace RalvoRo.PlayerCore.Courseware
{
    public abstract class CourseStepModel
    {
        public abstract string Version { get; }
        public abstract int StepItemCount { get; }
        public abstract IEnumerable<CourseStepItem> StepItemDatas { get; }
        public abstract void AddStep(CourseStepItem step);
        public abstract bool RemoveStep(CourseStepItem step);

        protected CourseStepModel() { }

        internal abstract void NotifyDataDirty();
    }

    public abstract class CourseStepItem
    {

        public abstract string Title { get; }
        public abstract string Content { get; }
        public abstract string Description { get; }
        public abstract string Summary { get; }

        public abstract string Image { get; }

        public abstract string ModelName { get; }


        /// <summary>
        /// The setter is internal, so only code in this assembly can attach an item to a model.
        /// </summary>
        internal abstract CourseStepModel Owner { get; set; }

        protected CourseStepItem() {}

    }
}

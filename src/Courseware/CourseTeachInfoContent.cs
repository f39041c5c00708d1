/*
 * Declares the abstract public surface for teaching info in two formats. V1.0 items expose
 * grouped, read-only content, and V2.0 items expose an editable flat list. Contents point back to
 * their item, and items to their model, through internal Owner properties. An item's
 * NotifyDataDirty forwards to its model. The static Create methods return concrete V2.0 objects
 * around fresh empty records.
 */
using System.Collections.Generic;

using LabDataConvert;
using LabModel_2_0_0;

// 授课信息
namespace RalvoRo.PlayerCore.Courseware
{
    public abstract class CourseTeachInfoContent
    {
        public abstract string ContentText {get;set;}

        internal abstract CourseTeachInfoItem Owner { get; set;}
    }

    public abstract class CourseTeachInfoContentV10 : CourseTeachInfoContent
    {
        public abstract TeachInfoContentType ContentType { get; } // 旧控件
        public abstract Transform2DInfo ContentTransInfo { get; }

        internal abstract LabContentData SrcData { get; }

    }

    public abstract class CourseTeachInfoContentV20 : CourseTeachInfoContent
    {
        /// <summary>
        /// The new content has no Owner until it is passed to an item's AddInfoContent.
        /// </summary>
        public static CourseTeachInfoContentV20 Create()
        {
            return new ConcreteTeachInfoContentV20(new TeachInfoContentData());
        }

        public abstract Dictionary<string, string> FormulaDict { get; }
        internal abstract TeachInfoContentData SrcData { get; }

    }

    public abstract class CourseTeachInfoItem
    {
        public abstract string Title { get; set; }

        internal abstract CourseTeachInfoModel Owner { get; set; }


        /// <summary>
        /// Called from concrete Title setters. An unowned item, such as a new one from
        /// CourseTeachInfoItemV20.Create, changes without notifying anyone.
        /// </summary>
        internal void NotifyDataDirty()
        {
            if (Owner == null)
                return;
            Owner.NotifyDataDirty();
        }
    }

    public abstract class CourseTeachInfoItemV10 : CourseTeachInfoItem
    {
        public abstract int OrderIndex { get; }

        public abstract int ContentCount { get; }

        public abstract IEnumerable<CourseTeachInfoContentV10> GetContentList(int index);


        internal abstract void Refresh();
        internal abstract void Pack();
    }

    public abstract class CourseTeachInfoItemV20 : CourseTeachInfoItem
    {
        public abstract IEnumerable<CourseTeachInfoContentV20> ContentList { get; }
        public abstract int ContentCount { get; }
        public abstract bool IsEmptyItem { get; }

        public abstract CourseTeachInfoContentV20 GetInfoContent(int index);

        public abstract void AddInfoContent(CourseTeachInfoContentV20 content);
        public abstract void UpdateInfoContent(CourseTeachInfoContentV20 content);
        public abstract bool RemoveInfoContent(CourseTeachInfoContentV20 content);


        internal abstract TeachInfoData SrcData { get; }

        internal abstract void Refresh();
        internal abstract void Pack();

        /// <summary>
        /// The new item has no Owner until a model's AddTeachInfo or UpdateTeachInfo assigns it.
        /// </summary>
        public static CourseTeachInfoItemV20 Create()
        {
            return new ConcreteTeachInfoItemV20(new TeachInfoData());
        }
    }

}

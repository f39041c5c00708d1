/*
 * Wraps one V2.0 teaching-info record as a flat, ordered list of content wrappers that can be
 * queried, added to and removed from. SetSourceData rebuilds the list from the record's contents,
 * skipping nulls and making this item each wrapper's Owner. Edits change only the wrapper list
 * until Refresh copies each wrapper's SrcData back into the record's contents in list order. Title
 * changes are written straight into the record and reported dirty to the owning model.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using LabModel_2_0_0;

namespace RalvoRo.PlayerCore.Courseware
{
    internal class ConcreteTeachInfoItemV20 : CourseTeachInfoItemV20
    {
        protected TeachInfoData srcData;

        internal override TeachInfoData SrcData { get { return srcData; } }

        internal override CourseTeachInfoModel Owner {get;set;}

        public ConcreteTeachInfoItemV20(TeachInfoData itemData)
        {
            SetSourceData(itemData);
        }

        public void SetSourceData(TeachInfoData itemData)
        {
            srcData = itemData;
            teachInfoContents.Clear();

            if (srcData == null || srcData.contents == null)
                return;

            foreach(var content in srcData.contents)
            {
                if (content == null)
                    continue;
                var truContent = new ConcreteTeachInfoContentV20(content) { Owner = this };
                teachInfoContents.Add(truContent);
            }
        }
        public override string Title
        {
            get
            {
                return srcData.title;
            }
            set
            {
                srcData.title = value;
                NotifyDataDirty();
            }
        }

        public override IEnumerable<CourseTeachInfoContentV20> ContentList { get { return teachInfoContents; } }

        public override int ContentCount { get { return teachInfoContents.Count; } }

        /// <summary>
        /// Gives true when there are no contents, or when every content has empty text and no
        /// formula entries. For example, two contents with "" text and empty FormulaDict give true,
        /// while either one holding a formula gives false.
        /// </summary>
        public override bool IsEmptyItem
        {
            get
            {
                if (teachInfoContents == null || teachInfoContents.Count< 1)
                    return true;

                foreach(var tempContent in teachInfoContents)
                {
                    if ( !string.IsNullOrEmpty( tempContent.ContentText )
                        || tempContent.FormulaDict.Count > 0)
                        return false;
                }
                return true;
            }
        }

        public override void AddInfoContent(CourseTeachInfoContentV20 content)
        {
            // Duplicates are detected by reference and ignored. Owner is reassigned only for a
            // content that is actually appended.
            if (content == null || teachInfoContents.Contains(content))
                return;
            content.Owner = this;
            teachInfoContents.Add(content);
        }

        public override void UpdateInfoContent(CourseTeachInfoContentV20 content)
        {
            if (content == null)
                return;
            // A content already in the list needs nothing, because the wrapper is held by
            // reference. A content not in the list is appended through AddInfoContent, which also
            // sets its Owner.
            if (!teachInfoContents.Contains(content))
                AddInfoContent(content);
        }

        public override bool RemoveInfoContent(CourseTeachInfoContentV20 content)
        {
            // Returns false when the content was not in the list. The removed content's Owner is
            // left as it was.
            return teachInfoContents.Remove(content);
        }


        public override CourseTeachInfoContentV20 GetInfoContent(int index)
        {
            if (index < 0 || index >= teachInfoContents.Count)
                return null;

            return teachInfoContents[index];
        }

        internal override void Refresh()
        {
            // 无集合时，初始化集合为默认0个集合
            if (teachInfoContents == null)
            {
                srcData.contents = new List<TeachInfoContentData>();
                return;
            }

            // 映射
            srcData.contents = new List<TeachInfoContentData>(teachInfoContents.Count);
            // After this loop the record's contents follow the wrapper list's order. Additions and
            // removals reach the record only here.
            for (int x = 0; x < teachInfoContents.Count; x++)
            {
                var teachInfoContent = teachInfoContents[x];
                srcData.contents.Add(teachInfoContent.SrcData);
            }
        }

        internal override void Pack()
        {
        }

        protected List<CourseTeachInfoContentV20> teachInfoContents = new();
    }

}

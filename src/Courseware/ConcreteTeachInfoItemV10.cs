/*
 * Wraps one V1.0 teaching-info item record as a two-level list of content wrappers built from its
 * nested content data. SetSourceData rebuilds that list and makes this item each wrapper's Owner.
 * Title edits go straight into the record and are reported dirty through the owning model. Refresh
 * writes the wrappers' SrcData back into the record's ContentDataList.
 */
using System;
using System.Collections.Generic;

using RalvoRo.PlayerCore;
using LabDataConvert;
using LabModel_2_0_0;

namespace RalvoRo.PlayerCore.Courseware
{
    internal class ConcreteTeachInfoItemV10 : CourseTeachInfoItemV10
    {
        internal override CourseTeachInfoModel Owner {get; set;}

        public ConcreteTeachInfoItemV10(LabParticleIntroduceData teachItemData)
        {
            SetSourceData(teachItemData);
        }

        /// <summary>
        /// Clears and rebuilds every time. A null record or null ContentDataList leaves zero
        /// groups. Null inner lists are skipped, so group indexes can shift: data [[a], null,
        /// [b,c]] gives two groups, with [b,c] at index 1.
        /// </summary>
        public void SetSourceData(LabParticleIntroduceData teachItemData)
        {
            this.teachItemData = teachItemData;
            teachItemContents.Clear();

            if (teachItemData == null || teachItemData.ContentDataList== null)
                return;

            foreach(var contentList in teachItemData.ContentDataList)
            {
                if (contentList == null)
                    continue;
                List<CourseTeachInfoContentV10> truContentList = new();
                teachItemContents.Add(truContentList);
                foreach(var contentData in contentList)
                {
                    var content = new ConcreteTeachInfoContentV10(contentData) { Owner = this };
                    truContentList.Add(content);
                }
            }
        }


        public override string Title
        {
            get
            {
                return teachItemData.Title;
            }
            set
            {
                // The record is updated before NotifyDataDirty, so listeners that are notified
                // already read the new title.
                teachItemData.Title = value;
                NotifyDataDirty();
            }
        }

        public override int OrderIndex { get { return teachItemData.orderIndex; } }


        public override int ContentCount { get { return teachItemContents.Count; } }

        /// <summary>
        /// An index outside 0 to ContentCount - 1 returns null instead of throwing.
        /// </summary>
        public override IEnumerable<CourseTeachInfoContentV10> GetContentList(int index)
        {
            if (index < 0 || index >= teachItemContents.Count)
                return null;

            return teachItemContents[index];
        }

        internal override void Refresh()
        {
            // 无集合时，初始化集合为默认0个集合
            if (teachItemContents == null)
            {
                teachItemData.ContentDataList= new List<List<LabContentData>>();
                return;
            }

            // 映射
            teachItemData.ContentDataList= new List<List<LabContentData>>(teachItemContents.Count);
            // Builds a fresh list whose group order and item order match the wrappers, so after
            // this runs the record holds exactly the content objects the wrappers point at.
            for (int x = 0; x < teachItemContents.Count; x++)
            {
                var tempTruContentList = teachItemContents[x];
                teachItemData.ContentDataList.Add(new List<LabContentData>(tempTruContentList.Count));

                // 逻辑控件集合映射
                for (int y = 0; y < tempTruContentList.Count; y++)
                {
                    var tempContent = tempTruContentList[y];
                    teachItemData.ContentDataList[x].Add(tempContent.SrcData);
                }
            }
        }

        internal override void Pack()
        {
        }


        protected LabParticleIntroduceData teachItemData;

        protected List<List<CourseTeachInfoContentV10>> teachItemContents = new();
    }
}

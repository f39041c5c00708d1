/*
 * Wraps a TeachInfoContentData record as CourseTeachInfoContentV20, exposing its content text and
 * formula table and reporting text edits to the owning CourseTeachInfoItem.
 */
using System.Collections.Generic;
using LabModel_2_0_0;

namespace RalvoRo.PlayerCore.Courseware
{
    internal class ConcreteTeachInfoContentV20 : CourseTeachInfoContentV20
    {
        protected TeachInfoContentData srcData;

        internal override TeachInfoContentData SrcData
        {
            get
            {
                return this.srcData;
            }
        }

        internal override CourseTeachInfoItem Owner { get; set; }

        public ConcreteTeachInfoContentV20(TeachInfoContentData itemContent)
        {
            this.SetSourceData(itemContent);
        }

        public void SetSourceData(TeachInfoContentData itemContent)
        {
            this.srcData = itemContent;
        }

        public override string ContentText
        {
            get { return this.srcData.content; }

            set
            {
                // The new text is written into the source record itself, then the owner is told,
                // if one is set.
                this.srcData.content = value;
                this.NotifyDataDirty();
            }
        }

        public override Dictionary<string, string> FormulaDict
        {
            // Returns the record's own dictionary, so changes made through it are not reported as
            // dirty.
            get { return this.srcData.formulaDict; }
        }

        private void NotifyDataDirty()
        {
            if (this.Owner == null)
                return;

            this.Owner.NotifyDataDirty();
        }
    }
}

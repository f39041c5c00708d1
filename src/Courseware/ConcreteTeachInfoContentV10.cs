/*
 * Wraps a LabContentData record as CourseTeachInfoContentV10, reading and writing its fields in
 * place. A change to the text is reported to the owning CourseTeachInfoItem.
 */
using LabDataConvert;

namespace RalvoRo.PlayerCore.Courseware
{
    internal class ConcreteTeachInfoContentV10 : CourseTeachInfoContentV10
    {
        protected LabContentData srcData;

        internal override LabContentData SrcData
        {
            get
            {
                return this.srcData;
            }
        }

        internal override CourseTeachInfoItem Owner { get; set; }

        public ConcreteTeachInfoContentV10(LabContentData itemContent)
        {
            this.SetSourceData(itemContent);
        }

        public void SetSourceData(LabContentData itemContent)
        {
            this.srcData = itemContent;
        }

        public override string ContentText
        {
            get { return this.srcData.ContentText; }

            set
            {
                this.srcData.ContentText = value;
                // Editing the text marks the owning item dirty; with no Owner set the edit is
                // still kept but nobody is told.
                this.NotifyDataDirty();
            }
        }

        public override TeachInfoContentType ContentType
        {
            // The raw type field is cast straight to the enum, with no range check, so any stored
            // number passes through.
            get { return (TeachInfoContentType)this.srcData.type; }
        }

        public override Transform2DInfo ContentTransInfo
        {
            get { return this.srcData.transform2D; }
        }
        private void NotifyDataDirty()
        {
            if (this.Owner == null)
                return;

            this.Owner.NotifyDataDirty();
        }
    }
}

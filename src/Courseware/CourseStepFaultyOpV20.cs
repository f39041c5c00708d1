/*
 * Exposes one FaultyOperationData through the CourseStepFaultyOp model. Each property reads and
 * writes the matching field directly, with no change tracking or checks, so edits show in the
 * shared data object at once. Several properties map to fields with different names.
 */
using LabStepComponent.Model;

namespace RalvoRo.PlayerCore.Courseware
{
    internal class CourseStepFaultyOpV20 : CourseStepFaultyOp
    {
        internal readonly FaultyOperationData sourceData;
        public CourseStepFaultyOpV20(FaultyOperationData sourceData )
        {
            this.sourceData = sourceData;
        }
        
        public override string Id
        {
            get => sourceData.Id;
            set => sourceData.Id = value;
        }

        public override string Title
        {
            get => sourceData.Title;
            set => sourceData.Title = value;
        }

        public override string ErrorAnalysis
        {
            // Maps to the field ErrorAnaly.
            get => sourceData.ErrorAnaly;
            set => sourceData.ErrorAnaly = value;
        }

        public override int Priority
        {
            get => sourceData.Priority;
            set => sourceData.Priority = value;
        }

        public override string ErrorHint
        {
            // Maps to the field ErrorPrompt.
            get => sourceData.ErrorPrompt;
            set => sourceData.ErrorPrompt = value;
        }

        public override string CorrectHint
        {
            // Maps to the field CorrectPrompt.
            get => sourceData.CorrectPrompt;
            set => sourceData.CorrectPrompt = value;
        }

        public override string SketchMap
        {
            // Maps to the field SkatchMap.
            get => sourceData.SkatchMap;
            set => sourceData.SkatchMap = value;
        }

        public override int Score
        {
            get => sourceData.Score;
            set => sourceData.Score = value;
        }
    }
}

/*
 * Presents one course step from either a StepData record or a LabStepData step rule behind the
 * CourseStepItem interface. Only one source is held at a time: each SetData overload stores its
 * record and clears the other field. Every getter checks stepRuleData first and falls back to
 * stepData. Title and Content turn ordinary spaces into no-break spaces, while the other getters
 * pass values through, at most trimmed to a file name.
 */
using System.IO;
using LabModel_2_0_0;
using LabStepComponent.Model;
using RalvoRo.LabFramework;

namespace RalvoRo.PlayerCore.Courseware
{
    internal class CourseStepItemV20 : CourseStepItem
    {
        protected StepData stepData;
        protected LabStepData stepRuleData;

        /// <summary>
        /// Set by CourseStepModelV20 when it wraps a record; dirty notices are passed to it.
        /// </summary>
        internal override CourseStepModel Owner { get; set; }

        public CourseStepItemV20(StepData stepSrcData)
        {
            this.SetData(stepSrcData);
        }

        public CourseStepItemV20(LabStepData stepRuleSrcData)
        {
            this.SetData(stepRuleSrcData);
        }

        public void SetData(StepData stepData)
        {
            this.stepData = stepData;
            // Clearing the rule field makes every getter read from stepData from now on.
            this.stepRuleData = null;
        }

        public void SetData(LabStepData stepRuleData)
        {
            this.stepData = null;
            this.stepRuleData = stepRuleData;
        }

        public override string Title
        {
            get
            {
                if (this.stepRuleData != null)
                {
                    if (string.IsNullOrEmpty(this.stepRuleData.StepTitle))
                        return string.Empty;
                    else
                    {
                        // Special characters are replaced first, then each space becomes U+00A0. A
                        // title "Heat the tube" with no special characters therefore comes back
                        // with both spaces as no-break spaces, so text layout will not break the
                        // line there.
                        var title = NDUtil.TitleReplaceSpecialCharacters(this.stepRuleData.StepTitle);
                        if (title.Contains(" "))
                        {
                            title = title.Replace(" ", "\u00A0");
                        }
                        return title;
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(this.stepData.title))
                        return string.Empty;
                    else
                    {
                        var title = NDUtil.TitleReplaceSpecialCharacters(this.stepData.title);
                        if (title.Contains(" "))
                        {
                            title = title.Replace(" ", "\u00A0");
                        }
                        return title;
                    }
                }
            }
        }

        public override string Content
        {
            get
            {
                if (this.stepRuleData != null)
                {
                    if (string.IsNullOrEmpty(this.stepRuleData.StepContent))
                        return string.Empty;
                    else
                    {
                        // Unlike Title, content gets no special-character replacement; only spaces
                        // become no-break spaces, and null or empty content yields an empty
                        // string.
                        if (this.stepRuleData.StepContent.Contains(" "))
                        {
                            return this.stepRuleData.StepContent.Replace(" ", "\u00A0");
                        }
                        else
                        {
                            return this.stepRuleData.StepContent;
                        }
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(this.stepData.content))
                        return string.Empty;
                    else
                    {
                        if (this.stepData.content.Contains(" "))
                        {
                            return this.stepData.content.Replace(" ", "\u00A0");
                        }
                        else
                        {
                            return this.stepData.content;
                        }
                    }
                }
            }
        }

        public override string Description
        {
            get
            {
                // For a step rule this returns StepContent, the same source that Content reads,
                // but without the space replacement.
                return this.stepRuleData != null ? this.stepRuleData.StepContent : this.stepData.description;
            }
        }

        public override string Summary
        {
            get
            {
                return this.stepRuleData != null ? this.stepRuleData.StepSummary : this.stepData.summary;
            }
        }

        public override string Image
        {
            get
            {
                if (this.stepRuleData != null)
                {
                    // Only the first sketch map is used, reduced to its file name:
                    // "maps/step1.png" yields "step1.png". A null or empty list, or an empty first
                    // entry, yields an empty string.
                    if (this.stepRuleData.SketchMaps != null &&
                        this.stepRuleData.SketchMaps.Count > 0 &&
                        !string.IsNullOrEmpty(this.stepRuleData.SketchMaps[0]))
                        return Path.GetFileName(this.stepRuleData.SketchMaps[0]);
                    else
                        return string.Empty;
                }
                else
                {
                    // The plain step record's image is returned as stored, with no file-name
                    // trimming.
                    return this.stepData.image;
                }
            }
        }

        public override string ModelName
        {
            get
            {
                // Path.GetFileName keeps only the last path segment, so "Prefabs/beaker" yields
                // "beaker"; the plain record's modelName is returned unchanged.
                return this.stepRuleData != null ? Path.GetFileName(this.stepRuleData.StepPrefabName) : this.stepData.modelName;
            }
        }

        /// <summary>
        /// Passes a dirty notice up to the owning step model, which raises its state-change event;
        /// nothing happens when no owner is set.
        /// </summary>
        private void NotifyDataDirty()
        {
            if (this.Owner == null)
                return;
            this.Owner.NotifyDataDirty();
        }
    }
}

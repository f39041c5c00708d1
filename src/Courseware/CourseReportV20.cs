/*
 * Wraps loaded report data so it can be edited through the abstract course-report model. A report
 * wrapper builds one question wrapper per QuestionData, and each question wrapper builds one
 * answer wrapper per AnswerData. Scalar property setters write straight into the shared data
 * objects, but added or removed questions and answers live only in wrapper lists until Flush
 * copies them back into the data arrays. Dirty state combines a latched flag, a snapshot string of
 * each list's count and element hash codes, and the children's own IsDirty. Call Flush on the
 * report before ToJson, or list changes are lost.
 */
using System.Text;
using LabStepComponent.Model;
using Newtonsoft.Json;

namespace RalvoRo.PlayerCore.Courseware
{
    internal class CourseReportQuestionV20 : CourseReportQuestion
    {
        /// <summary>
        /// Shared with the caller, not copied: property setters below mutate this object directly,
        /// and Flush replaces its Answers array.
        /// </summary>
        internal readonly QuestionData questionData;

        /// <summary>
        /// Working copy of the answers; AddAnswer and ClearAnswers change only this list, not
        /// questionData.Answers.
        /// </summary>
        private readonly System.Collections.Generic.List<CourseReportAnswer> answers;
        /// <summary>
        /// Baseline from GetAnswerRecord, compared in IsDirty to detect list changes that bypass
        /// AddAnswer and ClearAnswers.
        /// </summary>
        private string answerRecord;
        private bool isDirty = false;

        public CourseReportQuestionV20(QuestionData questionData)
        {
            this.questionData = questionData;

            if (questionData.Answers != null)
            {
                answers = new System.Collections.Generic.List<CourseReportAnswer>(questionData.Answers.Length);
                foreach (AnswerData answerData in questionData.Answers)
                {
                    answers.Add(new CourseReportAnswerV20(answerData));
                }
            }
            else
            {
                answers = new System.Collections.Generic.List<CourseReportAnswer>(0);
            }

            isDirty = false;
            // Snapshot taken after the list is filled, so a freshly loaded question reads as clean
            // until something changes.
            answerRecord = GetAnswerRecord();
        }

        public override string Id
        {
            get => questionData.Id;
            set
            {
                // Assigning an equal value leaves the question clean; only a real change latches
                // the flag.
                if (questionData.Id != value)
                {
                    questionData.Id = value;
                    isDirty = true;
                }
            }
        }

        public override string Question
        {
            get => questionData.Question;
            set
            {
                if (questionData.Question != value)
                {
                    questionData.Question = value;
                    isDirty = true;
                }
            }
        }

        public override int AnswersCount
        {
            get
            {
                if (answers != null)
                {
                    return answers.Count;
                }

                return 0;
            }
        }

        public override System.Collections.Generic.IEnumerable<CourseReportAnswer> Answers => answers;

        public override void ClearAnswers()
        {
            if (answers != null)
            {
                answers.Clear();
                isDirty = true;
            }
        }

        /// <summary>
        /// Null is ignored and does not mark the question dirty.
        /// </summary>
        public override void AddAnswer(CourseReportAnswer answer)
        {
            if (answer == null)
            {
                return;
            }

            answers.Add(answer);
            isDirty = true;
        }

        public override string RightLabel
        {
            get => questionData.RightLabel;
            set
            {
                if (questionData.RightLabel != value)
                {
                    questionData.RightLabel = value;
                    isDirty = true;
                }
            }
        }

        public override string Analysis
        {
            get => questionData.Analysis;
            set
            {
                if (questionData.Analysis != value)
                {
                    questionData.Analysis = value;
                    isDirty = true;
                }
            }
        }

        public override string SketchMap
        {
            get => questionData.SketchMap;
            set
            {
                if (questionData.SketchMap != value)
                {
                    questionData.SketchMap = value;
                    isDirty = true;
                }
            }
        }

        public override float Score
        {
            get => questionData.Score;
            set
            {
                // Float comparison: assigning NaN always counts as a change, because NaN never
                // equals itself.
                if (questionData.Score != value)
                {
                    questionData.Score = value;
                    isDirty = true;
                }
            }
        }

        public override string AnswerLabel
        {
            get => questionData.AnswerLabel;
            set
            {
                if (questionData.AnswerLabel != value)
                {
                    questionData.AnswerLabel = value;
                    isDirty = true;
                }
            }
        }

        /// <summary>
        /// Checks the cheap latched flag first, then rebuilds the list snapshot, then asks each
        /// answer. A snapshot mismatch is latched into isDirty; a dirty answer is not, so that case
        /// is re-evaluated on every read.
        /// </summary>
        public override bool IsDirty
        {
            get
            {
                if (isDirty)
                {
                    return true;
                }

                var record = GetAnswerRecord();
                if (record != answerRecord)
                {
                    isDirty = true;
                    return true;
                }

                if (Answers != null)
                {
                    foreach (var answer in Answers)
                    {
                        if (answer.IsDirty)
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
            // Setting false re-bases the snapshot and clears each answer's flag, so later reads
            // stay clean until the next edit. Setting true only latches the flag.
            internal set
            {
                isDirty = value;
                if (!isDirty)
                {
                    answerRecord = GetAnswerRecord();
                    if (Answers != null)
                    {
                        foreach (var answer in Answers)
                        {
                            answer.IsDirty = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds questionData.Answers from the wrapper list in list order. Every element must be
        /// a CourseReportAnswerV20, since `as` gives null for any other type and the next line
        /// dereferences it.
        /// </summary>
        internal void Flush()
        {
            questionData.Answers = new AnswerData[answers.Count];
            int index = 0;
            foreach (var answer in Answers)
            {
                var answerV20 = answer as CourseReportAnswerV20;
                questionData.Answers[index] = answerV20.answerData;
                index += 1;
            }
        }

        /// <summary>
        /// Encodes the count and each answer's hash code, e.g. two answers hashing to 11 and 42
        /// give "2#11#42#". A reorder, an addition or a removal changes the string.
        /// </summary>
        private string GetAnswerRecord()
        {
            if (Answers == null)
            {
                return string.Empty;
            }

            var record = new StringBuilder();
            record.Append(answers.Count).Append("#");
            foreach (var answer in answers)
            {
                record.Append(answer.GetHashCode()).Append("#");
            }

            return record.ToString();
        }
    }

    /// <summary>
    /// Top-level wrapper over ReportData, with the same write-through properties, list snapshot and
    /// Flush pattern as the question wrapper.
    /// </summary>
    internal class CourseReportV20 : CourseReport
    {
        internal readonly ReportData reportData;

        private readonly System.Collections.Generic.List<CourseReportQuestion> questions;
        private string questionRecord;
        private bool isDirty = false;

        public CourseReportV20(ReportData reportData)
        {
            this.reportData = reportData;

            if (reportData.Questions != null)
            {
                questions = new System.Collections.Generic.List<CourseReportQuestion>(reportData.Questions.Length);
                foreach (QuestionData questionData in reportData.Questions)
                {
                    questions.Add(new CourseReportQuestionV20(questionData));
                }
            }
            else
            {
                questions = new System.Collections.Generic.List<CourseReportQuestion>(0);
            }

            // Baseline taken after the question wrappers are built, so a new report starts clean.
            questionRecord = GetQuestionRecord();
        }

        public override string Id
        {
            get => reportData.Id;
            set
            {
                if (reportData.Id != value)
                {
                    reportData.Id = value;
                    isDirty = true;
                }
            }
        }

        public override string StepTitle
        {
            get => reportData.StepTitle;
            set
            {
                if (reportData.StepTitle != value)
                {
                    reportData.StepTitle = value;
                    isDirty = true;
                }
            }
        }

        public override string StepTitleID
        {
            get => reportData.StepTitleID;
            set
            {
                if (reportData.StepTitleID != value)
                {
                    reportData.StepTitleID = value;
                    isDirty = true;
                }
            }
        }

        public override System.Collections.Generic.IEnumerable<CourseReportQuestion> Questions => questions;

        public override int QuestionsCount
        {
            get
            {
                if (questions != null)
                {
                    return questions.Count;
                }

                return 0;
            }
        }

        /// <summary>
        /// Marks the report dirty even if the list was already empty.
        /// </summary>
        public override void ClearQuestions()
        {
            if (questions != null)
            {
                questions.Clear();
                isDirty = true;
            }
        }

        /// <summary>
        /// Null questions are skipped without touching the dirty flag.
        /// </summary>
        public override void AddQuestion(CourseReportQuestion question)
        {
            if (question == null)
            {
                return;
            }
            questions.Add(question);
            isDirty = true;
        }


        /// <summary>
        /// Out-of-range indexes return null instead of throwing, e.g. index 3 on a report with
        /// three questions.
        /// </summary>
        public override CourseReportQuestion GetQuestion(int index)
        {
            if (questions == null || index < 0 || index >= questions.Count)
            {
                return null;
            }

            return questions[index];
        }

        /// <summary>
        /// Same three-stage check as the question wrapper. A dirty question makes the report dirty
        /// through question.IsDirty, which in turn looks at that question's answers.
        /// </summary>
        public override bool IsDirty
        {
            get
            {
                if (isDirty)
                {
                    return true;
                }
                var record = GetQuestionRecord();
                if (record != questionRecord)
                {
                    isDirty = true;
                    return true;
                }
                if (Questions != null)
                {
                    foreach (var question in Questions)
                    {
                        if (question.IsDirty)
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
            internal set { }
        }

        /// <summary>
        /// Serializes reportData as it stands. Property edits appear at once, but added or removed
        /// questions and answers appear only after Flush.
        /// </summary>
        public override string ToJson()
        {
            if (reportData == null)
            {
                return string.Empty;
            }

            return JsonConvert.SerializeObject(reportData);
        }

        /// <summary>
        /// Each question's data is stored, then that question flushes its own answers, so one call
        /// brings the whole tree back into reportData. Elements must be CourseReportQuestionV20.
        /// </summary>
        internal void Flush()
        {
            reportData.Questions = new QuestionData[questions.Count];
            int index = 0;
            foreach (var question in questions)
            {
                var questionV20 = question as CourseReportQuestionV20;
                reportData.Questions[index] = questionV20.questionData;
                questionV20.Flush();
                index += 1;
            }
        }

        /// <summary>
        /// Same format as the answer record, e.g. one question hashing to 7 gives "1#7#".
        /// </summary>
        private string GetQuestionRecord()
        {
            if (Questions == null)
            {
                return string.Empty;
            }

            var record = new StringBuilder();
            record.Append(questions.Count).Append("#");
            foreach (var question in Questions)
            {
                record.Append(question.GetHashCode()).Append("#");
            }

            return record.ToString();
        }
    }
}

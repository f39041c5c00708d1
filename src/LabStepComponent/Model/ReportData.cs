/*
 * A report is titled by a step and holds questions; each question holds its options, right label,
 * analysis, picture and score. Question and option arrays start as zero-length arrays, so a new
 * report or question has none rather than null.
 */
namespace LabStepComponent.Model
{
    /// <summary>
    /// 实验报告
    /// </summary>
    public class ReportData
    {
        public string Id;
        public string StepTitle;
        public string StepTitleID;
        public QuestionData[] Questions = new QuestionData[0];
    }

    /// <summary>
    /// 报告问题
    /// </summary>
    public class QuestionData
    {
        public string Id;
        public string Question;
        public string RightLabel;
        // 解析
        public string Analysis;
        public string SketchMap;
        // 旧版本的解析，加载时转到 Analysis
        public string AnswerLabel;
        public float Score;
        public AnswerData[] Answers = new AnswerData[0];
    }

    /// <summary>
    /// 问题选项
    /// </summary>
    public class AnswerData
    {
        public string Label;
        public string Content;
        public string PicPath;
    }
}

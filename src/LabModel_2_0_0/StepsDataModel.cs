/*
 * Holds the steps of a 2.0 scene as a list that starts empty; each StepData carries text fields
 * plus an image and a model name.
 */
using System.Collections.Generic;

namespace LabModel_2_0_0
{
    /// <summary>
    /// 2.0 场景内的实验步骤(无课件规则文件时使用)
    /// </summary>
    public class StepsDataModel
    {
        public List<StepData> listStepData = new List<StepData>();
    }

    public class StepData
    {
        public string title;
        public string content;
        public string description;
        public string summary;
        public string image;
        public string modelName;
    }
}

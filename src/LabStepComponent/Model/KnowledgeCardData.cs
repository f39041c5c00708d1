/*
 * A knowledge card with an id, a sort index and a picture.
 */
namespace LabStepComponent.Model
{
    /// <summary>
    /// 知识条目
    /// </summary>
    public class KnowledgeCardData
    {
        public string Id;
        // 排序下标
        public int index;
        public string SketchMap;
    }
}

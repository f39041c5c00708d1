/*
 * Identifies one resource used by a courseware: its kind, equipment or drug, and its code.
 */
namespace VLabPlatform
{
    public enum LabResourceType
    {
        Equipment,
        Drug,
    }

    /// <summary>
    /// 课件用到的一项资源
    /// </summary>
    public class LabResource
    {
        public LabResourceType ResType { get; set; }

        public string ResCode { get; set; }
    }
}

/*
 * Teaching information as a list of titled entries, each holding rich-text content items with
 * their own formula dictionaries; every string and collection starts empty rather than null when
 * constructed.
 */
using System.Collections.Generic;

namespace LabModel_2_0_0
{
    /// <summary>
    /// 授课信息
    /// </summary>
    public class TeachInfoModel
    {
        public List<TeachInfoData> listTeachInfoData = new List<TeachInfoData>();
    }

    public class TeachInfoData
    {
        public string title = string.Empty;
        public List<TeachInfoContentData> contents = new List<TeachInfoContentData>();
    }

    public class TeachInfoContentData
    {
        // 富文本，含 <size=>、<sprite n= ...>、<formula n= ...> 标签
        public string content = string.Empty;
        // 公式名 -> LaTeX
        public Dictionary<string, string> formulaDict = new Dictionary<string, string>();
    }
}

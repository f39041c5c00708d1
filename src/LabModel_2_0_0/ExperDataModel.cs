/*
 * Holds a scene's experiment data: the page's table ids, each table's content as a JSON string,
 * and one chart as a JSON string.
 */
using System.Collections.Generic;

namespace LabModel_2_0_0
{
    /// <summary>
    /// 实验数据(experdatas.json)
    /// </summary>
    public class ExperDataModel
    {
        public List<string> PageTableIds = new List<string>();
        public List<string> TableJsonDatas = new List<string>();
        public string ChartJsonData;
    }
}

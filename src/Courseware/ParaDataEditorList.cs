/*
 * Editor settings for one equipment parameter: a GUID and parameter name with a list of key/value
 * entries, plus a copy constructor for single entries.
 */
using System.Collections.Generic;

namespace RalvoRo.PlayerCore.Courseware
{
    /// <summary>
    /// 器材参数的编辑配置（ParaDataConf.json 的一行）：m_id 为器材GUID，m_key 为参数名
    /// </summary>
    public class ParaDataEditorList
    {
        public string m_id;
        public string m_key;
        /// <summary>
        /// Starts empty, so entries can be added without a null check.
        /// </summary>
        public List<ParaDataEditorListData> list = new List<ParaDataEditorListData>();
    }

    /// <summary>
    /// 参数的一项编辑配置，如 m_key 为 "IsShow"、"IsEditor"
    /// </summary>
    public class ParaDataEditorListData
    {
        public string m_key;
        public string m_value;

        public ParaDataEditorListData()
        {
        }

        public ParaDataEditorListData(ParaDataEditorListData copy)
        {
            // A null source gives an entry with both fields null instead of throwing.
            if (copy == null)
            {
                return;
            }
            m_key = copy.m_key;
            m_value = copy.m_value;
        }
    }
}

/*
 * Base for operable parameters such as buttons and toggles, which LabObjectParameter parses from
 * JSON. SetJsonData reads the key, type and flags, then resolves IsShow and IsEditor. A value
 * stored in ParaDataEditorManager under this ID and ParaKey wins; otherwise the JSON value or true
 * is used and then stored. Subclasses call this first and then add their own fields.
 */
using System;
using RalvoRo.PlayerCore.Courseware;
using LitJson;
using UnityEngine;

namespace RalvoRo.PlayerCore.Player
{
    /// <summary>
    /// 可操作参数基类
    /// </summary>
    public abstract class OperatePara : IJsonSerializable
    {
        const string Key_KEY = "ParaKey";
        const string Key_TYPE = "ParaType";
        const string Key_CANOPERATE = "CanOperate";
        const string Key_ISTRIGGERSAVE = "IsTriggerSave";

        public const string Key_Show = "IsShow";
        public const string Key_Editor = "IsEditor";

        public string ParaKey{ get; set; }
        public OperateParaType ParaType { get; set; }
        public Boolean CanOperate { get; set; }
        public Boolean IsTriggerSave { get; set; }

        public bool IsShow { get; set; }
        public bool IsEditor { get; set; }
        public string ID{ get; set; }

        public JsonData GetJsonData()
        {
            return null;
        }

        /// <summary>
        /// ParaKey must be read before the lookups below, since it forms part of their key, and
        /// jsonData must not be null here. Enum.Parse throws on a type name that is not an
        /// OperateParaType member.
        /// </summary>
        public virtual void SetJsonData(JsonData jsonData)
        {
            if (jsonData.ContainsKey(Key_KEY)) ParaKey = (string)jsonData[Key_KEY];
            if (jsonData.ContainsKey(Key_TYPE)) ParaType = (OperateParaType)Enum.Parse(typeof(OperateParaType), jsonData[Key_TYPE].ToString());
            if (jsonData.ContainsKey(Key_CANOPERATE)) CanOperate = (Boolean)jsonData[Key_CANOPERATE];
            if (jsonData.ContainsKey(Key_ISTRIGGERSAVE)) IsTriggerSave = (Boolean)jsonData[Key_ISTRIGGERSAVE];
            string show = ParaDataEditorManager.Instance.GetValue(this.ID, this.ParaKey, Key_Show);
            if (string.IsNullOrEmpty(show))
            {
                if(jsonData.ContainsKey(Key_Show))
                    IsShow = (bool)jsonData[Key_Show];
                else
                {
                    // Also writes the default back into the caller's JsonData, so the input object
                    // gains an IsShow entry.
                    jsonData[Key_Show] = true;
                    IsShow = true;
                }
                ParaDataEditorManager.Instance.SetValue(this.ID, this.ParaKey, Key_Show, IsShow.ToString());
            }
            else
            {
                // bool.Parse accepts True or False, in any letter case, and throws on any other
                // stored text.
                this.IsShow = bool.Parse(show);
            }
            string isOperator = ParaDataEditorManager.Instance.GetValue(this.ID, this.ParaKey, Key_Editor);
            if (string.IsNullOrEmpty(isOperator))
            {
                if(jsonData.ContainsKey(Key_Editor))
                    IsEditor = (bool)jsonData[Key_Editor];
                else
                {
                    // Same write-back as for IsShow: the input gains an IsEditor entry set to
                    // true.
                    jsonData[Key_Editor] = true;
                    IsEditor = true;
                }
                ParaDataEditorManager.Instance.SetValue(this.ID, this.ParaKey, Key_Editor, IsEditor.ToString());
            }
            else
            {
                this.IsEditor = bool.Parse(isOperator);
            }
        }

        /// <summary>
        /// Sets ID first so the editor-flag lookups run under the owning object's ID.
        /// </summary>
        public virtual void SetJsonData(string id, JsonData jsonDatas)
        {
            this.ID = id;
            SetJsonData(jsonDatas);
        }
    }
}

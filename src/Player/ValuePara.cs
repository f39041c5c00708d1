/*
 * Base for display parameters, parsed from JSON with defaults for missing keys. After reading the
 * plain fields, SetJsonData resolves IsShow and IsEditor against ParaDataEditorManager, keyed by
 * ID and ParaKey. A stored value wins; otherwise the JSON value or true is used and then stored.
 * An empty InputLabel starts hidden, and a non-editable parameter is always stored as not
 * editor-enabled. Subclasses call this first, then read their DisplayValue.
 */
using System;
using LitJson;
using RalvoRo.PlayerCore.Courseware;
using UnityEngine;

namespace RalvoRo.PlayerCore.Player
{
    /// <summary>
    /// 显示参数基类
    /// </summary>
    public class ValuePara : IJsonSerializable
    {
        const string Key_NAME = "ParaKey";
        const string Key_PARANAME = "ParaName";
        public const string Key_TYPE = "ParaType";
        const string Key_EDITABLE = "Editable";
        const string Key_UNIT = "PostName";
        const string Key_ISTRIGGERSAVE = "IsTriggerSave";


        /// <summary>
        /// Public so that subclasses read their DisplayValue under the same key.
        /// </summary>
        public const string Key_VALUE = "DisplayValue";

        public const string KEY_COMPATIBLE_MODE = "CompatibleMode";
        public const string Key_Show = "IsShow";
        public const string Key_Editor = "IsEditor";
        public const string Key_CanShow = "IsCanShowPlayer";

        public string ParaKey { get; set; }
        public string ParaName { get; set; }
        public ValueParaType ParaType { get; set; }
        public Boolean Editable { get; set; }
        public Boolean IsCanShowPlayer { get; set; }
        public string ParaUnit { get; set; }
        public Boolean IsTriggerSave { get; set; }
        public string ID { get; set; }
        public bool CompatibleMode { get; set; }
        public bool IsShow { get; set; }
        public bool IsEditor { get; set; }

        public JsonData GetJsonData()
        {
            return null;
        }

        /// <summary>
        /// jsonData must not be null. ParaKey and ParaType are read first, because the show and
        /// editor lookups use ParaKey and the InputLabel rule checks ParaType.
        /// </summary>
        public virtual void SetJsonData(JsonData jsonData)
        {

            if (jsonData.ContainsKey(Key_NAME))
            {
                ParaKey = (string)jsonData[Key_NAME];
            }

            if (jsonData.ContainsKey(Key_PARANAME))
            {
                ParaName = (string)jsonData[Key_PARANAME];
            }

            if (jsonData.ContainsKey(Key_TYPE))
            {
                // Enum.Parse throws on a name that is not a ValueParaType member.
                ParaType = (ValueParaType)Enum.Parse(typeof(ValueParaType), jsonData[Key_TYPE].ToString());
            }

            if (jsonData.ContainsKey(Key_EDITABLE))
            {
                Editable = (Boolean)jsonData[Key_EDITABLE];
            }
            else
            {
                // Unlike most keys, an absent Editable, like an absent IsCanShowPlayer, defaults
                // to true rather than keeping the previous value.
                Editable = true;
            }


            //显示是否可供播放器操作
            if (jsonData.ContainsKey(Key_CanShow))
            {
                IsCanShowPlayer = (Boolean)jsonData[Key_CanShow];
            }
            else
            {
                IsCanShowPlayer = true;
            }

            if (jsonData.ContainsKey(Key_ISTRIGGERSAVE))
            {
                IsTriggerSave = (Boolean)jsonData[Key_ISTRIGGERSAVE];
            }

            if (jsonData.ContainsKey(Key_UNIT))
            {
                ParaUnit = (string)jsonData[Key_UNIT];
            }


            string show = ParaDataEditorManager.Instance.GetValue(this.ID, this.ParaKey, Key_Show);
            if (string.IsNullOrEmpty(show))
            {
                if (jsonData.ContainsKey(Key_Show))
                    IsShow = (bool)jsonData[Key_Show];
                else
                {
                    // Writes the default into the caller's JsonData as well.
                    jsonData[Key_Show] = true;
                    IsShow = true;
                }

				// Applies only when nothing is stored. An InputLabel whose DisplayValue is missing
				// or empty is hidden, overriding the JSON or default show value, and that false is
				// what gets stored.
				if (ParaType == ValueParaType.InputLabel)
				{
					if (jsonData.ContainsKey(Key_VALUE))
					{
						string lab = (string)jsonData[Key_VALUE];
						if (string.IsNullOrEmpty(lab))
						{
							IsShow = false;
						}
					}
					else
					{
                        IsShow = false;
                    }
				}

				ParaDataEditorManager.Instance.SetValue(this.ID, this.ParaKey, Key_Show, IsShow.ToString());
            }
            else
            {
                this.IsShow = bool.Parse(show);
            }
            
            // A non-editable parameter always ends with IsEditor false. That value overwrites any
            // stored one, so a later load also reads false.
            if (!Editable)
            {
                IsEditor = false;
                ParaDataEditorManager.Instance.SetValue(this.ID, this.ParaKey, Key_Editor, IsEditor.ToString());
            }
            else
            {
                string isOperator = ParaDataEditorManager.Instance.GetValue(this.ID, this.ParaKey, Key_Editor);
                if (string.IsNullOrEmpty(isOperator))
                {
                    if (jsonData.ContainsKey(Key_Editor))
                        IsEditor = (bool)jsonData[Key_Editor];
                    else
                    {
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
            //初始化兼容模式
            if (jsonData.ContainsKey(KEY_COMPATIBLE_MODE))
            {
                // Left unchanged when the key is absent.
                this.CompatibleMode = (bool)jsonData[KEY_COMPATIBLE_MODE];
            }

        }

        /// <summary>
        /// Sets ID first so the stored-flag lookups use the owning object's ID.
        /// </summary>
        public virtual void SetJsonData(string id, JsonData jsonDatas)
        {
            this.ID = id;
            SetJsonData(jsonDatas);
        }
    }
}

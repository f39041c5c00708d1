/*
 * Builds a lab object's settings from a LitJson object: name, type, delete and lock flags, state,
 * and two arrays of parameters. SetJsonData(string, JsonData) stores the ID first, because the ID
 * keys the ParaDataEditorManager lookups and the equipment lookup made while parsing. The intro
 * flag is resolved from a stored editor value, then from JSON, then from equipment menu data. In
 * the player application it is cleared when the equipment has no introductions. Each array entry
 * is dispatched on its ParaType string to an OperatePara or ValuePara subclass, which then parses
 * itself with the same ID.
 */
using LitJson;
using RalvoRo.LabFramework;
using System;
using System.Linq;
using Autofac;
using RalvoRo.PlayerCore.Courseware;
using VLabResource;

namespace RalvoRo.PlayerCore.Player
{
    public class LabObjectParameter : IJsonSerializable
    {
        /// <summary>
        /// JSON keys read by SetJsonData. Key_Intro is public and is used both as the parameter key
        /// and as the field key when the intro flag is stored in ParaDataEditorManager.
        /// </summary>
        const string Key_NAME = "ObjName";
        const string Key_TYPE = "LabObjectType";
        const string Key_CANDELETE = "CanDelete";
        const string Key_OPERATEPARAS = "OperateParas";
        const string Key_VALUEPARAS = "ValueParas";
        const string KEY_PARAS_INTERACT = "InteractParas";
        const string Key_STATE = "State";
        const string Key_PARATYPE = "ParaType";
        const string Key_LockButton = "LockButton";
        public const string Key_Intro = "CanSwitchIntro";
        public string LabObjectName { get; set; }
        public string LabObjectType { get; set; }
        public Boolean CanDelete { get; set; }
        public bool IsIntro { get; set; }
        public bool LockButton { get; set; }
        /// <summary>
        /// True when the State field is the string "0", false for any other string.
        /// </summary>
        public Boolean LabObjectState { get; set; }
        /// <summary>
        /// Each array keeps the length of its JSON array. An entry with no ParaType, or with one
        /// that is not recognised, leaves a null slot at its index.
        /// </summary>
        public OperatePara[] OperateParas { get; set; } 
        public ValuePara[] ValueParas { get; set; }
        public string ID { get; set; }

        public JsonData GetJsonData()
        {
            return null;
        }

        /// <summary>
        /// Fills only the properties whose keys are present: a null argument returns at once, and
        /// missing keys leave earlier values. ID should be set beforehand, as the two-argument
        /// overload does.
        /// </summary>
        public void SetJsonData(JsonData jsonData)
        {
            if (jsonData == null)  return;

            if (jsonData.ContainsKey(Key_NAME))
            {
                LabObjectName = (string)jsonData[Key_NAME];
            }

            if (jsonData.ContainsKey(Key_TYPE))
            {
                // Uses ToString rather than a string cast, so a numeric type value is accepted as
                // its text.
                LabObjectType = jsonData[Key_TYPE].ToString();
            }

            if (jsonData.ContainsKey(Key_CANDELETE))
            {
                // The cast needs a JSON boolean; LitJson rejects other kinds of value.
                CanDelete = (Boolean)jsonData[Key_CANDELETE];
            }
            if (jsonData.ContainsKey(Key_LockButton))
            {
                LockButton = (Boolean)jsonData[Key_LockButton];
            }

            // A non-empty stored value for this object wins over the JSON. bool.Parse accepts only
            // True or False, in any letter case, and throws on any other text.
            string tag = ParaDataEditorManager.Instance.GetValue(this.ID, Key_Intro, Key_Intro);

            if (!string.IsNullOrEmpty(tag))
            {
                IsIntro = bool.Parse(tag);
            }
            else
            {
                // With nothing stored, the JSON value or a default of true is taken. It is written
                // back so that later loads of the same ID read it from the manager.
                if (jsonData.ContainsKey(Key_Intro))
                {
                    IsIntro = (bool)jsonData[Key_Intro];
                    ParaDataEditorManager.Instance.SetValue(this.ID, Key_Intro, Key_Intro, IsIntro.ToString());
                }
                else
                {
                    IsIntro = true;
                    ParaDataEditorManager.Instance.SetValue(this.ID, Key_Intro, Key_Intro, IsIntro.ToString());
                }
            }

            //当数据中没有配置内容时，默认直接取获取可否直接切换的值
            if (string.IsNullOrEmpty(tag))
            {
                // Runs whenever nothing was stored on entry. If the course object and its
                // equipment record are both found, the equipment menu's CanSwitchIntro replaces
                // the JSON or default value chosen above.
                var courseObj = PlayerCoreEntry.CourseScene.EquipObjectList.GetEquipObject(ID);
                if (courseObj != null)
                {
                    var data = VLabResourceCenter.Instance.GetEquipmentByCode(courseObj.EquipCode);
                    if (data != null)
                    {
                        IsIntro = data.MenuData.CanSwitchIntro;
                    }
                }
            }

            //当介绍为真时，查看是否有说明书
            //如果没有说明书，则更改为介绍为假
            if (Autofac.DependencyInjection.Container.Resolve<IVLabCommon>().ApplicationType == ApplicationType.PlayerCore)
            {
                // Only in the player application, an enabled intro is turned off when the course
                // object exists but its introduction list is null or empty. If no course object is
                // found, the flag is kept.
                if (IsIntro)
                {
                    var courObj = PlayerCoreEntry.CourseScene.EquipObjectList.GetEquipObject(ID);
                    if (courObj != null)
                    {
                        if (courObj.EquipIntrocements == null || courObj.EquipIntrocements.Count < 1)
                        {
                            IsIntro = false;
                        }
                    }
                }
            }


            if (jsonData.ContainsKey(Key_STATE))
            {
                // Example: "0" gives true, while "1" or "" gives false. The cast requires a JSON
                // string, so a numeric 0 is not accepted.
                LabObjectState = (((string)jsonData[Key_STATE]).Equals("0") == true) ? true : false;
            }

            if (jsonData.ContainsKey(Key_OPERATEPARAS))
            {
                JsonData jd = jsonData[Key_OPERATEPARAS];

                if (jd.IsArray)
                {
                    // An empty array, or a value that is not an array, leaves OperateParas
                    // unchanged, which is null on a first parse.
                    if (jd.Count > 0)
                    {
                        OperatePara[] ary = new OperatePara[jd.Count];

                        // The loop counts down but writes each item at its own index, so the order
                        // matches the JSON. Example: three entries whose middle one has an unknown
                        // type give [item, null, item].
                        for (int i = jd.Count - 1; i >= 0; i--)
                        {
                            JsonData jdItem = jd[i];

                            OperatePara item = null;
                            if (jdItem.ContainsKey(Key_PARATYPE))
                            {
                                string paraType = jdItem[Key_PARATYPE].ToString();
                                // Only the Button and Toggle names are matched, by exact,
                                // case-sensitive comparison with the enum names.
                                if (paraType.Equals(OperateParaType.Button.ToString()) == true)
                                {
                                    item = new ButtonOperatePara();
                                }
                                else if (paraType.Equals(OperateParaType.Toggle.ToString()) == true)
                                {
                                    item = new ToggleOperatePara();
                                }
                            }

                            if (item != null)
                            {
                                // Passes this object's ID so the parameter's stored show and
                                // editor flags are looked up under the same object.
                                item.SetJsonData(ID, jdItem);

                                ary.SetValue(item, i);
                            }
                        }

                        OperateParas = ary;
                    }
                }
            }

            //value
            if (jsonData.ContainsKey(Key_VALUEPARAS))
            {
                JsonData jd = jsonData[Key_VALUEPARAS];

                if (jd.IsArray)
                {
                    if (jd.Count > 0)
                    {
                        ValuePara[] ary = new ValuePara[jd.Count];

                        for (int i = jd.Count - 1; i >= 0; i--)
                        {
                            JsonData jdItem = jd[i];

                            ValuePara item = null;
                            if (jdItem.ContainsKey(Key_PARATYPE))
                            {
                                string paraType = jdItem[Key_PARATYPE].ToString();
                                // Several types share a class: DoubleNumBox and SliderBox become
                                // FloatValuePara, and DropDownBox and RadioBox become
                                // RadioValuePara. Any type not listed in this chain leaves a null
                                // slot.
                                if (paraType.Equals(ValueParaType.LabelBox.ToString()) == true)
                                {
                                    item = new LabelValuePara();
                                }
                                else if (paraType.Equals(ValueParaType.IntNumBox.ToString()) == true)
                                {
                                    item = new IntValuePara();
                                }
                                else if (paraType.Equals(ValueParaType.FloatNumBox.ToString()) == true)
                                {
                                    item = new FloatValuePara();
                                }
                                else if (paraType.Equals(ValueParaType.DoubleNumBox.ToString()) == true)
                                {
                                    item = new FloatValuePara();
                                }
                                else if (paraType.Equals(ValueParaType.DropDownBox.ToString()) == true)
                                {
                                    item = new RadioValuePara();
                                }
                                else if (paraType.Equals(ValueParaType.CheckBox.ToString()) == true)
                                {
                                    item = new CheckValuePara();
                                }
                                else if (paraType.Equals(ValueParaType.RadioBox.ToString()) == true)
                                {
                                    item = new RadioValuePara();
                                }
                                else if (paraType.Equals(ValueParaType.SliderBox.ToString()) == true)
                                {
                                    item = new FloatValuePara();
                                }
                                else if (paraType.Equals(ValueParaType.CompositeBox.ToString()) == true)
                                {
                                    item = new CompositeValuePara();
                                }
                                else if (paraType.Equals(ValueParaType.InputLabel.ToString()) == true)
                                {
                                    item = new InputValuePara();
                                }
                            }

                            if (item != null)
                            {
                                item.SetJsonData(ID, jdItem);

                                ary.SetValue(item, i);
                            }
                        }

                        ValueParas = ary;
                    }
                }
            }
        }

        /// <summary>
        /// Sets ID before parsing, because the single-argument overload reads ID for the
        /// ParaDataEditorManager and equipment lookups.
        /// </summary>
        public void SetJsonData(string guid, JsonData jsonDatas)
        {
            this.ID = guid;
            SetJsonData(jsonDatas);
        }
    }
}

/*
 * Defines the concrete display-parameter kinds that LabObjectParameter and CompositeValuePara
 * build from JSON. Each override first calls ValuePara.SetJsonData for the shared fields and
 * editor flags, then reads its own DisplayValue and extra keys, leaving any missing key at its
 * previous value. Text kinds keep the raw text and run it through SubSupReplace.Replace on each
 * read. Numeric kinds add range and step values, array kinds read parallel option value and name
 * lists, and CompositeValuePara nests further parameters.
 */
using RalvoRo.LabFramework;
using System;
using LitJson;

namespace RalvoRo.PlayerCore.Player
{
    /// <summary>
    /// 显示数据标签参数
    /// </summary>
    public class LabelValuePara : ValuePara
    {
        /// <summary>
        /// Holds the raw text from JSON. Only the getter applies SubSupReplace.Replace, so the
        /// stored value stays unchanged and the replacement runs again on every read.
        /// </summary>
        private string displayValue;
        public string DisplayValue
        {
            get
            {
                return SubSupReplace.Replace(displayValue);
            }

            set
            {
                this.displayValue = value;
            }
        }

        public override void SetJsonData(JsonData jsonData)
        {
            base.SetJsonData(jsonData);

            if (jsonData == null) return;

            if (jsonData.ContainsKey(Key_VALUE))
            {
                
                // Read from the DisplayValue key; the cast needs a JSON string.
                DisplayValue = (string)jsonData[Key_VALUE];
            }
        }
    }
    /// <summary>
    /// 输入数据标签参数
    /// </summary>
    public class InputValuePara : ValuePara
    {
        /// <summary>
        /// Same storage and read-time replacement as LabelValuePara. ValuePara hides an InputLabel
        /// parameter whose DisplayValue is missing or empty when no stored show flag exists.
        /// </summary>
        private string displayValue;
        public string DisplayValue
        {
            get
            {
                return SubSupReplace.Replace(displayValue);
            }

            set
            {
                this.displayValue = value;
            }
        }

        public override void SetJsonData(JsonData jsonData)
        {
            base.SetJsonData(jsonData);

            if (jsonData == null) return;

            if (jsonData.ContainsKey(Key_VALUE))
            {
                
                DisplayValue = (string)jsonData[Key_VALUE];
            }
        }
    }

    /// <summary>
    /// 数字参数基类
    /// </summary>
    public class NumValuePara : ValuePara
    {
        
        /// <summary>
        /// Key names for range, step and format, shared by IntValuePara and FloatValuePara. This
        /// class adds no parsing of its own.
        /// </summary>
        public const string Key_MIN = "Min";
        public const string Key_MAX = "Max";
        public const string Key_STEP = "Step";

        public const string Key_FORMAT = "Format";

        public override void SetJsonData(JsonData jsonData)
        {
            base.SetJsonData(jsonData);
        }
    }

    /// <summary>
    /// 整数参数
    /// </summary>
    public class IntValuePara : NumValuePara
    {
        /// <summary>
        /// Values are stored as read, and DisplayValue is not checked against MinValue and
        /// MaxValue. A fresh object keeps 0 for any absent key.
        /// </summary>
        public int DisplayValue { get; set; }
        public int MinValue { get; set; }
        public int MaxValue { get; set; }
        public int StepValue { get; set; }

        public override void SetJsonData(JsonData jsonData)
        {
            base.SetJsonData(jsonData);

            if (jsonData != null)
            {
                // The int cast needs a JSON integer.
                if (jsonData.ContainsKey(Key_VALUE)) DisplayValue = (int)jsonData[Key_VALUE];

                if (jsonData.ContainsKey(Key_MIN)) MinValue = (int)jsonData[Key_MIN];
                if (jsonData.ContainsKey(Key_MAX)) MaxValue = (int)jsonData[Key_MAX];
                if (jsonData.ContainsKey(Key_STEP)) StepValue = (int)jsonData[Key_STEP];
            }
        }
    }

    /// <summary>
    /// 浮点数参数
    /// </summary>
    public class FloatValuePara : NumValuePara
    {
        /// <summary>
        /// Used for FloatNumBox, DoubleNumBox and SliderBox parameters alike. FormatValue is the
        /// Format key's text, kept as given.
        /// </summary>
        public float DisplayValue { get; set; }
        public float MinValue { get; set; }
        public float MaxValue { get; set; }
        public float StepValue { get; set; }
        public string FormatValue { get; set; }

        public override void SetJsonData(JsonData jsonData)
        {
            base.SetJsonData(jsonData);

            if (jsonData != null)
            {
                if (jsonData.ContainsKey(Key_VALUE)) DisplayValue = (float)jsonData[Key_VALUE];

                if (jsonData.ContainsKey(Key_MIN)) MinValue = (float)jsonData[Key_MIN];
                if (jsonData.ContainsKey(Key_MAX)) MaxValue = (float)jsonData[Key_MAX];
                if (jsonData.ContainsKey(Key_STEP)) StepValue = (float)jsonData[Key_STEP];
                if (jsonData.ContainsKey(Key_FORMAT)) FormatValue = (string)jsonData[Key_FORMAT];
            }
        }
    }

    /// <summary>
    /// 含数组类型的参考参数
    /// </summary>
    public class ArrayValuePara : ValuePara
    {

        /// <summary>
        /// Keys of two parallel arrays: TypeValue holds option values, and TypeNames holds the
        /// names at the same indexes, which is how RadioValuePara.GetTypeName pairs them.
        /// </summary>
        public const string Key_TYPEVALUE = "TypeValue";
        public const string Key_TYPENAME = "TypeName";

        public string[] TypeValue { get; set; }
        public string[] TypeNames { get; set; }

        public override void SetJsonData(JsonData jsonData)
        {
            base.SetJsonData(jsonData);

            if (jsonData == null) return;

            if (jsonData.ContainsKey(Key_TYPEVALUE))
            {
                JsonData jsonDataItem = jsonData[Key_TYPEVALUE];

                // A missing key, a value that is not an array, or an empty array leaves TypeValue
                // as it was, which is null on a new object.
                if (jsonDataItem.IsArray)
                {
                    if (jsonDataItem.Count > 0)
                    {
                        int aryCount = jsonDataItem.Count;
                        string[] ary = new string[aryCount];

                        // Each element is stored as its ToString text at its own index, so the
                        // order is kept and numbers become their text.
                        for (int i = aryCount - 1; i >= 0; i--)
                        {
                            ary.SetValue(jsonDataItem[i].ToString(), i);
                        }

						TypeValue = ary;
					}
                }
            }

            if (jsonData.ContainsKey(Key_TYPENAME))
            {
                // Parsed the same way as TypeValue; the two arrays are not checked to have equal
                // length.
                JsonData jsonDataItem = jsonData[Key_TYPENAME];

                if (jsonDataItem.IsArray)
                {
                    if (jsonDataItem.Count > 0)
                    {
                        int aryCount = jsonDataItem.Count;
                        string[] ary = new string[aryCount];

                        for (int i = aryCount - 1; i >= 0; i--)
                        {
                            ary.SetValue(jsonDataItem[i].ToString(), i);
                        }

						TypeNames = ary;
					}
                }
            }
        }

    }

    /// <summary>
    /// 多选参数
    /// </summary>
    public class CheckValuePara : ArrayValuePara
    {
        /// <summary>
        /// Holds the checked values as text, taken from a JSON array under DisplayValue. An empty
        /// value, or one that is not an array, leaves it unchanged.
        /// </summary>
        public string[] DisplayValue { get; set; }

        public override void SetJsonData(JsonData jsonData)
        {
            base.SetJsonData(jsonData);

            if (jsonData != null)
            {
                if (jsonData.ContainsKey(Key_VALUE))
                {
                    JsonData jsonDataItem = jsonData[Key_VALUE];

                    if (jsonDataItem.IsArray)
                    {
                        if (jsonDataItem.Count > 0)
                        {
                            int aryCount = jsonDataItem.Count;
                            string[] ary = new string[aryCount];

                            for (int i = aryCount - 1; i >= 0; i--)
                            {
                                ary.SetValue(jsonDataItem[i].ToString(), i);
                            }

                            DisplayValue = ary;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// 单选参数
    /// </summary>
    public class RadioValuePara : ArrayValuePara
    {
        /// <summary>
        /// The single selected value, which GetTypeName matches against TypeValue.
        /// </summary>
        public string DisplayValue { get; set; }

        public override void SetJsonData(JsonData jsonData)
        {
            base.SetJsonData(jsonData);

            if (jsonData != null)
            {
                if (jsonData.ContainsKey(Key_VALUE))
                {
                    DisplayValue = (string)jsonData[Key_VALUE];
                }
            }
        }

        /// <summary>
        /// 根据选项的值获取意义
        /// </summary>
        /// <returns></returns>
        public string GetTypeName()
        {
            // Returns the empty string when TypeValue or TypeNames is null, or when the value is
            // not found. Example: with TypeValue ["1","2"] and TypeNames ["Low","High"],
            // DisplayValue "2" gives index 1 and returns "High". DisplayValue "3" leaves the index
            // at 2, which fails the bounds check.
            if (TypeValue != null)
            {
                // Starts at Length as a not-found marker. The static string.Equals compares
                // ordinally and treats two nulls as equal.
                int index = TypeValue.Length;
                for (int i = 0; i < TypeValue.Length; i++)
                {
                    if (string.Equals(DisplayValue, TypeValue[i]))
                    {
                        index = i;
                        break;
                    }
                }
                
                if (TypeNames != null && index < TypeNames.Length)
                {
                    return TypeNames[index];
                }
            }
            return string.Empty;
        }
    }

    /// <summary>
    /// Holds nested parameters read from a JSON array under DisplayValue.
    /// </summary>
    public class CompositeValuePara : ValuePara
    {
        public ValuePara[] DisplayValue { get; set; }

        public override void SetJsonData(JsonData jsonData)
        {
            base.SetJsonData(jsonData);

            if (jsonData != null)
            {
                if (jsonData.ContainsKey(Key_VALUE))
                {
                    JsonData jd = jsonData[Key_VALUE];

                    if (jd.IsArray)
                    {
                        if (jd.Count > 0)
                        {
                            ValuePara[] ary = new ValuePara[jd.Count];

                            for (int i = jd.Count - 1; i >= 0; i--)
                            {
                                JsonData jdItem = jd[i];

                                ValuePara item = null;
                                // Sub-items are typed by the ParaType key (Key_TYPE from
                                // ValuePara). Only IntNumBox, FloatNumBox, DoubleNumBox and
                                // DropDownBox are recognised; other or missing types leave null
                                // slots at their index.
                                if (jdItem.ContainsKey(Key_TYPE))
                                {
                                    string paraType = jdItem[Key_TYPE].ToString();
                                    if (paraType.Equals(ValueParaType.IntNumBox.ToString()) == true)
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
                                    if (item != null)
                                    {
                                        // Uses the single-argument overload, so the nested item's
                                        // ID is not set here. Its editor-flag lookups therefore
                                        // use whatever ID it already holds, which is null on a
                                        // fresh item.
                                        item.SetJsonData(jdItem);

                                        ary.SetValue(item, i);
                                    }
                                }
                            }
                            DisplayValue = ary;
                        }
                    }
                }
            }
        }
    }
}

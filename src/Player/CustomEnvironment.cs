/*
 * Holds a table of named environment parameters limited to int, uint, long, float, double, bool
 * and string values. It exposes the table both key by key and as a single JSON object through
 * ParameterJson. Every write goes through SetParameterInternal, which reports whether the stored
 * value really changed. The setters, RemoveParameter, ClearAllParameters and the JSON setter then
 * raise OnParameterJsonChanged with freshly serialized JSON, followed by OnParametersChanged, but
 * only when something changed. Assigning ParameterJson merges keys into the table rather than
 * replacing it.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace RalvoRo.PlayerCore.Player
{
    /// <summary>
    /// 提供自定义的模拟环境
    /// v.1.1.0
    /// </summary>
    public class CustomEnvironment
    {
        // v.1.1.0 支持通过参数表 设置一些属性
        private readonly Dictionary<string, object> parameterDict = new Dictionary<string, object>();

        /// <summary>
        /// The getter builds JSON from the current table on each access. The setter merges: keys in
        /// the JSON are added or updated, keys missing from it stay as they are, and an empty or
        /// null string changes nothing.
        /// </summary>
        public string ParameterJson
        {
            get { return ToJson(); }
            set { FromJson(value); }
        }
        readonly PlayerStringChangeEvent onParameterJsonChanged = new PlayerStringChangeEvent();
        public PlayerStringChangeEvent OnParameterJsonChanged { get { return onParameterJsonChanged; } }

        readonly PlayerChangeEvent onParametersChanged = new PlayerChangeEvent();
        /// <summary> 参数值发生改变的事件 </summary>
        public PlayerChangeEvent OnParametersChanged { get { return onParametersChanged; } }

        /// <summary> 设置环境参数</summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void SetParameter(string key, object value)
        {
            bool hasChanged = SetParameterInternal(key, value);
            if (hasChanged)
            {
                // Both events fire only after the table is updated, and the JSON event carries the
                // whole table, not just the changed key.
                OnParameterJsonChanged.Invoke(ParameterJson);
                // v.1.1.0
                OnParametersChanged.Invoke();
            }
        }

        /// <summary>
        /// 获取环境参数
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public object GetParameter(string key)
        {
            // Returns null for a null, empty or absent key; stored values are never null, so a
            // null result means nothing was found.
            if (string.IsNullOrEmpty(key))
                return null;

            if (parameterDict.ContainsKey(key))
                return parameterDict[key];
            return null;
        }

        /// <summary> 移除环境参数 </summary>
        /// <param name="key"> 参数名 </param>
        public bool RemoveParameter(string key)
        {
            if (string.IsNullOrEmpty(key))
                return false;

            if (parameterDict.ContainsKey(key))
            {
                parameterDict.Remove(key);
                OnParameterJsonChanged.Invoke(ParameterJson);
                OnParametersChanged.Invoke();
                return true;
            }
            return false;
        }

        /// <summary> 重置参数表为空 </summary>
        public void ClearAllParameters()
        {
            // Events are raised only when the table held something, so clearing an empty table is
            // silent.
            if (parameterDict.Count > 0)
            {
                parameterDict.Clear();
                OnParameterJsonChanged.Invoke(ParameterJson);
                OnParametersChanged.Invoke();
            }
        }

        private bool SetParameterInternal(string key, object value)
        {
            if (string.IsNullOrEmpty(key))
                return false;

            // Rejects every other type, and also null, since a null value matches none of the
            // tests. A rejection logs a warning and counts as no change.
            if (!(value is int)
                && !(value is uint)
                && !(value is long)
                && !(value is float)
                && !(value is double)
                && !(value is bool)
                && !(value is string))
            {
                Debug.LogWarningFormat("[CustomEnvironment] unsupported parameter type of {0}", value?.GetType().FullName);
                return false;
            }

            bool hasChanged = false;
            if (parameterDict.ContainsKey(key))
            {
                // A different type always counts as a change, even for an equal number: a stored
                // int 1 replaced by long 1 is reported as changed.
                if (parameterDict[key].GetType() != value.GetType())
                {
                    parameterDict[key] = value;
                    hasChanged = true;
                }
                else
                {
                    // When the types match, each branch unboxes both sides to that type and
                    // compares by value, so setting int 5 over int 5 returns false and raises no
                    // event.
                    if (value is int)
                    {
                        if ((int)parameterDict[key] != (int)value)
                        {
                            parameterDict[key] = value;
                            hasChanged = true;
                        }
                    }
                    else if (value is uint)
                    {
                        if ((uint)parameterDict[key] != (uint)value)
                        {
                            parameterDict[key] = value;
                            hasChanged = true;
                        }
                    }
                    else if (value is long)
                    {
                        if ((long)parameterDict[key] != (long)value)
                        {
                            parameterDict[key] = value;
                            hasChanged = true;
                        }
                    }
                    else if (value is float)
                    {
                        if ((float)parameterDict[key] != (float)value)
                        {
                            parameterDict[key] = value;
                            hasChanged = true;
                        }
                    }
                    else if (value is double)
                    {
                        if ((double)parameterDict[key] != (double)value)
                        {
                            parameterDict[key] = value;
                            hasChanged = true;
                        }
                    }
                    else if (value is bool)
                    {
                        if ((bool)parameterDict[key] != (bool)value)
                        {
                            parameterDict[key] = value;
                            hasChanged = true;
                        }
                    }
                    else if (value is string)
                    {
                        if ((string)parameterDict[key] != (string)value)
                        {
                            parameterDict[key] = value;
                            hasChanged = true;
                        }
                    }
                }
            }
            else
            {
                parameterDict.Add(key, value);
                hasChanged = true;
            }

            return hasChanged;
        }

        // v.1.1.0
        private string ToJson()
        {
            try
            {
                var jd = new JsonData();
                foreach (var kvp in parameterDict)
                {
                    if (kvp.Value == null)
                        continue;

                    // Each value is written as its own JSON type, except that a float is widened
                    // to double before writing, so the JSON no longer records that the value was a
                    // float.
                    if (kvp.Value is int)
                        jd[kvp.Key] = (int)kvp.Value;
                    else if (kvp.Value is uint)
                        jd[kvp.Key] = (uint)kvp.Value;
                    else if (kvp.Value is long)
                        jd[kvp.Key] = (long)kvp.Value;
                    else if (kvp.Value is float)
                        jd[kvp.Key] = (double)(float)kvp.Value;
                    else if (kvp.Value is double)
                        jd[kvp.Key] = (double)kvp.Value;
                    else if (kvp.Value is bool)
                        jd[kvp.Key] = (bool)kvp.Value;
                    else if (kvp.Value is string)
                        jd[kvp.Key] = (string)kvp.Value;
                }
                return jd.ToJson();

            }
            catch(Exception e)
            {
                Debug.LogErrorFormat("[CustomEnvironment] serialize parameters exception: {0}", e.Message);
                // On failure the getter returns an empty string, which the JSON setter treats as
                // no input.
                return string.Empty;
            }
        }

        private void FromJson(string jsonStr)
        {
            if (string.IsNullOrEmpty(jsonStr))
                return;

            try
            {
                JsonData jd = JsonMapper.ToObject(jsonStr);
                if (jd == null || jd.Keys == null)
                    return;

                bool valueChanged = false;
                // Values are applied one by one without raising events; the events fire once at
                // the end if any key changed.
                foreach (var key in jd.Keys)
                {
                    object val = null;
                    // The first matching type test wins, so a whole number reads as int when
                    // LitJson holds it as int. Nested objects, arrays and JSON null match none of
                    // the tests and are skipped.
                    if (jd[key].IsInt)
                        val = jd[key].AsInt;
                    else if (jd[key].IsUint)
                        val = jd[key].AsUint;
                    else if (jd[key].IsLong)
                        val = jd[key].AsLong;
                    else if (jd[key].IsBoolean)
                        val = jd[key].AsBool;
                    else if (jd[key].IsDouble)
                        val = jd[key].AsDouble;
                    else if (jd[key].IsString)
                        val = jd[key].AsString;

                    if (val == null)
                        continue;

                    if (SetParameterInternal(key, val))
                        valueChanged = true;
                }

                if (valueChanged)
                {
                    OnParameterJsonChanged.Invoke(ParameterJson);
                    OnParametersChanged.Invoke();
                }
            }
            catch (Exception e)
            {
                // A parse failure leaves the table unchanged and raises no event.
                Debug.LogErrorFormat("[CustomEnvironment] deserialize parameters exception: {0}", e.Message);
            }
        }
    }
}

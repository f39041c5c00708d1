/*
 * Holds an equipment's CommonJsonData, whose base JSON is stored as a string. Every BaseJsonData
 * read parses a new JsonData, and changes persist only when the edited object is assigned back
 * through the setter, which serialises it. The GUID and CompositeID setters, SetEquipName and
 * SetLuaAgent all use this read-modify-write pattern. The constructor looks up equipment metadata
 * by code and stores its Lua agent name. Pack replaces LuaData with the data the registered Lua
 * listener reports for this GUID.
 */
using System;
using LitJson;
using RalvoRo.PlayerCore.Player;
using UnityEngine;

namespace RalvoRo.PlayerCore.Courseware
{
    // 通用设备数据类
    [Serializable]
    internal class EquipCommonJsonDataV20 : EquipCommonJsonData
    {
        /// <summary>
        /// The initializer is replaced by the constructor argument, so the wrapper shares the
        /// caller's record.
        /// </summary>
        private LabModel_2_0_0.CommonJsonData srcData = new LabModel_2_0_0.CommonJsonData();
        
        public EquipCommonJsonDataV20(LabModel_2_0_0.CommonJsonData srcData, string equipCode)
        {
            this.srcData = srcData;
            // When no metadata is found for the code, the LuaAgent key is left as it is.
            var metaData = VLabResource.VLabResourceCenter.Instance.GetEquipmentMetaDataByCode(equipCode);
            if(null != metaData)
            {
                SetLuaAgent(metaData.LuaAgent);
            }
        }

        #region BaseJsonData

        public override JsonData BaseJsonData
        {
            // Parses the string on every call, so edits to the returned object are lost unless it
            // is assigned back.
            get { return LitJson.JsonMapper.ToObject(this.srcData.jsonData); }
            set { this.srcData.jsonData = value.ToJson(); }
        }

        public override string BaseJsonStr
        {
            get { return this.srcData.jsonData; }
        }

        #endregion

        #region ParamsJsonData

        public override string ParamsJsonData
        {
            get { return this.srcData.paramsJsonData; }
            set { this.srcData.paramsJsonData = value; }
        }

        public override string ParamsJsonStr
        {
            get { return this.srcData.paramsJsonData; }
        }

        #endregion

        #region GUID

        public override string GUID
        {
            get
            {
                // A missing GUID key yields an empty string.
                var baseData = this.BaseJsonData;
                if (baseData.ContainsKey("GUID"))
                {
                    return ((string)baseData["GUID"]);
                }

                return string.Empty;
            }
            set
            {
                var baseData = this.BaseJsonData;
                // Only an existing GUID key is replaced; JSON without one is left unchanged.
                if (baseData.ContainsKey("GUID"))
                {
                    baseData["GUID"] = value;
                    this.BaseJsonData = baseData;
                }
            }
        }

        #endregion
        
        #region CompositeID

        public override int CompositeID
        {
            get
            {
                JsonData baseData = this.BaseJsonData;
                if (baseData.ContainsKey("LuaData"))
                {
                    JsonData luaData = baseData["LuaData"];
                    if (luaData.ContainsKey("CompositeId"))
                    {
                        var groupID = 0;
                        // A value that fails to parse yields 0: "7" gives 7, while "abc" gives 0.
                        int.TryParse(luaData["CompositeId"].ToString(), out groupID);
                        return groupID;
                    }
                    else
                    {
                        return 0;
                    }
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                var baseData = this.BaseJsonData;
                // The id is written as its decimal string, so 12 becomes "12", and the edited JSON
                // is then saved back.
                SetCompositeID(baseData, value.ToString());
                this.BaseJsonData = baseData;
            }
        }
        #endregion

        public override void SetEquipName(string equipName)
        {
            var jsonData = this.BaseJsonData;
            SetValue(jsonData, "ObjName", equipName);
            this.BaseJsonData = jsonData;
        }

        public override void SetLuaAgent(string luaAgentName)
        {
            var jsonData = this.BaseJsonData;
            if (null != jsonData)
            {
                SetValue(jsonData, "LuaAgent", luaAgentName);
                this.BaseJsonData = jsonData;
            }
        }

        internal override void Pack()
        {
            // Only equipment whose JSON already has LuaData is refreshed.
            if (this.BaseJsonData.ContainsKey("LuaData"))
            {
                Debug.Log("** common json guid ***" +GUID);
                    
                // Any exception from resolving, calling or parsing is logged, and the stored JSON
                // is then left unchanged.
                try
                {
                    var equipData = string.Empty;
                    var luaListener = Autofac.ResolutionExtensions.Resolve<IVLabLuaListener>(Autofac.DependencyInjection.Container);
                    if (luaListener != null)
                    {
                        equipData = luaListener.InvokeGetEquipDataByID(GUID);
                    }

                    JsonData newLuaDatas = LitJson.JsonMapper.ToObject(equipData);
                    // Only the LuaData key is copied from the listener's reply; its other keys are
                    // ignored.
                    if (newLuaDatas.ContainsKey("LuaData"))
                    {
                        JsonData data = this.BaseJsonData;
                        data["LuaData"] = newLuaDatas["LuaData"];
                        this.BaseJsonData = data;
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError("json pack exception****Message**" +e.Message);
                }
            }
        }

        /// <summary>
        /// Adds the key or replaces its value and returns the same object; a null jsonData is
        /// returned as null.
        /// </summary>
        private JsonData SetValue(JsonData jsonData, string key, string value)
        {
            if (null != jsonData)
            {
                if (jsonData.ContainsKey(key))
                {
                    jsonData[key] = value;
                }
                else
                {
                    jsonData.Add(key, value);
                }
            }

            return jsonData;
        }

        /// <summary>
        /// JsonData overload of the same add-or-replace step, for nested values.
        /// </summary>
        private JsonData SetValue(JsonData jsonData, string key, JsonData value)
        {
            if (null != jsonData)
            {
                if (jsonData.ContainsKey(key))
                {
                    jsonData[key] = value;
                }
                else
                {
                    jsonData.Add(key, value);
                }
            }

            return jsonData;
        }
    }
}

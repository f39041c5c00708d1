/*
 * Declares the abstract equipment JSON data wrapper and provides one static helper that writes a
 * composite ID into an equipment's base JSON.
 */
using System;
using LitJson;

namespace RalvoRo.PlayerCore.Courseware
{
    /// <summary>
    /// 设备通用JSON数据（itemData.commonJsonData）
    /// </summary>
    [Serializable]
    public abstract class EquipCommonJsonData
    {
        /// <summary>
        /// 基础数据
        /// </summary>
        public abstract JsonData BaseJsonData { get; set; }

        public abstract string BaseJsonStr { get; }

        /// <summary>
        /// 参数数据
        /// </summary>
        public abstract string ParamsJsonData { get; set; }

        public abstract string ParamsJsonStr { get; }

        public abstract string GUID { get; set; }

        /// <summary>
        /// 组合ID（LuaData.CompositeId）
        /// </summary>
        public abstract int CompositeID { get; set; }

        public abstract void SetEquipName(string equipName);

        public abstract void SetLuaAgent(string luaAgentName);

        internal abstract void Pack();

        /// <summary>
        /// 设置基础数据中的组合ID：jsonData["LuaData"]["CompositeId"]，没有LuaData时创建
        /// </summary>
        /// <param name="jsonData">设备基础数据</param>
        /// <param name="compositeId">组合ID</param>
        /// <returns>jsonData</returns>
        public static JsonData SetCompositeID(JsonData jsonData, string compositeId)
        {
            // Null input returns null without creating anything.
            if (null == jsonData)
            {
                return null;
            }

            JsonData luaData = null;
            if (jsonData.ContainsKey(CourseJsonKey.CKeyLuaData))
            {
                luaData = jsonData[CourseJsonKey.CKeyLuaData];
            }
            // A missing LuaData value, or one that is not a JSON object, is replaced by a new
            // object and the old value is discarded. Example: {"LuaData":5} becomes
            // {"LuaData":{"CompositeId":id}}.
            if (null == luaData || !luaData.IsObject)
            {
                luaData = new JsonData();
            }
            // The ID is stored as a JSON string, because the parameter is a string even though the
            // CompositeID property is an int.
            luaData[CourseJsonKey.CKeyCompositeId] = compositeId;
            // The reassignment is needed when a new object was created. The input is modified in
            // place and the same instance is returned.
            jsonData[CourseJsonKey.CKeyLuaData] = luaData;
            return jsonData;
        }
    }
}

/*
 * Contract for creating, finding and destroying lab equipment identified by GUID. Most creation
 * calls report back through callbacks; CreateEquipmentByCode instead returns a string directly.
 * Each create or destroy event has a group of Add, Remove and Invoke members, and each Invoke
 * takes the same parameters and returns the same type as the matching delegate in PlayerDefines.
 */
using System;
using UnityEngine;

namespace RalvoRo.PlayerCore.Player
{
    public interface ILabSceneMgr
    {
        /// <summary>
        /// The creation overloads differ in what they take besides the code: a lab GUID, a type ID
        /// with an agent type, or a type ID with extra Lua data. The ExtData form's callback
        /// receives a third string.
        /// </summary>
        void CreateEquipment(string guid, string equipCode, LitJson.JsonData luaData, string labGuid, Action<string, GameObject> callback);

        void CreateEquipmentWithAgentType(string guid, string equipCode, int equipTypeId, LitJson.JsonData luaData, string agentType, Action<string, GameObject> callback);

        void CreateEquipmentWithExtData(string guid, string equipCode, int equipTypeId, string extLuaData, System.Action<string, GameObject, string> callback);


        /// <summary> 创建装备组中的从装备。 </summary>
        void CreateSlaveEquipment(string masterGuid, string equipCode, int equipTypeId, string groupConf, Action<string, GameObject, string> callback);

        /// <summary> 旧资源平台专属 </summary>
        [Obsolete("旧平台资源专用接口，非旧平台资源请使用CreateSlaveEquipment重载接口代替")]
        void CreateSlaveEquipment(string masterGuid, int equipTypeId, string groupConf, Action<string, GameObject, string> callback);

        /// <summary>
        /// isDisplay defaults to false, so callers who leave it out get false.
        /// </summary>
        string CreateEquipmentByCode(string guid, string equipCode, int equipTypeId, LitJson.JsonData luaData, string labGuid, bool isDisplay = false);
        
        /// <summary>
        /// The callback gets only the GameObject, with no GUID, so the caller must keep track of
        /// which request it answers.
        /// </summary>
        void CreateEquipmentByCodeAsync(string equipCode,Action<GameObject> callBack);

        /// <summary>
        /// Both destroy calls return a string array, which is the type OnDestroyLabObject and
        /// OnDestroyAllLabObject declare.
        /// </summary>
        string[] DestroyLabObject(string[] guids);

        string[] DestroyAllLabObject();

        GameObject GetObjectByGuid(string guid);


        void AddListenerOnCreateEquipmentWithAgentType(OnCreateEquipmentWithAgentType callback);

        void RemoveListenerOnCreateEquipmentWithAgentType(OnCreateEquipmentWithAgentType callback);

        string InvokeOnCreateEquipmentWithAgentType(string guid, string equipCode, int equipTypeId, LitJson.JsonData luaData, string agentType);

        void AddListenerOnCreateEquipment(OnCreateEquipment callback);

        void RemoveListenerOnCreateEquipment(OnCreateEquipment callback);

        /// <summary>
        /// Unlike CreateEquipment, this takes an equipTypeId, which matches the OnCreateEquipment
        /// delegate.
        /// </summary>
        string InvokeOnCreateEquipment(string guid, string equipCode, int equipTypeId, LitJson.JsonData luaData, string labGuid);


        void AddListenerOnDestroyLabObject(OnDestroyLabObject callback);

        void RemoveListenerOnDestroyLabObject(OnDestroyLabObject callback);

        string[] InvokeOnDestroyLabObject(string[] guids);


        void AddListenerOnDestroyAllLabObject(OnDestroyAllLabObject callback);

        void RemoveListenerOnDestroyAllLabObject(OnDestroyAllLabObject callback);

        string[] InvokeOnDestroyAllLabObject();
    }
}

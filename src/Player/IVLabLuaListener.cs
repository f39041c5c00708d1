/*
 * Event hub around lab loading and the creation of equipment and equipment groups. Most events
 * have an Add, Remove and Invoke trio, where Invoke takes the same parameters as the listener
 * delegate. Events cover equipment created, group created, equipment data lookup by ID, all
 * equipment loaded, group links, composite equipment before and after creation, and position
 * reset. Data passes as strings: the type ID and Lua data are text, and link data is a list of
 * strings.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace RalvoRo.PlayerCore.Player
{
    public interface IVLabLuaListener
    {
        /// <summary>
        /// Loads a lab from a path. The callback receives a GUID and a GameObject, the same pair
        /// that InvokeEquipObjectCreatedCallback passes.
        /// </summary>
        void LoadLabByPath(string labPath, Action<string, GameObject> callback);

        void InvokeEquipObjectCreatedCallback(string guid, GameObject equipObj);

        /// <summary>
        /// The three strings are the GUID, the equipment type ID and the Lua data, in the same
        /// order as InvokeEquipCreated's parameters.
        /// </summary>
        void AddListenerOnEquipCreated(Action<string, string, string> callback);

        void RemoveListenerOnEquipCreated(Action<string, string, string> callback);

        void InvokeEquipCreated(string guid, string equipTypeId, string luaData);
        
        /// <summary> 装备组的创建 </summary>
        void AddListenerOnEquipGroupCreated(Action<string, string, string,System.Action<string>> callback);

        /// <summary> 装备组的创建 </summary>
        void RemoveListenerOnEquipGroupCreated(Action<string, string, string,System.Action<string>> callback);

        /// <summary> 装备组的创建 </summary>
        void InvokeEquipGroupCreated(string guid, string equipTypeId, string luaData, System.Action<string> slaveCreateCb);

        /// <summary>
        /// The listener is a Func that returns a string, so InvokeGetEquipDataByID can return
        /// equipment data as text.
        /// </summary>
        void AddListenerOnGetEquipDataByID(Func<string, string> callback);

        void RemoveListenerOnGetEquipDataByID(Func<string, string> callback);

        string InvokeGetEquipDataByID(string guid);

        /// <summary>
        /// Takes no arguments, so it carries only the signal that loading has finished.
        /// </summary>
        void AddListenerOnAllEquipLoaded(Action callback);

        void RemoveListenerOnAllEquipLoaded(Action callback);

        void InvokeAllEquipLoaded();

        /// <summary>
        /// 组装设备生成
        /// </summary>
        void AddListnerOnGroupLinkCreated(Action<string, List<string>> callBack);

        /// <summary>
        /// 组装设备生成
        /// </summary>
        void RemoveListnerOnGroupLinkCreated(Action<string, List<string>> callBack);

        /// <summary>
        /// 组装设备生成
        /// </summary>
        void InvokeGroupLinkCreated(string guid, List<string> linkData);
        
        /// <summary> 拼装设备创建前回调 </summary>
        void AddListenerOnCompositeEquipBeforeCreate(Func<string, string> callBack);
        /// <summary> 拼装设备创建前回调 </summary>
        void RemoveListenerOnCompositeEquipBeforeCreate(Func<string, string> callBack);
        /// <summary> 拼装设备创建前回调 </summary>
        string InvokeCompositeEquipBeforeCreate(string guid);
        /// <summary> 拼装设备创建后回调 </summary>
        void AddListenerOnCompositeEquipCreated(Action<List<string>> callBack);
        /// <summary> 拼装设备创建后回调 </summary>
        void RemoveListenerOnCompositeEquipCreated(Action<List<string>> callBack);
        /// <summary> 拼装设备创建后回调 </summary>
        void InvokeCompositeEquipCreated(List<string> linkData);
        /// <summary> 设备重置位置回调 </summary>
        void AddListenerOnEquipResetPosition(Action<string> callBack);
        /// <summary> 设备重置位置回调 </summary>
        void RemoveListenerOnEquipResetPosition(Action<string> callBack);
        /// <summary> 设备重置位置回调 </summary>
        void InvokeEquipResetPosition(string guid);
    }
}

/*
 * Acts as an event hub between equipment-loading code and its listeners. Each equipment event has
 * a private delegate, an Add/Remove pair that combines or removes handlers, and an Invoke method
 * that fires it when at least one handler is attached. The object-created callback differs:
 * LoadLabByPath stores it by assignment so only one exists at a time, and ClearLabData drops it.
 * The two IVLabApplication methods forward to the matching Invoke methods, so creation and
 * load-complete notifications reach every handler added through the listener methods.
 */
using System;
using System.Collections.Generic;
using Autofac;
using LitJson;
using UnityEngine;

namespace RalvoRo.PlayerCore.Player
{
    [Register(Singleton = true)]
    class LuaCallBack : IVLabLuaListener, IVLabApplication
    {
        /// <summary>
        /// Single slot set by assignment in LoadLabByPath, so each call replaces the previous
        /// handler instead of adding to it.
        /// </summary>
        private event Action<string, GameObject> equipObjCreatedCallback;
        private event Action<string, string, string> equipCreatedCallback;
        /// <summary>
        /// The last parameter carries a callback for creating slave objects, which
        /// InvokeEquipGroupCreated hands to every handler unchanged.
        /// </summary>
        private event Action<string, string, string, Action<string>> equipGroupCreatedCallback;
        private event Action allEquipLoadedCallback;
        private event Action<string, List<string>> equipGroupLinkDataCallback;
        /// <summary>
        /// With several handlers attached, a Func event returns only the last handler's result.
        /// </summary>
        private event Func<string, string> getEquipDataCallback;
        private event Action<string> equipResetCallback;
        private event Func<string, string> compositeBeforeCreateCallback;
        private event Action<List<string>> compositeCreateCallback;

        //设备创建回调
        public void LoadLabByPath(string labPath, Action<string, GameObject> callback)
        {
            this.equipObjCreatedCallback = callback;
        }

        public void InvokeEquipObjectCreatedCallback(string guid, GameObject equipObj)
        {
            // The null check avoids a NullReferenceException when nothing is attached; the same
            // pattern guards every Invoke method.
            if (this.equipObjCreatedCallback != null)
            {
                this.equipObjCreatedCallback(guid, equipObj);
            }
        }


        public void AddListenerOnEquipCreated(Action<string, string, string> callback)
        {
            this.equipCreatedCallback += callback;
        }

        public void RemoveListenerOnEquipCreated(Action<string, string, string> callback)
        {
            this.equipCreatedCallback -= callback;
        }

        public void InvokeEquipCreated(string guid, string equipTypeId, string luaData)
        {
            if (this.equipCreatedCallback != null)
            {
                // Handlers run in the order they were added; if one throws, the ones after it are
                // not called.
                this.equipCreatedCallback(guid, equipTypeId, luaData);
            }
        }

        public void AddListenerOnEquipGroupCreated(Action<string, string, string, Action<string>> callback)
        {
            this.equipGroupCreatedCallback += callback;
        }

        public void RemoveListenerOnEquipGroupCreated(Action<string, string, string, Action<string>> callback)
        {
            this.equipGroupCreatedCallback -= callback;
        }

        public void InvokeEquipGroupCreated(string guid, string equipTypeId, string luaData, Action<string> slaveCreateCb)
        {
            if (this.equipGroupCreatedCallback != null)
            {
                this.equipGroupCreatedCallback(guid, equipTypeId, luaData, slaveCreateCb);
            }
        }

        public void AddListenerOnGetEquipDataByID(Func<string, string> callback)
        {
            this.getEquipDataCallback += callback;
        }

        public void RemoveListenerOnGetEquipDataByID(Func<string, string> callback)
        {
            this.getEquipDataCallback -= callback;
        }

        public string InvokeGetEquipDataByID(string guid)
        {
            if (this.getEquipDataCallback != null)
            {
                // Every attached handler runs, but only the string from the last one added is
                // returned.
                return this.getEquipDataCallback(guid);
            }

            // An empty string, not null, is returned when no handler is attached.
            return string.Empty;
        }

        public void AddListenerOnAllEquipLoaded(Action callback)
        {
            this.allEquipLoadedCallback += callback;
        }

        public void RemoveListenerOnAllEquipLoaded(Action callback)
        {
            this.allEquipLoadedCallback -= callback;
        }

        public void InvokeAllEquipLoaded()
        {
            if (this.allEquipLoadedCallback != null)
            {
                this.allEquipLoadedCallback();
            }

        }

        public void AddListnerOnGroupLinkCreated(Action<string, List<string>> callBack)
        {
            this.equipGroupLinkDataCallback += callBack;
        }

        public void RemoveListnerOnGroupLinkCreated(Action<string, List<string>> callBack)
        {
            this.equipGroupLinkDataCallback -= callBack;
        }

        public void InvokeGroupLinkCreated(string guid, List<string> linkData)
        {
            if (this.equipGroupLinkDataCallback != null)
            {
                this.equipGroupLinkDataCallback(guid, linkData);
            }
        }

        public void AddListenerOnCompositeEquipBeforeCreate(Func<string, string> callBack)
        {
            this.compositeBeforeCreateCallback += callBack;
        }

        public void RemoveListenerOnCompositeEquipBeforeCreate(Func<string, string> callBack)
        {
            this.compositeBeforeCreateCallback -= callBack;
        }

        public string InvokeCompositeEquipBeforeCreate(string guid)
        {
            if (this.compositeBeforeCreateCallback != null)
            {
                // Same rule as InvokeGetEquipDataByID: the last handler's result, or an empty
                // string when there is none.
                return this.compositeBeforeCreateCallback(guid);
            }

            return string.Empty;
        }

        public void AddListenerOnCompositeEquipCreated(Action<List<string>> callBack)
        {
            this.compositeCreateCallback += callBack;
        }

        public void RemoveListenerOnCompositeEquipCreated(Action<List<string>> callBack)
        {
            this.compositeCreateCallback -= callBack;

        }

        public void InvokeCompositeEquipCreated(List<string> linkData)
        {
            if (this.compositeCreateCallback != null)
            {
                this.compositeCreateCallback(linkData);
            }
        }

        public void AddListenerOnEquipResetPosition(Action<string> callBack)
        {
            this.equipResetCallback += callBack;
        }

        public void RemoveListenerOnEquipResetPosition(Action<string> callBack)
        {
            this.equipResetCallback -= callBack;
        }

        public void InvokeEquipResetPosition(string guid)
        {
            if (this.equipResetCallback != null)
            {
                this.equipResetCallback(guid);
            }
        }

        #region IVLabApplication
        /// <summary>
        /// Routes the application-level notification into the listener event, so this method and
        /// InvokeEquipCreated reach the same handlers.
        /// </summary>
        public void OnEquipObjectCreated(string guid, string equipTypeId, string luaData)
        {
            InvokeEquipCreated(guid, equipTypeId, luaData);
        }

        public void OnAllEquipObjectsLoaded()
        {
            InvokeAllEquipLoaded();
        }

        //清除实验数据：LoadLabByPath 为当前实验设置的器材创建回调
        public void ClearLabData()
        {
            // Only the single object-created callback is cleared; listeners added through the Add
            // methods stay attached.
            this.equipObjCreatedCallback = null;
        }
        #endregion
    }
}

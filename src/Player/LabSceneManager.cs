/*
 * Spawns equipment GameObjects from equipment codes, type IDs or saved course data, places them
 * from JSON transform info, registers them in LabObjectManager under a GUID, and then notifies
 * IVLabApplication and the LevelRight message channel. Prefab lookup goes through
 * CreateEquipmentByCode or CreateEquipmentByID, which try equipment data before component data and
 * load the result under the scene's EquipRoot. Slave equipment gets a fresh GUID and is linked to
 * its master, looked up first among the scene's equip objects and then among its templates.
 * Destroy methods remove GameObjects and registry entries together. The callback fields let
 * outside listeners take create and destroy requests; the GUID overload of CreateEquipmentByCode
 * only prepares data and forwards it to the create listener.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using LitJson;
using RalvoRo.LabEvent;
using RalvoRo.LabFramework;
using RalvoRo.PlayerCore.Courseware;
using Newtonsoft.Json;
using UnityEngine;
using VLabPlatform;
using VLabResource;
using AgentSystem;
using ASETool;

namespace RalvoRo.PlayerCore.Player
{
    [RegisterAttribute(Singleton = true)]
    internal class LabSceneManager : ILabSceneMgr
    {
        #region CreateLabObjects

        /// <summary>
        /// Builds a scene object from saved course data. The metadata lookup rejects unknown codes
        /// before anything is spawned. CreateObjectInternal then positions and registers the object
        /// and creates its slaves, and it also returns quietly when the spawn gives null.
        /// </summary>
        public static void CreateEquipmentByInstance(CourseEquipData equipData)
        {
            string equipCode = equipData.EquipCode;
            if (string.IsNullOrEmpty(equipCode))
            {
                Debug.LogError("[LabSceneManager] CreateEquipmentByInstance: equipCode is empty.");
                return;
            }

            AbstractEquipmentMetaData metaData = ModuleManager.Instance.DataManager.GetEquipmentMetaDataByCode(equipCode);
            if (null == metaData)
            {
                Debug.LogErrorFormat("[LabSceneManager] CreateEquipmentByInstance: {0}'s data is null.", equipCode);
                return;
            }

            GameObject equipGo = CreateEquipmentByCode(equipCode);
            CreateObjectInternal(equipGo, equipData);
        }

        /// <summary>
        /// Spawns equipment for a GUID and JSON supplied by the caller. Any early return (empty
        /// code, unknown metadata, failed spawn) skips registration, notification and the callback
        /// alike. labGuid is not read here.
        /// </summary>
        public void CreateEquipment(string guid, string equipCode, JsonData luaData, string labGuid, Action<string, GameObject> callback)
        {
            if (string.IsNullOrEmpty(equipCode))
            {
                Debug.LogError("[LabSceneManager] CreateEquipmentByCode: equipCode is empty.");
                return;
            }


            // Metadata comes from ModuleManager's DataManager here, while the slave overloads
            // query VLabResourceCenter directly.
            AbstractEquipmentMetaData metaData = ModuleManager.Instance.DataManager.GetEquipmentMetaDataByCode(equipCode);
            if (null == metaData)
            {
                Debug.LogErrorFormat("[LabSceneManager] CreateEquipmentByCode: {0}'s data is null.", equipCode);
                return;
            }

            GameObject equipGo = CreateEquipmentByCode(equipCode);
            if (null == equipGo)
            {
                return;
            }
            // If luaData has neither "transformInfo" nor "TransformInfo", the object lands at the
            // origin with identity rotation.
            equipGo.transform.position = GetPositionFromJson(luaData);
            equipGo.transform.localRotation = GetLocalRotationFromJson(luaData);

            // This mutates the caller's luaData so that the same object stored in LabObjectManager
            // and serialized for OnEquipObjectCreated carries the GUID.
            luaData["GUID"] = guid;
            Singleton<LabObjectManager>.Instance.AddLabObj(guid, equipGo, luaData);

            IVLabApplication app = DependencyInjection.Container.Resolve<IVLabApplication>();
            if (app != null)
            {
                // The reported type id comes from the metadata, not from a caller argument.
                app.OnEquipObjectCreated(guid, metaData.TypeID.ToString(), luaData.ToJson());
            }

            // Sent only after registration, so whatever handles "Create" can already find the
            // object by GUID.
            VLabMsgUtil.SendMsgByChannel(MsgChannel.LevelRight, "Create");

            if (callback != null)
            {
                callback(guid, equipGo);
            }
        }

        /// <summary>
        /// Unlike CreateEquipment, the JSON here does not come from the caller. CourseMgr builds a
        /// CourseEquipObject from extLuaData, and its base JSON string supplies the transform and
        /// the registry data. The object is also added to the scene's EquipObjectList as a dynamic
        /// object, and the callback receives the final JSON string with the GUID written in.
        /// </summary>
        public void CreateEquipmentWithExtData(string guid, string equipCode, int equipTypeId, string extLuaData, Action<string, GameObject, string> callback)
        {
            if (string.IsNullOrEmpty(equipCode))
            {
                Debug.LogErrorFormat("[LabSceneManager] CreateEquipmentByLua: equipCode is empty.");
                return;
            }

            GameObject equipGo = null;

            AbstractEquipmentMetaData metaData = ModuleManager.Instance.DataManager.GetEquipmentMetaDataByCode(equipCode);
            if (null != metaData)
            {
                equipGo = CreateEquipmentByCode(equipCode);
            }
            else
            {
                Debug.LogErrorFormat("[LabSceneManager] CreateEquipmentByLua: {0}'s data is null.", equipCode);
            }

            // A missing metadata entry has already been logged and leaves equipGo null, so that
            // case also ends here.
            if (null == equipGo)
            {
                return;
            }

            // 创建对象实例数据 CourseEquipObject ---------------------------- //
            CourseEquipObject equipObject = PlayerCoreEntry.CourseMgr.CreateEquipObject(guid, equipCode, equipTypeId, extLuaData);

            // A parse exception is only logged; the null check below then ends the call before
            // registration or notification.
            JsonData equipJson = null;
            try
            {
                equipJson = JsonMapper.ToObject(equipObject.EquipData.CommonJsonData.BaseJsonStr);
            }
            catch (Exception ex)
            {
                Debug.LogErrorFormat("[LabSceneManager] CreateEquipmentByLua: deserilize json data exception: {0}", ex.Message);
            }

            if (null == equipJson)
            {
                return;
            }

            equipJson["GUID"] = guid;

            equipGo.transform.position = GetPositionFromJson(equipJson);
            equipGo.transform.localRotation = GetLocalRotationFromJson(equipJson);

            Singleton<LabObjectManager>.Instance.AddLabObj(guid, equipGo, equipJson);

            // 将实例数据 添加至场景对象列表
            PlayerCoreEntry.CourseScene.EquipObjectList.UpdateEquipObject(equipObject, SceneEditCommand.EquipToScene.ToString(), equipObject.GUID);
            // The object is fetched again by GUID so that EquipDynamic is set on the instance the
            // list holds after UpdateEquipObject.
            CourseEquipObject resEquipObj = PlayerCoreEntry.CourseScene.EquipObjectList.GetEquipObject(equipObject.GUID);
            if (resEquipObj != null)
            {
                resEquipObj.EquipObjectType = EquipObjectType.EquipDynamic;
            }

            // -------------------------------------------------------------- //

            IVLabApplication app = DependencyInjection.Container.Resolve<IVLabApplication>();
            if (app != null)
            {
                // Uses the caller's equipTypeId, not the metadata's TypeID as CreateEquipment
                // does.
                app.OnEquipObjectCreated(guid, equipTypeId.ToString(), equipJson.ToJson());
            }

            VLabMsgUtil.SendMsgByChannel(MsgChannel.LevelRight, "Create");
            if (callback != null)
            {
                callback(guid, equipGo, equipJson.ToJson());
            }
        }

        /// <summary>
        /// Follows the same steps as CreateEquipment, except that the reported type id is the
        /// caller's equipTypeId. agentType and labGuid play no part here.
        /// </summary>
        public void CreateEquipmentWithAgentType(string guid, string equipCode, int equipTypeId, JsonData luaData, string agentType, Action<string, GameObject> callback)
        {
            if (string.IsNullOrEmpty(equipCode))
            {
                Debug.LogError("[LabSceneManager] CreateEquipmentByLua: equipCode is empty.");
                return;
            }

            AbstractEquipmentMetaData metaData = ModuleManager.Instance.DataManager.GetEquipmentMetaDataByCode(equipCode);
            if (null == metaData)
            {
                Debug.LogErrorFormat("[LabSceneManager] CreateEquipmentByLua: {0}'s data is null.", equipCode);
                return;
            }

            GameObject equipGo = CreateEquipmentByCode(equipCode);
            if (null == equipGo)
            {
                return;
            }
            equipGo.transform.position = GetPositionFromJson(luaData);
            equipGo.transform.localRotation = GetLocalRotationFromJson(luaData);

            luaData["GUID"] = guid;
            Singleton<LabObjectManager>.Instance.AddLabObj(guid, equipGo, luaData);

            IVLabApplication app = DependencyInjection.Container.Resolve<IVLabApplication>();
            if (app != null)
            {
                app.OnEquipObjectCreated(guid, equipTypeId.ToString(), luaData.ToJson());
            }

            VLabMsgUtil.SendMsgByChannel(MsgChannel.LevelRight, "Create");

            if (callback != null)
            {
                callback(guid, equipGo);
            }
        }

        /// <summary>
        /// Creates one slave entry taken from CreateObjectInternal's loop. Because this again goes
        /// through CreateObjectInternal, nested slaves are created depth-first, each after its own
        /// master is registered.
        /// </summary>
        public static void CreateSlaveEquipmentByInstance(CourseEquipData equipInstance)
        {
            string equipCode = equipInstance.EquipCode;
            if (string.IsNullOrEmpty(equipCode))
            {
                Debug.LogError("[LabSceneManager] CreateSlaveEquipmentByInstance: equipCode is empty.");
                return;
            }

            AbstractEquipmentMetaData metaData = ModuleManager.Instance.DataManager.GetEquipmentMetaDataByCode(equipCode);
            if (null == metaData)
            {
                Debug.LogErrorFormat("[LabSceneManager] CreateSlaveEquipmentByInstance: slave {0}'s data is null.", equipCode);
                return;
            }

            GameObject equipGo = CreateEquipmentByCode(equipCode);
            CreateObjectInternal(equipGo, equipInstance);
        }

        /// <summary>
        /// Creates a slave by equipment code under masterGuid. Metadata and the spawned object are
        /// checked here, and the shared private overload then assigns the new GUID, registers the
        /// object and links it to the master.
        /// </summary>
        public void CreateSlaveEquipment(string masterGuid, string equipCode, int equipTypeId, string groupConf, Action<string, GameObject, string> callback)
        {
            if (string.IsNullOrEmpty(equipCode))
            {
                Debug.LogError("[LabSceneManager] create slave object for empty or null code.");
                return;
            }

            AbstractEquipmentMetaData metaData = VLabResource.VLabResourceCenter.Instance.GetEquipmentMetaDataByCode(equipCode);
            if (null == metaData)
            {
                Debug.LogErrorFormat("[LabSceneManager] slave equipment data is null for {0}", equipCode);
                return;
            }
            GameObject equipGo = CreateEquipmentByCode(equipCode);
            if (null == equipGo)
            {
                return;
            }
            CreateSlaveEquipment(masterGuid, equipTypeId, groupConf, equipGo, metaData, callback);
        }

        /// <summary>
        /// The ID-based counterpart of the code overload: both metadata and prefab are resolved by
        /// numeric type id, then the same shared overload finishes the work.
        /// </summary>
        [Obsolete("旧平台资源专用接口，非旧平台资源请使用CreateSlaveEquipment重载接口代替")]
        public void CreateSlaveEquipment(string masterGuid, int equipTypeId, string groupConf, Action<string, GameObject, string> callback)
        {
            AbstractEquipmentMetaData metaData = VLabResourceCenter.Instance.GetEquipmentMetaDataByID(equipTypeId);
            if (null == metaData)
            {
                Debug.LogErrorFormat("[LabSceneManager] slave equipment data is null for equip that id is {0}", equipTypeId);
                return;
            }

            GameObject equipGo = CreateEquipmentByID(equipTypeId);
            if (null == equipGo)
            {
                return;
            }
            CreateSlaveEquipment(masterGuid, equipTypeId, groupConf, equipGo, metaData, callback);
        }

        /// <summary>
        /// Spawns nothing itself. It fills in luaData and hands the request to the listener added
        /// through AddListenerOnCreateEquipment. It returns "" for null luaData and otherwise
        /// returns the guid passed in, whether or not a listener exists and whatever the listener
        /// returned.
        /// </summary>
        public string CreateEquipmentByCode(string guid, string equipCode, int equipTypeId, JsonData luaData, string labGuid, bool isDisplay = false)
        {
            if (null == luaData)
            {
                return "";
            }

            // NumberText is computed only when NumberName is present and non-empty, so other data
            // reaches the listener without a NumberText key.
            if (luaData.ContainsKey("NumberName") && !string.IsNullOrEmpty(luaData["NumberName"].ToString()))
            {
                luaData["NumberText"] = LabObjectNumberManager.CalcualteNumber(luaData["NumberName"].ToString());
            }

            // Either overwrites or adds the key, so the listener always sees the caller's
            // isDisplay flag.
            if (luaData.ContainsKey("isDisplay"))
            {
                luaData["isDisplay"] = isDisplay;
            }
            else
            {
                luaData.Add("isDisplay", isDisplay);
            }

            // 通知创建
            InvokeOnCreateEquipment(guid, equipCode, equipTypeId, luaData, labGuid);

            return guid;
        }
        #endregion

        #region DestoryLabObject

        /// <summary>
        /// Empty or unknown ids return silently. Unlike the array overload, this sends no
        /// DeleteLabObj message to the UI. Unity's Destroy takes effect at the end of the frame,
        /// but the registry entry is removed at once.
        /// </summary>
        public void DestroyLabObject(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return;
            }

            var destroyGo = Singleton<LabObjectManager>.Instance.GetLabObjGoByID(id);
            if (null == destroyGo)
            {
                return;
            }

            UnityEngine.Object.Destroy(destroyGo);
            Singleton<LabObjectManager>.Instance.DelLabObjByID(id);
        }


        /// <summary>
        /// Returns the same input array, not only the ids that actually had a registered object. An
        /// empty or null input returns a new empty array without touching the registry or messaging
        /// the UI.
        /// </summary>
        public string[] DestroyLabObject(string[] ids)
        {
            if (ids == null || ids.Length == 0)
            {
                return new string[0];
            }

            //删除3D场景上的物体
            Dictionary<string, GameObject> labObjGos = Singleton<LabObjectManager>.Instance.GetLabObjGos(new List<string>(ids));
            // Destroys only the GameObjects the registry returned for these ids; the DelLabObjByID
            // call after it receives the full id array.
            foreach (var go in labObjGos)
            {
                UnityEngine.Object.Destroy(go.Value);
            }

            //删除信息
            Singleton<LabObjectManager>.Instance.DelLabObjByID(ids);

            //通知UI删除数据
            VLabMsgUtil.SendMsgByChannel(MsgChannel.LevelLeft, "DeleteLabObj", ids);
            return ids;
        }

        /// <summary>
        /// The key list is read before anything is removed. Each object is destroyed, then the
        /// whole dictionary is reset in one call, and the UI gets a single "ResetLabObject"
        /// message. The returned array holds every key that was registered.
        /// </summary>
        public string[] DestroyAllLabObject()
        {
            List<string> keys = Singleton<LabObjectManager>.Instance.GetAllKeys();
            if (keys == null || keys.Count == 0)
            {
                return new string[0];
            }

            for (int i = keys.Count - 1; i >= 0; i--)
            {
                UnityEngine.Object.Destroy(Singleton<LabObjectManager>.Instance.GetLabObjGoByID(keys[i]));
            }

            Singleton<LabObjectManager>.Instance.ResetLabObjDict();
            VLabMsgUtil.SendMsgUI("ResetLabObject");
            return keys.ToArray();
        }
        #endregion

        /// <summary>
        /// Loads asynchronously through EquipmentLoader and passes the GameObject to callBack. It
        /// does no positioning, registration or notification. For an unknown code, callBack
        /// receives null if it was supplied.
        /// </summary>
        public void CreateEquipmentByCodeAsync(string equipCode, Action<GameObject> callBack)
        {
            ISceneManager sceneMgr = DependencyInjection.Container.Resolve<ISceneManager>();

            AbstractEquipmentMetaData metaData = VLabResourceCenter.Instance.GetEquipmentMetaDataByCode(equipCode);
            if (null != metaData)
            {
                IVLabCommon coreIns = DependencyInjection.Container.Resolve<IVLabCommon>();
                EquipmentLoader.CreateEquipmentAsync(metaData, sceneMgr.EquipRoot, !coreIns.UseLocalResource, callBack);
            }
            else
            {
                Debug.LogErrorFormat("[LabSceneManager] {0} does not exist!", equipCode);
                if (callBack != null)
                {
                    callBack(null);
                }
            }
        }

        /// <summary>
        /// Looks the GUID up through AgentSystem rather than LabObjectManager, so it returns null
        /// for objects that have no agent.
        /// </summary>
        public GameObject GetObjectByGuid(string guid)
        {
            Agent agent = ASETool.AgentManagerExtension.GetAgentByGuid(AgentSystem.AgentSystem.singleton.manager, guid);
            if (null != agent)
            {
                return agent.agentObj;
            }
            return null;
        }

        #region Event
        /// <summary>
        /// Each listener field is a multicast delegate. When several listeners are added, the
        /// Invoke method returns only the last listener's return value.
        /// </summary>
        private OnCreateEquipmentWithAgentType onCreateEquipWithAgentTypeCB;
        public void AddListenerOnCreateEquipmentWithAgentType(OnCreateEquipmentWithAgentType callback)
        {
            onCreateEquipWithAgentTypeCB += callback;
        }
        public void RemoveListenerOnCreateEquipmentWithAgentType(OnCreateEquipmentWithAgentType callback)
        {
            onCreateEquipWithAgentTypeCB -= callback;
        }
        public string InvokeOnCreateEquipmentWithAgentType(string guid, string equipCode, int equipTypeId, JsonData luaData, string agentType)
        {
            if (onCreateEquipWithAgentTypeCB != null)
            {
                return onCreateEquipWithAgentTypeCB(guid, equipCode, equipTypeId, luaData, agentType);
            }
            // With no listener the result is an empty string, which callers cannot tell apart from
            // a listener that returned "".
            return string.Empty;
        }

        private OnCreateEquipment onCreateEquipCB;
        public void AddListenerOnCreateEquipment(OnCreateEquipment callback)
        {
            onCreateEquipCB += callback;
        }
        public void RemoveListenerOnCreateEquipment(OnCreateEquipment callback)
        {
            onCreateEquipCB -= callback;
        }
        public string InvokeOnCreateEquipment(string guid, string equipCode, int equipTypeId, JsonData luaData, string labGuid)
        {
            if (onCreateEquipCB != null)
            {
                return onCreateEquipCB(guid, equipCode, equipTypeId, luaData, labGuid);
            }
            return string.Empty;
        }

        private OnDestroyLabObject onDestroyLabObjectCB;
        public void AddListenerOnDestroyLabObject(OnDestroyLabObject callback)
        {
            onDestroyLabObjectCB += callback;
        }
        public void RemoveListenerOnDestroyLabObject(OnDestroyLabObject callback)
        {
            onDestroyLabObjectCB -= callback;
        }
        public string[] InvokeOnDestroyLabObject(string[] guids)
        {
            if (onDestroyLabObjectCB != null)
            {
                return onDestroyLabObjectCB(guids);
            }
            // With no listener an empty array is returned rather than null.
            return new string[0];
        }


        private OnDestroyAllLabObject onDestroyAllLabObjectCB;
        public void AddListenerOnDestroyAllLabObject(OnDestroyAllLabObject callback)
        {
            onDestroyAllLabObjectCB += callback;
        }

        public void RemoveListenerOnDestroyAllLabObject(OnDestroyAllLabObject callback)
        {
            onDestroyAllLabObjectCB -= callback;
        }

        public string[] InvokeOnDestroyAllLabObject()
        {
            if (onDestroyAllLabObjectCB != null)
            {
                return onDestroyAllLabObjectCB();
            }
            return new string[0];
        }
        #endregion

        /// <summary>
        /// Equipment data is tried before component data, so a code found in both always spawns the
        /// equipment version. It returns null when neither is found.
        /// </summary>
        private static GameObject CreateEquipmentByCode(string equipCode)
        {
            if (string.IsNullOrEmpty(equipCode))
            {
                return null;
            }

            ModuleEquipmentData equipmentData = VLabResourceCenter.Instance.GetEquipmentByCode(equipCode);
            if (null != equipmentData)
            {
                return CreateEquipmentByData(equipmentData);
            }

            ModuleComponentData slaveEquipmentData = VLabResourceCenter.Instance.GetComponentByCode(equipCode);
            if (null != slaveEquipmentData)
            {
                return CreateEquipmentByData(slaveEquipmentData);
            }
            return null;
        }

        /// <summary>
        /// Same lookup order as the code variant, keyed by numeric id instead.
        /// </summary>
        [Obsolete("旧平台资源专用接口，非旧平台资源请使用CreateEquipmentByID接口代替")]
        private static GameObject CreateEquipmentByID(int equipID)
        {
            ModuleEquipmentData equipmentData = VLabResourceCenter.Instance.GetEquipmentByID(equipID);
            if (null != equipmentData)
            {
                return CreateEquipmentByData(equipmentData);
            }

            ModuleComponentData slaveEquipmentData = VLabResourceCenter.Instance.GetComponentByID(equipID);
            if (null != slaveEquipmentData)
            {
                return CreateEquipmentByData(slaveEquipmentData);
            }
            return null;
        }

        /// <summary>
        /// Loads under the scene's EquipRoot, passing the negation of UseLocalResource as the
        /// loader's flag. Every successful spawn gets a scale component through
        /// GetOrAddScaleComponent.
        /// </summary>
        private static GameObject CreateEquipmentByData(ModuleEquipmentData equipmentData)
        {
            if (null == equipmentData)
            {
                Debug.LogError("[LabObjectCreater] module equipment data is null!");
                return null;
            }

            ISceneManager sceneMgr = DependencyInjection.Container.Resolve<ISceneManager>();
            IVLabCommon coreIns = DependencyInjection.Container.Resolve<IVLabCommon>();
            GameObject equipmentGO = EquipmentLoader.CreateEquipment(equipmentData, sceneMgr.EquipRoot, !coreIns.UseLocalResource);
            if (null == equipmentGO)
            {
                return null;
            }
            GameObjScale.GetOrAddScaleComponent(equipmentGO);
            return equipmentGO;
        }

        private static GameObject CreateEquipmentByData(ModuleComponentData slaveEquipmentData)
        {
            if (null == slaveEquipmentData)
            {
                Debug.LogError("[LabObjectCreater] module slave equipment data(ModuleComponentData) is null!");
                return null;
            }

            ISceneManager sceneMgr = DependencyInjection.Container.Resolve<ISceneManager>();
            IVLabCommon coreIns = DependencyInjection.Container.Resolve<IVLabCommon>();
            GameObject equipmentGO = EquipmentLoader.CreateEquipment(slaveEquipmentData, sceneMgr.EquipRoot, !coreIns.UseLocalResource);
            GameObjScale.GetOrAddScaleComponent(equipmentGO);
            return equipmentGO;
        }

        /// <summary>
        /// Position and rotation come straight from the CourseEquipData fields rather than from
        /// JSON. The master is registered and the "Create" message is sent before any slave is
        /// created.
        /// </summary>
        private static void CreateObjectInternal(GameObject equipGo, CourseEquipData equipInstance)
        {
            if (null == equipGo)
            {
                return;
            }

            equipGo.transform.position = equipInstance.Position;
            equipGo.transform.localRotation = equipInstance.LocalRotation;

            var baseJson = equipInstance.BaseJsonData;
            Singleton<LabObjectManager>.Instance.AddLabObj(equipInstance.GUID, equipGo, baseJson);

            IVLabApplication app = DependencyInjection.Container.Resolve<IVLabApplication>();
            if (app != null)
            {
                app.OnEquipObjectCreated(equipInstance.GUID, equipInstance.EquipTypeId.ToString(), baseJson.ToJson());
            }

            VLabMsgUtil.SendMsgByChannel(MsgChannel.LevelRight, "Create");

            //create group equipment
            var slaves = equipInstance.Slaves;
            foreach (var slave in slaves)
            {
                CreateSlaveEquipmentByInstance(slave);
            }
        }

        /// <summary>
        /// Reads PositionX, PositionY and PositionZ from the transform block. With no block it
        /// returns Vector3.zero.
        /// </summary>
        internal static Vector3 GetPositionFromJson(JsonData jsonData)
        {
            var transformInfo = GetTransformInfoFromJson(jsonData);
            if (transformInfo != null)
            {
                return new Vector3((float)transformInfo["PositionX"], (float)transformInfo["PositionY"], (float)transformInfo["PositionZ"]);
            }
            return Vector3.zero;
        }

        /// <summary>
        /// The four values are used as quaternion components x, y, z, w directly, not as Euler
        /// angles. With no transform block it returns identity.
        /// </summary>
        internal static Quaternion GetLocalRotationFromJson(JsonData jsonData)
        {
            var transformInfo = GetTransformInfoFromJson(jsonData);
            if (transformInfo != null)
            {
                return new Quaternion((float)transformInfo["RotateX"], (float)transformInfo["RotateY"], (float)transformInfo["RotateZ"], (float)transformInfo["RotateW"]);
            }

            return Quaternion.identity;
        }

        /// <summary>
        /// The lowercase "transformInfo" key wins. "TransformInfo" is used only when the lowercase
        /// key is absent or holds null. The result is null when jsonData is null or neither key is
        /// present, and the two callers above turn that into zero or identity.
        /// </summary>
        internal static JsonData GetTransformInfoFromJson(JsonData jsonData)
        {
            if (null == jsonData)
            {
                return null;
            }

            JsonData transformInfo = null;
            if (jsonData.ContainsKey("transformInfo"))
            {
                transformInfo = jsonData["transformInfo"];
            }

            if (transformInfo == null && jsonData.ContainsKey("TransformInfo"))
            {
                transformInfo = jsonData["TransformInfo"];
            }

            return transformInfo;
        }

        /// <summary>
        /// Shared by both public slave overloads. Each call creates a new random GUID and builds
        /// CourseEquipData from the metadata; its base JSON places and registers the object.
        /// groupConf is parsed with Newtonsoft into EquipGroupCfg. For CourseEquipDataV20 data, the
        /// slave is added to the master and the master's GroupID is written into equipJson as the
        /// composite id.
        /// </summary>
        private void CreateSlaveEquipment(string masterGuid, int equipTypeId, string groupConf, GameObject equipGO, AbstractEquipmentMetaData metaData, Action<string, GameObject, string> callback)
        {
            string guid = Guid.NewGuid().ToString();
            CourseEquipData dataInstance = PlayerCoreEntry.CourseMgr.CreateEquipData(guid, metaData);

            JsonData equipJson = null;
            EquipGroupCfg equipGroup = null;
            try
            {
                equipJson = JsonMapper.ToObject(dataInstance.CommonJsonData.BaseJsonStr);
                equipGO.transform.position = GetPositionFromJson(equipJson);
                equipGO.transform.localRotation = GetLocalRotationFromJson(equipJson);

                Singleton<LabObjectManager>.Instance.AddLabObj(guid, equipGO, equipJson);

                equipGroup = Newtonsoft.Json.JsonConvert.DeserializeObject<EquipGroupCfg>(groupConf);
            }
            catch (Exception ex)
            {
                Debug.LogErrorFormat("[LabObjectCreator] CreateSlaveEquipment: deserilize json data exception: {0}", ex.Message);
            }

            // A failure in the try block leaves equipJson or equipGroup null, and either check
            // below ends the call without invoking the callback.
            if (null == equipJson)
            {
                return;
            }

            if (null == equipGroup)
            {
                Debug.LogError("[LabObjectCreator] equip group configuration is null.");
                return;
            }

            // Non-V20 data, or a masterGuid found in neither list, skips the linking step, but the
            // callback still runs with the unlinked slave.
            if (dataInstance is CourseEquipDataV20)
            {
                CourseEquipDataV20 courseEquipDV20 = dataInstance as CourseEquipDataV20;
                CourseEquipObject equipObject = PlayerCoreEntry.CourseScene.EquipObjectList.GetEquipObject(masterGuid);
                if (null != equipObject)
                {
                    equipObject.AddSlave(masterGuid, guid, equipTypeId, equipGroup, courseEquipDV20);
                    EquipCommonJsonData.SetCompositeID(equipJson, equipObject.GroupID.ToString());
                }
                else
                {
                    CourseEquipTemplate equipTemplate = PlayerCoreEntry.CourseScene.EquipTemplateList.GetEquipTemplate(masterGuid);
                    if (null != equipTemplate)
                    {
                        equipTemplate.AddSlave(masterGuid, guid, equipTypeId, equipGroup, courseEquipDV20);
                        EquipCommonJsonData.SetCompositeID(equipJson, equipTemplate.GroupID.ToString());
                    }
                }
            }

            if (callback != null)
            {
                callback(guid, equipGO, equipJson.ToJson());
            }
        }
    }
}

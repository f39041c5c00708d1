/*
 * Builds the lab scene from the courseware's equipment list as coroutines on Scheduler and reports
 * the outcome through a callback. The 3D path creates equipment one instance per frame while
 * keeping it hidden. The VR path first loads each distinct asset bundle and its Lua agent, then
 * creates each master object followed by its slaves. Objects created on the VR path are registered
 * with LabObjectManager, reported to IVLabApplication and placed relative to the table centre held
 * by ISceneManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using VLabPlatform;
using VLabResource;
using Autofac;
using UnityEngine;
using LitJson;
using RalvoRo.LabEvent;
using RalvoRo.PlayerCore.Courseware;

namespace RalvoRo.PlayerCore.Player
{
    /// <summary>
    ///  实验场景构建器。通过【实验课件】数据的描述，在游戏场景中动态加载实验组件。
    /// </summary>
    internal class SceneConstructor
    {
        /// <summary>
        /// Returns at once, and the result arrives through the callback. Debug mode sends any play
        /// model down the 3D path. An unsupported model reports false without starting a coroutine.
        /// </summary>
        public void ConstructAsync(Action<bool> callback)
        {
            var playModel = PlayerCoreEntry.CoursePlayer.CurPlayModel;

            if(playModel == PlayModel.TD || playModel == PlayModel.ED || PlayerCoreEntry.CoursePlayer.PlayerSettings.IsDebugMode)
            {
                Scheduler.Instance.StartCoroutine(Construct3DSceneCo(callback));
            }
            else if (playModel == PlayModel.VR || playModel == PlayModel.HoloVR)
            {
                Scheduler.Instance.StartCoroutine(ConstructVRSceneCo(callback));
            }
            else
            {
                Debug.LogWarningFormat("[CoursewarePlayer] unspportted play model: {0}", playModel);
                callback?.Invoke(false);
            }
        }
        #region 3D模式
        /// <summary>
        /// Deactivates a GameObject named ForceEngine, if one exists, while equipment is created,
        /// and reactivates it afterwards. The UI gets LoadingComponents before creation and Open
        /// after it. This path always reports true.
        /// </summary>
        private IEnumerator Construct3DSceneCo(Action<bool> callback)
        {
            yield return new WaitForEndOfFrame();

            GameObject forceGO = GameObject.Find("ForceEngine");
            if (forceGO != null)
            {
                forceGO.SetActive(false);
            }

            VLabMsgUtil.SendMsgUI("LoadingComponents");
            var dict = PlayerCoreEntry.CourseScene.EquipObjectList.GetAllEquipObjects();
            yield return ConstructLabObjects(dict);

            // Runs only after every equipment object has been created.
            var vlabApp = DependencyInjection.Container.Resolve<IVLabApplication>();
            if (null != vlabApp)
            {
                vlabApp.OnAllEquipObjectsLoaded();
            }

            VLabMsgUtil.SendMsgUI("Open");
            if (forceGO != null)
            {
                forceGO.SetActive(true);
            }
            callback?.Invoke(true);
            yield return null;
        }

        /// <summary>
        /// 构建所有的实验器材对象
        /// </summary>
        /// <param name="equipObjects"></param>
        /// <returns></returns>
        private IEnumerator ConstructLabObjects(IEnumerable<CourseEquipObject> equipObjects)
        {
            // Creates one instance per frame. HideAll after each creation keeps all objects hidden
            // until the loop ends, and ShowAll then reveals them together. An empty list goes
            // straight to ShowAll.
            foreach (var equipObject in equipObjects)
            {
                LabSceneManager.CreateEquipmentByInstance(equipObject.EquipData);
                Singleton<LabObjectManager>.Instance.HideAll();
                yield return null;
            }
            Singleton<LabObjectManager>.Instance.ShowAll();
        }
        #endregion       

        #region VR模式
        /// <summary>
        /// Bundles are loaded before any object is created. The callback reports true even when
        /// single items were skipped.
        /// </summary>
        private IEnumerator ConstructVRSceneCo(Action<bool> callback)
        {
            var equipObjects = PlayerCoreEntry.CourseScene.EquipObjectList.GetAllEquipObjects();
            var count = PlayerCoreEntry.CourseScene.EquipObjectList.EquipObjectsCount;
            // 预加载所有器材资源
            yield return PreloadEquipResources(equipObjects, count, callback);

            // 生成所有器材对象
            yield return CreateEquipObjects(equipObjects, count, callback);

            callback?.Invoke(true);
        }
        private IEnumerator PreloadEquipResources(IEnumerable<CourseEquipObject> equipObjects, int count, Action<bool> callback)
        {
            // The count comes from EquipObjectsCount, so a count below one returns without
            // loading, whatever the sequence holds.
            if (null == equipObjects || count < 1)
            {
                yield break;
            }
            else
            {
                // 器材编码去重
                HashSet<string> equipCodes = new HashSet<string>();
                // A code shared by several objects is loaded once. For example, masters A and B,
                // each with a slave A, give the set {A, B}. An empty GUID is only logged, not
                // skipped.
                foreach (var equipObject in equipObjects)
                {
                    if (string.IsNullOrEmpty(equipObject.GUID))
                    {
                        Debug.LogWarningFormat("[CoursewarePlayer] {0}'s object guid is empty or null.", equipObject.EquipName);
                    }
                    equipCodes.Add(equipObject.EquipCode);

                    var slaves = equipObject.GetAllSlaves();
                    foreach (var slave in slaves)
                    {
                        equipCodes.Add(slave.EquipCode);
                    }
                }

                foreach (var equipCode in equipCodes)
                {
                    // Empty codes, missing metadata and missing bundle files are skipped with a
                    // warning, so one bad entry does not stop the rest.
                    if (string.IsNullOrEmpty(equipCode))
                        continue;

                    AbstractEquipmentMetaData equipmentMetaData = VLabResourceCenter.Instance.GetEquipmentMetaDataByCode(equipCode);
                    if (equipmentMetaData == null)
                    {
                        Debug.LogWarningFormat("[CoursewarePlayer] can not find {0}'s meta file.", equipCode);
                        continue;
                    }

                    if (!File.Exists(equipmentMetaData.BundlePath))
                    {
                        Debug.LogWarningFormat("[CoursewarePlayer] {0}'s bundle does not exist: {1}", equipCode, equipmentMetaData.BundlePath);
                        continue;
                    }

                    AssetBundleCreateRequest request = MonoSingleton<AssetBundleCache>.Instance.LoadAssetBundleAsync(equipmentMetaData.BundlePath);
                    // Waits for the bundle request plus one more frame before loading the prefab
                    // from that bundle path.
                    yield return request;
                    yield return null;
                    NDLoad.LoadPrefabInBundle(equipmentMetaData.BundlePath, equipCode);

                    //加载lua agent
                    var luaAgenter = DependencyInjection.Container.Resolve<IPlayerLuaAgenter>();
                    luaAgenter.AddElementAgent(equipCode);
                }

                yield return null;
            }
        }
        private IEnumerator CreateEquipObjects(IEnumerable<CourseEquipObject> equipObjects, int count, Action<bool> callback)
        {
            if (null == equipObjects || count < 1)
            {
                yield break;
            }
            else
            {
                // Objects are created one at a time: each master and its slaves finish before the
                // next master starts.
                foreach (var equipObject in equipObjects)
                {
                    if (string.IsNullOrEmpty(equipObject.GUID))
                    {
                        Debug.LogWarningFormat("[CoursewarePlayer] {0}'s object guid is empty or null.", equipObject.EquipName);
                    }
                    yield return CreateEquipObject(equipObject);
                }
            }
        }
        private IEnumerator CreateEquipObject(CourseEquipObject equipObject)
        {
            // Creation is started before the end-of-frame wait, and the coroutine then waits for
            // the creation callback.
            var masterAsync = CreateEquipObjectGO(equipObject.GUID, equipObject.EquipCode, equipObject.EquipTypeId, equipObject.EquipData, equipObject.EquipData.CommonJsonData.BaseJsonData);
            yield return new WaitForEndOfFrame();
            yield return masterAsync;
            var masterGo = masterAsync.Result;
            // Slaves are created only if the master was. A null master, from a failed load or an
            // exception, skips all of them. Each slave is placed using its own CourseEquipData.
            if (null != masterGo)
            {
                var slaveGuids = new List<string>();
                var slaves = equipObject.GetAllSlaves();
                foreach (var slave in slaves)
                {
                    var slaveAsync = CreateEquipObjectGO(slave.GUID, slave.EquipCode, slave.EquipTypeId, slave, slave.CommonJsonData.BaseJsonData);
                    yield return slaveAsync;
                    var slaveGO = slaveAsync.Result;
                    if (null != slaveGO)
                    {
                        slaveGuids.Add(slave.GUID);
                    }
                }
            }
        }
        /// <summary>
        /// Wraps the callback-based CreateEquipmentByCodeAsync in a yieldable operation. A non-null
        /// object is registered under its GUID, reported with the type id as text plus its JSON,
        /// then positioned. IsDone is set for null results too, so a waiting coroutine does not
        /// stall, and a null Result marks failure.
        /// </summary>
        private VLabAsyncOperation<GameObject> CreateEquipObjectGO(string equipGuid, string equipCode, int equipTypeId, CourseEquipData equipData, JsonData jsonData)
        {
            VLabAsyncOperation<GameObject> asyncOp = new VLabAsyncOperation<GameObject>();

            try
            {
                var labSceneMgr = DependencyInjection.Container.Resolve<ILabSceneMgr>();
                labSceneMgr.CreateEquipmentByCodeAsync(equipCode, (equipGO) =>
                {
                    if (null != equipGO)
                    {
                        Singleton<LabObjectManager>.Instance.AddLabObj(equipGuid, equipGO, jsonData);

                        var vlabApp = DependencyInjection.Container.Resolve<IVLabApplication>();
                        vlabApp.OnEquipObjectCreated(equipGuid, equipTypeId.ToString(), jsonData.ToJson());

                        SetTranformInfo(equipGO.transform, equipData);
                    }
                    asyncOp.IsDone = true;
                    asyncOp.Result = equipGO;
                });
            }
            catch (Exception ex)
            {
                // Result stays null here, which CreateEquipObject treats as a failed creation.
                asyncOp.IsDone = true;
                Debug.LogWarningFormat("[CoursewarePlayer]：{0}, exception: {1}, stack trace: {2}", equipCode, ex.Message, ex.StackTrace);
            }
            return asyncOp;
        }
        /// <summary>
        /// Parents the object to EquipRoot, then shifts the stored position by the table centre on
        /// x and z only. Position (0.1, 0.8, -0.2) with TableCenter (2, 0.75, 3) gives (2.1, 0.8,
        /// 2.8). The rotation is local, so it is relative to EquipRoot.
        /// </summary>
        private void SetTranformInfo(Transform transform, CourseEquipData equipInstance)
        {
            var sceneMgr = DependencyInjection.Container.Resolve<ISceneManager>();

            // 基于桌面中心坐标转换
            transform.SetParent(sceneMgr.EquipRoot);

            transform.position = equipInstance.Position + new Vector3(sceneMgr.TableCenter.x, 0, sceneMgr.TableCenter.z);
            transform.localRotation = equipInstance.LocalRotation;
        }
        /// <summary>
        /// Unity keeps the coroutine suspended while keepWaiting is true, that is, until IsDone is
        /// set.
        /// </summary>
        private class VLabAsyncOperation<T> : CustomYieldInstruction where T : UnityEngine.Object
        {
            public bool IsDone { get; set; }
            public override bool keepWaiting => !IsDone;
            public T Result { get; set; }
        }
        #endregion
    }
}

/*
 * Turns equipment or component data into prefab instances under a given parent, either
 * synchronously or through a callback. Each path first checks its data, then picks an asset source
 * by isUseAB: an asset bundle file on disk, or a Resources prefab path chosen from tags. Before
 * loading, each path registers the element with the IPlayerLuaAgenter resolved from the Autofac
 * container, so registration has already happened even when the load later yields nothing. The
 * synchronous overloads return the instance, or null after logging. The asynchronous path reports
 * its result, or null, through the callback, and InstantiateGameObject does the final placement.
 */
using System;
using System.IO;

using Autofac;

using UnityEngine;

using VLabPlatform;

namespace RalvoRo.PlayerCore.Player
{
    internal static class EquipmentLoader
    {
        /// <summary>
        /// Builds an instance from ModuleEquipmentData. It returns null after logging when the
        /// data, its meta data, the bundle dependency, the bundle file or the loaded prefab is
        /// missing. In resource mode the prefab path comes from ModuleData.Tags.
        /// </summary>
        internal static GameObject CreateEquipment(ModuleEquipmentData equipmentData, Transform parent, bool isUseAB = false)
        {
            if (equipmentData == null)
            {
                Debug.LogError("[EquipmentLoader] equipment data is null.");
                return null;
            }

            string resourceCode = equipmentData.Code;

            if (equipmentData.MetaData == null)
            {
                Debug.LogErrorFormat("[EquipmentLoader] equipment meta data is null for {0}", resourceCode);
                return null;
            }

            GameObject equipmentPrefab;
            if (isUseAB)
            {
                AbstractDependency dependency = equipmentData.MetaData.DependentResource;
                if (dependency == null)
                {
                    Debug.LogErrorFormat("[EquipmentLoader] {0} does not has resource dependency.", resourceCode);
                    return null;
                }
                string bundlePath = equipmentData.MetaData.BundlePath;
                // File.Exists also returns false for a null or empty path, so an unset BundlePath
                // stops here before reaching the bundle loader; the dependency's Code is only used
                // for this message.
                if (!File.Exists(bundlePath))
                {
                    Debug.LogErrorFormat("[EquipmentLoader] assetbundle of {0} doest not exist.", dependency.Code);
                    return null;
                }
                // In bundle mode the agent receives the whole data object, while the resource
                // branch below passes only the code to AddElementAgentLocal.
                var agenter = DependencyInjection.Container.Resolve<IPlayerLuaAgenter>();
                agenter.AddElementAgent(equipmentData);
                equipmentPrefab = NDLoad.LoadPrefabInBundle(bundlePath, resourceCode);
            }
            else
            {
                // AddElementAgentLocal is called on the result of an as cast, so this branch
                // requires the container to resolve IPlayerLuaAgenter to the concrete
                // PlayerLuaAgenter.
                var agenter = DependencyInjection.Container.Resolve<IPlayerLuaAgenter>() as PlayerLuaAgenter;
                agenter.AddElementAgentLocal(resourceCode);
                string equipmentPrefabInRes = equipmentData.ModuleData.GetResourcePrefab(equipmentData.ModuleData.Tags);
                equipmentPrefab = NDLoad.LoadPrefabInRes(equipmentPrefabInRes);
            }

            if (null == equipmentPrefab)
            {
                Debug.LogErrorFormat("[EquipmentLoader] {0}'s prefab asset is null.", resourceCode);
                return null;
            }
            // Placement is left to NDLoad.Instantiate; the renaming, local-transform reset and
            // scale component applied by InstantiateGameObject are not applied in this method.
            return NDLoad.Instantiate(equipmentPrefab, parent);
        }

        /// <summary>
        /// Same flow as the equipment overload, but for component data. Here
        /// MetaData.ExtendMetaData must also be non-null, since the dependency and bundle path come
        /// from it, and in resource mode the prefab is chosen with ModuleData.LocalTags.
        /// </summary>
        internal static GameObject CreateEquipment(ModuleComponentData slaveEquipmentData, Transform parent, bool isUseAB = false)
        {
            if (slaveEquipmentData == null)
            {
                Debug.LogError("[EquipmentLoader] equipment data is null.");
                return null;
            }

            string resourceCode = slaveEquipmentData.Code;
            if (slaveEquipmentData.MetaData == null || slaveEquipmentData.MetaData.ExtendMetaData == null)
            {
                Debug.LogErrorFormat("[EquipmentLoader] equipment meta data is null for {0}", resourceCode);
                return null;
            }
            GameObject equipmentPrefab;
            AbstractEquipmentMetaData equipmentMetaData = slaveEquipmentData.MetaData.ExtendMetaData;
            if (isUseAB)
            {
                AbstractDependency dependency = equipmentMetaData.DependentResource;
                if (dependency == null)
                {
                    Debug.LogErrorFormat("[EquipmentLoader] {0} does not has resource dependency.", resourceCode);
                    return null;
                }
                string bundlePath = equipmentMetaData.BundlePath;
                if (!File.Exists(bundlePath))
                {
                    Debug.LogErrorFormat("[EquipmentLoader] assetbundle of {0} doest not exist.", dependency.Code);
                    return null;
                }
                var agenter = DependencyInjection.Container.Resolve<IPlayerLuaAgenter>();
                agenter.AddElementAgent(slaveEquipmentData);
                equipmentPrefab = NDLoad.LoadPrefabInBundle(bundlePath, resourceCode);
            }
            else
            {
                var agenter = DependencyInjection.Container.Resolve<IPlayerLuaAgenter>() as PlayerLuaAgenter;
                agenter.AddElementAgentLocal(resourceCode);
                string equipmentPrefabInRes = slaveEquipmentData.ModuleData.GetResourcePrefab(slaveEquipmentData.ModuleData.LocalTags);
                equipmentPrefab = NDLoad.LoadPrefabInRes(equipmentPrefabInRes);
            }

            if (null == equipmentPrefab)
            {
                Debug.LogError("[EquipmentLoader] equipment prefab asset is null.");
                return null;
            }
            return NDLoad.Instantiate(equipmentPrefab, parent);
        }

        /// <summary>
        /// Asynchronous counterpart that works from meta data alone. Every failure detected before
        /// a load starts invokes callBack with null, so callers can treat a null result as failure.
        /// A null callBack is allowed and is simply skipped.
        /// </summary>
        internal static void CreateEquipmentAsync(AbstractEquipmentMetaData equipMetaData, Transform parent,
            bool isUseAB, Action<GameObject> callBack)
        {
            if (equipMetaData == null)
            {
                Debug.LogError("[EquipmentLoader] equipment data or meta data is null.");
                if (callBack != null)
                {
                    callBack(null);
                }
                return;
            }

            if (isUseAB)
            {
                AbstractDependency dependency = equipMetaData.DependentResource;
                if (dependency == null)
                {
                    Debug.LogErrorFormat("[EquipmentLoader] {0} does not has resource dependency.", equipMetaData.Code);
                    if (callBack != null)
                    {
                        callBack(null);
                    }
                    return;
                }
                string bundlePath = equipMetaData.BundlePath;
                if (!File.Exists(bundlePath))
                {
                    Debug.LogErrorFormat("[EquipmentLoader] assetbundle of {0} doest not exist.", dependency.Code);
                    if (callBack != null)
                    {
                        callBack(null);
                    }
                    return;
                }
                var agenter = DependencyInjection.Container.Resolve<IPlayerLuaAgenter>();
                // Only the code is registered here, unlike the synchronous bundle paths, which
                // pass the data object.
                agenter.AddElementAgent(equipMetaData.Code);

                // The lambda captures parent and callBack, so the instance is created only when
                // NDLoad delivers the prefab; if it delivers null, InstantiateGameObject reports
                // null.
                NDLoad.LoadPrefabAsync<GameObject>(bundlePath, equipMetaData.Code, go =>
                {
                    InstantiateGameObject(equipMetaData.Code, go, parent, callBack);
                });
            }
            else
            {
                var agenter = DependencyInjection.Container.Resolve<IPlayerLuaAgenter>() as PlayerLuaAgenter;
                agenter.AddElementAgentLocal(equipMetaData.Code);
                string equipmentPrefabInRes = string.Empty;

                // Meta data carries no Resources path, so the code is looked up first as equipment
                // and then as a component. In both cases the meta data's own Tags select the
                // prefab, not the module's.
                ModuleEquipmentData moduleData = VLabResource.VLabResourceCenter.Instance.GetEquipmentByCode(equipMetaData.Code);
                if (moduleData != null)
                {
                    equipmentPrefabInRes = moduleData.ModuleData.GetResourcePrefab(equipMetaData.Tags);
                }
                else
                {
                    //部件
                    ModuleComponentData componentData = VLabResource.VLabResourceCenter.Instance.GetComponentByCode(equipMetaData.Code);
                    if (componentData != null)
                        equipmentPrefabInRes = componentData.ModuleData.GetResourcePrefab(equipMetaData.Tags);
                }

                // An empty path means neither lookup found the code, or GetResourcePrefab returned
                // empty. This is reported as a failure instead of starting a load.
                if (!string.IsNullOrEmpty(equipmentPrefabInRes))
                {
                    NDLoad.LoadPrefabInResAsync(equipmentPrefabInRes, go =>
                  {
                      InstantiateGameObject(equipMetaData.Code, go, parent, callBack);
                  });
                }
                else
                {
                    Debug.LogErrorFormat("[EquipmentLoader] equipment data is null of {0}", equipMetaData.Code);
                    if (callBack != null)
                    {
                        callBack(null);
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Finishes an asynchronous load: it copies the prefab, names the copy after equipCode,
        /// attaches it to parent and hands it to callBack. A null prefab is reported as null
        /// without instantiating anything.
        /// </summary>
        internal static void InstantiateGameObject(string equipCode, GameObject obj, Transform parent, Action<GameObject> callBack)
        {
            if (null == obj)
            {
                if (callBack != null)
                {
                    callBack(null);
                }
                return;
            }
            var go = GameObject.Instantiate(obj);
            go.name = equipCode;

            Transform trans = go.transform;
            // SetParent keeps the world position by default, so the local resets that follow are
            // what put the copy at the parent's origin, with the parent's orientation and unit
            // local scale. With a null parent they act in world space.
            trans.SetParent(parent);
            trans.localPosition = Vector3.zero;
            trans.localRotation = Quaternion.identity;
            trans.localScale = Vector3.one;
            GameObjScale.GetOrAddScaleComponent(go);

            if (callBack != null)
            {
                callBack(go);
            }
        }
    }
}

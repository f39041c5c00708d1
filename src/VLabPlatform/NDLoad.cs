/*
 * Loads GameObject prefabs from asset bundles or from Resources and instantiates them. Bundle
 * access goes through the shared AssetBundleCache, so sync and async loads of the same bundle
 * reuse one loaded bundle. The async methods start coroutines on Scheduler.Instance and report
 * through a callback. Failures are logged and passed to the callback as null rather than thrown.
 */
using System;
using System.Collections;
using UnityEngine;

namespace VLabPlatform
{
    /// <summary>
    /// 预制体加载：从资源包（经 AssetBundleCache 缓存）或 Resources 加载，异步加载在帧循环中完成
    /// </summary>
    public static class NDLoad
    {
        public static GameObject LoadPrefabInBundle(string bundlePath, string assetName)
        {
            AssetBundle bundle = MonoSingleton<AssetBundleCache>.Instance.GetAssetBundle(bundlePath);
            if (null == bundle)
            {
                Debug.LogErrorFormat("[NDLoad] can not load assetbundle: {0}", bundlePath);
                return null;
            }
            // Returns null when the bundle has no asset with that name of type GameObject.
            return bundle.LoadAsset<GameObject>(assetName);
        }

        public static GameObject LoadPrefabInRes(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                Debug.LogError("[NDLoad] prefab path in resources is empty.");
                return null;
            }
            return Resources.Load<GameObject>(path);
        }

        public static GameObject Instantiate(GameObject prefab, Transform parent)
        {
            if (null == prefab)
            {
                Debug.LogError("[NDLoad] can not instantiate a null prefab.");
                return null;
            }
            // With a null parent, Unity places the instance at the scene root.
            return UnityEngine.Object.Instantiate(prefab, parent);
        }

        public static void LoadPrefabAsync<T>(string bundlePath, string assetName, Action<T> callback) where T : UnityEngine.Object
        {
            Scheduler.Instance.StartCoroutine(LoadPrefabAsyncCo(bundlePath, assetName, callback));
        }

        public static void LoadPrefabInResAsync(string path, Action<GameObject> callback)
        {
            Scheduler.Instance.StartCoroutine(LoadPrefabInResAsyncCo(path, callback));
        }

        private static IEnumerator LoadPrefabAsyncCo<T>(string bundlePath, string assetName, Action<T> callback) where T : UnityEngine.Object
        {
            AssetBundleCache cache = MonoSingleton<AssetBundleCache>.Instance;
            // A null request means the bundle was already loaded synchronously or the path is
            // empty, so there is nothing to wait for.
            AssetBundleCreateRequest bundleRequest = cache.LoadAssetBundleAsync(bundlePath);
            if (null != bundleRequest)
            {
                // Suspends the coroutine until the bundle request has finished.
                yield return bundleRequest;
            }

            T asset = null;
            // After waiting, this finds the bundle of the completed request or the sync-loaded
            // bundle. For an empty path it returns null, which leads to the error log below.
            AssetBundle bundle = cache.GetAssetBundle(bundlePath);
            if (null != bundle)
            {
                AssetBundleRequest assetRequest = bundle.LoadAssetAsync<T>(assetName);
                yield return assetRequest;
                // The cast gives null when the loaded asset is not a T.
                asset = assetRequest.asset as T;
            }
            else
            {
                Debug.LogErrorFormat("[NDLoad] can not load assetbundle: {0}", bundlePath);
            }

            // The callback is optional; without one, the loaded asset is discarded.
            if (null != callback)
            {
                callback(asset);
            }
        }

        private static IEnumerator LoadPrefabInResAsyncCo(string path, Action<GameObject> callback)
        {
            GameObject prefab = null;
            // An empty path is logged, and the callback still runs with null.
            if (string.IsNullOrEmpty(path))
            {
                Debug.LogError("[NDLoad] prefab path in resources is empty.");
            }
            else
            {
                ResourceRequest request = Resources.LoadAsync<GameObject>(path);
                yield return request;
                prefab = request.asset as GameObject;
            }

            if (null != callback)
            {
                callback(prefab);
            }
        }
    }
}

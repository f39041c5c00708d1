/*
 * Ensures this cache loads each asset bundle only once, keyed by its full path, whether it was
 * requested asynchronously or synchronously. Async loads stay in one map as pending requests, and
 * sync loads stay in another map as bundles. GetAssetBundle checks the sync map first, then a
 * pending request, and only then loads from the file. Relative and absolute spellings of the same
 * file share a key because GetKey resolves the full path.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace VLabPlatform
{
    /// <summary>
    /// 资源包缓存：同一个资源包只加载一次（经 MonoSingleton&lt;AssetBundleCache&gt;.Instance 使用）
    /// </summary>
    public class AssetBundleCache : MonoBehaviour
    {
        // 异步加载的请求，完成后其 assetBundle 即为资源包
        private readonly Dictionary<string, AssetBundleCreateRequest> requests = new Dictionary<string, AssetBundleCreateRequest>();

        // 同步加载的资源包
        private readonly Dictionary<string, AssetBundle> bundles = new Dictionary<string, AssetBundle>();

        /// <summary>
        /// 异步加载资源包。已在加载或已加载时返回原来的请求；已同步加载过时返回 null（无需等待）
        /// </summary>
        public AssetBundleCreateRequest LoadAssetBundleAsync(string bundlePath)
        {
            string key = GetKey(bundlePath);
            // Returns null for an empty path, or when the bundle was already loaded synchronously.
            // In both cases there is nothing to wait for, and the caller then uses GetAssetBundle.
            if (null == key || bundles.ContainsKey(key))
            {
                return null;
            }

            AssetBundleCreateRequest request;
            if (!requests.TryGetValue(key, out request))
            {
                // The request is stored before it finishes, so a second call during the load gets
                // the same request instead of loading the bundle twice.
                request = AssetBundle.LoadFromFileAsync(bundlePath);
                requests.Add(key, request);
            }
            return request;
        }

        /// <summary>
        /// 取得资源包，未加载时同步加载；加载失败为 null
        /// </summary>
        public AssetBundle GetAssetBundle(string bundlePath)
        {
            string key = GetKey(bundlePath);
            if (null == key)
            {
                return null;
            }

            AssetBundle bundle;
            if (bundles.TryGetValue(key, out bundle))
            {
                return bundle;
            }

            AssetBundleCreateRequest request;
            if (requests.TryGetValue(key, out request))
            {
                // 读取未完成请求的 assetBundle 会立即完成加载
                return request.assetBundle;
            }

            // A failed load is not cached, so later calls try the file again.
            bundle = AssetBundle.LoadFromFile(bundlePath);
            if (null != bundle)
            {
                bundles.Add(key, bundle);
            }
            return bundle;
        }

        private static string GetKey(string bundlePath)
        {
            if (string.IsNullOrEmpty(bundlePath))
            {
                return null;
            }
            // A relative path resolves against the process's current directory.
            return Path.GetFullPath(bundlePath);
        }
    }
}

// Stand-in for the Unity engine (not the real thing): asset bundles, resources and scenes; assets are blank prefabs.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        // bundles open at the moment, by full path: Unity refuses to load the same bundle twice
        private static readonly Dictionary<string, AssetBundle> openBundles = new Dictionary<string, AssetBundle>(StringComparer.Ordinal);

        private readonly string fullPath;
        private readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);

        private AssetBundle(string fullPath)
        {
            this.fullPath = fullPath;
            name = Path.GetFileName(fullPath);
        }

        /// <summary>
        /// Opens the bundle file; null (with an error) when the file does not exist or the bundle is already open.
        /// </summary>
        public static AssetBundle LoadFromFile(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                Debug.LogErrorFormat("Unable to open archive file: {0}", path);
                return null;
            }
            var key = Path.GetFullPath(path);
            if (openBundles.ContainsKey(key))
            {
                Debug.LogErrorFormat("The AssetBundle '{0}' can't be loaded because another AssetBundle with the same files is already loaded.", path);
                return null;
            }
            var bundle = new AssetBundle(key);
            openBundles[key] = bundle;
            return bundle;
        }

        /// <summary>
        /// Done on the next frame; its assetBundle is null when the bundle could not be opened.
        /// </summary>
        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            var request = new AssetBundleCreateRequest(LoadFromFile(path));
            Engine.CompleteNextFrame(request);
            return request;
        }

        /// <summary>
        /// A blank prefab named after the asset (the last segment of the name, without extension); one per name.
        /// </summary>
        public T LoadAsset<T>(string name) where T : Object
        {
            if (isDestroyed)
            {
                Debug.LogError("The AssetBundle has been unloaded.");
                return null;
            }
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("The input asset name cannot be null or empty.");
            }
            GameObject prefab;
            if (!prefabs.TryGetValue(name, out prefab))
            {
                prefab = new GameObject(Path.GetFileNameWithoutExtension(name), true);
                prefabs[name] = prefab;
            }
            return Resources.AssetAs<T>(prefab);
        }

        /// <summary>
        /// Done on the next frame; its asset is the prefab LoadAsset gives.
        /// </summary>
        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object
        {
            var request = new AssetBundleRequest(LoadAsset<T>(name));
            Engine.CompleteNextFrame(request);
            return request;
        }

        /// <param name="unloadAllLoadedObjects">true destroys the prefabs loaded from the bundle as well</param>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (isDestroyed)
            {
                return;
            }
            openBundles.Remove(fullPath);
            if (unloadAllLoadedObjects)
            {
                foreach (var prefab in prefabs.Values)
                {
                    Engine.DestroyAsset(prefab);
                }
            }
            prefabs.Clear();
            isDestroyed = true;
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        private readonly AssetBundle bundle;

        internal AssetBundleCreateRequest(AssetBundle bundle)
        {
            this.bundle = bundle;
        }

        public AssetBundle assetBundle
        {
            get { return bundle; }
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        private readonly Object loaded;

        internal ResourceRequest(Object loaded)
        {
            this.loaded = loaded;
        }

        public Object asset
        {
            get { return loaded; }
        }
    }

    public class AssetBundleRequest : ResourceRequest
    {
        internal AssetBundleRequest(Object loaded) : base(loaded)
        {
        }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// A blank prefab named after the last segment of the path; one per path.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            GameObject prefab;
            if (!prefabs.TryGetValue(path, out prefab) || prefab.isDestroyed)
            {
                var segments = path.Split('/');
                prefab = new GameObject(segments[segments.Length - 1], true);
                prefabs[path] = prefab;
            }
            return AssetAs<T>(prefab);
        }

        /// <summary>
        /// Done on the next frame; its asset is the prefab Load gives.
        /// </summary>
        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            var request = new ResourceRequest(Load<T>(path));
            Engine.CompleteNextFrame(request);
            return request;
        }

        /// <summary>
        /// Already done: the blank placeholders hold nothing to free.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            var operation = new AsyncOperation();
            operation.Complete();
            return operation;
        }

        internal static T AssetAs<T>(GameObject prefab) where T : Object
        {
            var asset = prefab as T;
            if (asset != null)
            {
                return asset;
            }
            return typeof(Component).IsAssignableFrom(typeof(T)) ? prefab.GetComponent<T>() : null;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
    }

    public class SceneManager
    {
        /// <summary>
        /// Engine scenes are not written: the operation completes on the next frame with nothing loaded.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var operation = new AsyncOperation();
            Engine.CompleteNextFrame(operation);
            return operation;
        }
    }
}

/*
 * Hands out one MonoBehaviour of type T per closed generic type through Instance, caching it in a
 * static field. The scene search runs only while the cache is empty, so later reads cost just the
 * lock.
 */
using UnityEngine;

/// <summary>
/// MonoBehaviour 单例基类：查找场景中已有的实例，没有则创建一个挂着 T 的 GameObject（切换场景不销毁）
/// </summary>
public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    private static readonly object syncRoot = new object();

    public static T Instance
    {
        get
        {
            lock (syncRoot)
            {
                // 已销毁的实例与 null 相等，会重新查找或创建
                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                    if (instance == null)
                    {
                        // The new object is named after T, so a component class AudioManager
                        // yields a GameObject named "AudioManager".
                        var go = new GameObject(typeof(T).Name);
                        DontDestroyOnLoad(go);
                        instance = go.AddComponent<T>();
                    }
                }

                return instance;
            }
        }
    }
}

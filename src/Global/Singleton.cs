/*
 * Creates T on the first read of Instance; ExecutionAndPublication runs the factory at most once,
 * even when several threads read it concurrently.
 */
using System;
using System.Threading;

/// <summary>
/// 普通单例基类，首次访问时创建（线程安全）
/// </summary>
public class Singleton<T> where T : class, new()
{
    private static readonly Lazy<T> instance = new Lazy<T>(() => new T(), LazyThreadSafetyMode.ExecutionAndPublication);

    public static T Instance
    {
        get { return instance.Value; }
    }

    protected Singleton()
    {
    }
}

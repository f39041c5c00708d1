/*
 * Hands work between threads: RunAsync runs an action on a thread-pool thread, QueueOnMainThread
 * adds one to a shared list under a lock, and Update on the Loom component drains that list each
 * frame on the main thread. Initialize must first run on the main thread, which RunAsync does
 * before starting its worker, because RunAsync's workers skip it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace ASETool
{
    /// <summary>
    /// 线程调度：RunAsync 在工作线程执行，QueueOnMainThread 排队到主线程，由 Loom 的 Update 执行
    /// </summary>
    public class Loom : MonoBehaviour
    {
        /// <summary>
        /// Guards queuedActions, which worker threads add to while Update takes its contents on the
        /// main thread.
        /// </summary>
        private static readonly object queueLock = new object();

        // 等待在主线程执行的任务
        private static readonly List<Action> queuedActions = new List<Action>();

        private static Loom current;

        // 由 RunAsync 启动的工作线程不能创建 Loom 对象
        [ThreadStatic]
        private static bool isWorkerThread;

        /// <summary>
        /// Swap buffer for Update, so the queue lock is released before any action runs; actions
        /// queued while these run wait for the next Update.
        /// </summary>
        private readonly List<Action> runningActions = new List<Action>();

        /// <summary>
        /// 确保 Loom 对象存在，只能在主线程调用
        /// </summary>
        public static void Initialize()
        {
            if (isWorkerThread)
                return;

            if (current == null)
            {
                var go = new GameObject("Loom");
                DontDestroyOnLoad(go);
                current = go.AddComponent<Loom>();
            }
        }

        /// <summary>
        /// 在工作线程执行，调用方在主线程
        /// </summary>
        public static void RunAsync(Action action)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));

            // 先在调用方（主线程）建好 Loom，工作线程排队的任务才有人执行
            Initialize();

            ThreadPool.QueueUserWorkItem(_ =>
            {
                // Marks the pool thread so Initialize returns at once there; the finally resets it
                // because pool threads are reused.
                isWorkerThread = true;
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogError(string.Format("[Loom] async action failed: {0}", e));
                }
                finally
                {
                    isWorkerThread = false;
                }
            });
        }

        /// <summary>
        /// 排队到主线程，在下一次 Loom.Update 中执行
        /// </summary>
        public static void QueueOnMainThread(Action action)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));

            lock (queueLock)
            {
                queuedActions.Add(action);
            }

            // 主线程直接调用时 Loom 可能还不存在
            Initialize();
        }

        private void Update()
        {
            lock (queueLock)
            {
                if (queuedActions.Count == 0)
                    return;

                runningActions.AddRange(queuedActions);
                queuedActions.Clear();
            }

            try
            {
                foreach (Action action in runningActions)
                {
                    // Each action has its own try, so one exception is logged and the rest of the
                    // batch still runs.
                    try
                    {
                        action();
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(string.Format("[Loom] main thread action failed: {0}", e));
                    }
                }
            }
            finally
            {
                runningActions.Clear();
            }
        }
    }
}

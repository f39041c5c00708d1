/*
 * Lazily creates one shared instance of T for each closed generic type on first access; the lock
 * plus the second null check makes concurrent first reads construct T only once.
 */
namespace BuildLabStepData.Controller
{
    /// <summary>
    /// 课件规则控制器的单例
    /// </summary>
    public static class LabStepSingleton<T> where T : class, new()
    {
        private static readonly object locker = new object();
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new T();
                        }
                    }
                }
                return instance;
            }
        }
    }
}

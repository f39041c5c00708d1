/*
 * Eagerly created singleton. DataManager holds no state of its own and returns
 * VLabResourceCenter.Instance on every read.
 */
using VLabResource;

namespace VLabPlatform
{
    /// <summary>
    /// 模块管理器：其数据管理器就是资源中心，两处查询同一份资源目录
    /// </summary>
    public class ModuleManager
    {
        private static readonly ModuleManager instance = new ModuleManager();

        /// <summary>
        /// The private constructor keeps the static field as the only instance.
        /// </summary>
        private ModuleManager()
        {
        }

        public static ModuleManager Instance
        {
            get { return instance; }
        }

        public VLabResourceCenter DataManager
        {
            get { return VLabResourceCenter.Instance; }
        }
    }
}

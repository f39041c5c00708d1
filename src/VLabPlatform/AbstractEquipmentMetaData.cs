namespace VLabPlatform
{
    /// <summary>
    /// 器材元数据：编码、类型、名称、资源包与 Lua 代理的位置
    /// </summary>
    public abstract class AbstractEquipmentMetaData
    {
        /// <summary> 器材编码 </summary>
        public string Code { get; protected set; }

        /// <summary> 器材类型 ID </summary>
        public int TypeID { get; protected set; }

        /// <summary> 器材名称 </summary>
        public string Name { get; protected set; }

        /// <summary> 编号名称（编号前缀，如 "E"） </summary>
        public string NumberName { get; protected set; }

        /// <summary> 资源包（AssetBundle）文件路径 </summary>
        public string BundlePath { get; protected set; }

        /// <summary> 器材包解压目录，其中查找 Lua 代理 </summary>
        public string UnpackPath { get; protected set; }

        /// <summary> Lua 代理名称 </summary>
        public string LuaAgent { get; protected set; }

        /// <summary> 参数菜单文件路径 </summary>
        public string MenuJsonPath { get; protected set; }

        /// <summary> 资源标签，选择 Resources 下的预制体 </summary>
        public string[] Tags { get; protected set; }

        /// <summary> 依赖的资源包，为空表示没有资源依赖 </summary>
        public AbstractDependency DependentResource { get; protected set; }
    }
}

/*
 * Immutable holders for a component entry: its code, its metadata and its module data. The
 * metadata pairs an unpack folder with the component's equipment metadata. The constructors are
 * internal, so instances are built only within this assembly. The properties cannot be set from
 * outside, and the constructors store the values as given, without null checks.
 */
namespace VLabPlatform
{
    /// <summary>
    /// 资源中心的部件条目（组合器材的从器材）
    /// </summary>
    public class ModuleComponentData
    {
        internal ModuleComponentData(string code, ComponentMetaData metaData, ModuleData moduleData)
        {
            Code = code;
            MetaData = metaData;
            ModuleData = moduleData;
        }

        public string Code { get; private set; }

        public ComponentMetaData MetaData { get; private set; }

        public ModuleData ModuleData { get; private set; }
    }

    /// <summary>
    /// 部件元数据：解压目录与其作为器材的元数据
    /// </summary>
    public class ComponentMetaData
    {
        internal ComponentMetaData(string unpackPath, AbstractEquipmentMetaData extendMetaData)
        {
            UnpackPath = unpackPath;
            ExtendMetaData = extendMetaData;
        }

        /// <summary> 部件包解压目录，其中查找 Lua 代理 </summary>
        public string UnpackPath { get; private set; }

        /// <summary> 部件作为器材的元数据（加载、Lua 代理） </summary>
        public AbstractEquipmentMetaData ExtendMetaData { get; private set; }
    }
}

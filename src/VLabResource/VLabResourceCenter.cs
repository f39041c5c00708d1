/*
 * Looks up equipment, components and drugs by code or numeric type id in one catalogue cached by
 * the single shared instance. Every lookup goes through GetCatalogue. It builds the catalogue path
 * from the platform's configs folder and, under a lock, loads the catalogue when none is held or
 * the held one came from another path. Lookups made after the folder changes therefore read the
 * new file. The two metadata lookups try equipment first and fall back to a component's extended
 * metadata.
 */
using UnityEngine;
using VLabPlatform;

namespace VLabResource
{
    /// <summary>
    /// 资源中心：本地器材、部件和药品包的目录。
    /// 目录文件为 {ConfigsPath}/Configs/Resource/ResourceCatalogue.json，首次查询时加载，ConfigsPath 改变后重新加载。
    /// ModuleManager.Instance.DataManager 查询的是同一份目录。
    /// </summary>
    public class VLabResourceCenter
    {
        /// <summary> 目录文件相对 ConfigsPath 的路径 </summary>
        public const string CatalogueFile = "Configs/Resource/ResourceCatalogue.json";

        /// <summary>
        /// Created when the class is first used; the private constructor leaves this as the only
        /// instance, so all callers share one cached catalogue.
        /// </summary>
        private static readonly VLabResourceCenter instance = new VLabResourceCenter();

        private readonly object syncRoot = new object();

        /// <summary>
        /// Cached catalogue, read and replaced only inside the lock in GetCatalogue.
        /// </summary>
        private ResourceCatalogue catalogue;

        private VLabResourceCenter()
        {
        }

        public static VLabResourceCenter Instance
        {
            get { return instance; }
        }

        /// <summary> 目录文件的完整路径 </summary>
        public string CataloguePath
        {
            get { return GetConfigsPath() + "/" + CatalogueFile; }
        }

        /// <summary>
        /// 器材的元数据；不是器材时查找部件，返回部件作为器材的元数据
        /// </summary>
        public AbstractEquipmentMetaData GetEquipmentMetaDataByCode(string code)
        {
            ModuleEquipmentData equipment = GetEquipmentByCode(code);
            if (null != equipment)
            {
                return equipment.MetaData;
            }

            // Reached only when no equipment matches, so a code that names both equipment and a
            // component gives the equipment's metadata.
            ModuleComponentData component = GetComponentByCode(code);
            if (null != component)
            {
                return component.MetaData.ExtendMetaData;
            }
            return null;
        }

        public AbstractEquipmentMetaData GetEquipmentMetaDataByID(int typeId)
        {
            ModuleEquipmentData equipment = GetEquipmentByID(typeId);
            if (null != equipment)
            {
                return equipment.MetaData;
            }

            ModuleComponentData component = GetComponentByID(typeId);
            if (null != component)
            {
                return component.MetaData.ExtendMetaData;
            }
            return null;
        }

        public ModuleEquipmentData GetEquipmentByCode(string code)
        {
            return GetCatalogue().GetEquipmentByCode(code);
        }

        public ModuleEquipmentData GetEquipmentByID(int typeId)
        {
            return GetCatalogue().GetEquipmentByID(typeId);
        }

        public ModuleComponentData GetComponentByCode(string code)
        {
            return GetCatalogue().GetComponentByCode(code);
        }

        public ModuleComponentData GetComponentByID(int typeId)
        {
            return GetCatalogue().GetComponentByID(typeId);
        }

        public ModuleDrugData GetDrugByCode(string code)
        {
            return GetCatalogue().GetDrugByCode(code);
        }

        private ResourceCatalogue GetCatalogue()
        {
            string path = CataloguePath;
            // The null check, the path comparison and the reload share one lock, so two threads
            // making the first lookup at once do not both load the file.
            lock (syncRoot)
            {
                if (null == catalogue || catalogue.FilePath != path)
                {
                    catalogue = ResourceCatalogue.Load(path);
                }
                return catalogue;
            }
        }

        // 与 CoursewarePlayer.ConfigsPath 相同的规则
        private static string GetConfigsPath()
        {
            // Android and iOS players use persistentDataPath; every other platform, the editor
            // included, uses streamingAssetsPath.
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return Application.persistentDataPath;
            }
            return Application.streamingAssetsPath;
        }
    }
}

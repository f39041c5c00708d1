/*
 * Reads a JSON resource catalogue once into lookup tables for equipment, components and drugs.
 * Entries are keyed by code, and equipment and components are also keyed by type id. Load never
 * throws: a missing file, or any exception while parsing, gives an empty catalogue that still
 * reports FilePath. Read walks the three sections in order: equipment, components, then drugs.
 * Each code must be unique across all three kinds, so a later duplicate is skipped with a warning.
 * Relative paths are resolved against the catalogue's own folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;
using VLabPlatform;

namespace VLabResource
{
    /// <summary>
    /// 资源目录文件的内容。格式：
    /// {"Equipments":[器材], "Components":[部件], "Drugs":[药品]}
    /// 器材、部件：{"Code","TypeID","Name","NumberName","BundlePath","UnpackPath","LuaAgent","MenuJsonPath",
    ///   "DependentResource":"资源包编码","Tags":[..],"LocalTags":[..],"Prefabs":{"标签":"Resources 下的路径"},
    ///   "CanSwitchIntro":bool,"Introduces":[{"Title","Content"}],"Illustrations":[{"Title","ImagePath"}]}
    /// 药品：{"Code","DependentEquipment":"容器器材编码","DependentCodes":[..]}
    /// 相对路径（BundlePath、UnpackPath、MenuJsonPath、ImagePath）相对目录文件所在文件夹。
    /// </summary>
    internal class ResourceCatalogue
    {
        /// <summary>
        /// The string maps use the default comparer, so lookups by code are case-sensitive.
        /// </summary>
        private readonly Dictionary<string, ModuleEquipmentData> equipmentsByCode = new Dictionary<string, ModuleEquipmentData>();
        /// <summary>
        /// Each id map keeps only the first entry for a type id. A missing TypeID reads as 0, so
        /// among entries without ids only the first can be found by id.
        /// </summary>
        private readonly Dictionary<int, ModuleEquipmentData> equipmentsById = new Dictionary<int, ModuleEquipmentData>();
        private readonly Dictionary<string, ModuleComponentData> componentsByCode = new Dictionary<string, ModuleComponentData>();
        private readonly Dictionary<int, ModuleComponentData> componentsById = new Dictionary<int, ModuleComponentData>();
        private readonly Dictionary<string, ModuleDrugData> drugsByCode = new Dictionary<string, ModuleDrugData>();

        private ResourceCatalogue(string filePath)
        {
            FilePath = filePath;
        }

        public string FilePath { get; private set; }

        /// <summary>
        /// 读取目录文件；文件不存在或格式错误时为空目录
        /// </summary>
        public static ResourceCatalogue Load(string filePath)
        {
            if (!File.Exists(filePath))
            {
                Debug.LogWarningFormat("[VLabResourceCenter] resource catalogue does not exist: {0}", filePath);
                return new ResourceCatalogue(filePath);
            }

            try
            {
                // An exception partway through Read throws away the entries already read, because
                // the partly filled catalogue is replaced by a new empty one.
                JObject root = JObject.Parse(File.ReadAllText(filePath));
                ResourceCatalogue catalogue = new ResourceCatalogue(filePath);
                // The folder comes from the full path, so relative entries resolve correctly even
                // when FilePath itself is relative.
                catalogue.Read(root, Path.GetDirectoryName(Path.GetFullPath(filePath)));
                return catalogue;
            }
            catch (Exception ex)
            {
                Debug.LogErrorFormat("[VLabResourceCenter] can not read resource catalogue {0}: {1}", filePath, ex.Message);
                return new ResourceCatalogue(filePath);
            }
        }

        public ModuleEquipmentData GetEquipmentByCode(string code)
        {
            // Find returns null for a null or empty code instead of letting the dictionary throw.
            return Find(equipmentsByCode, code);
        }

        public ModuleEquipmentData GetEquipmentByID(int typeId)
        {
            ModuleEquipmentData data;
            return equipmentsById.TryGetValue(typeId, out data) ? data : null;
        }

        public ModuleComponentData GetComponentByCode(string code)
        {
            return Find(componentsByCode, code);
        }

        public ModuleComponentData GetComponentByID(int typeId)
        {
            ModuleComponentData data;
            return componentsById.TryGetValue(typeId, out data) ? data : null;
        }

        public ModuleDrugData GetDrugByCode(string code)
        {
            return Find(drugsByCode, code);
        }

        private void Read(JObject root, string folder)
        {
            foreach (JObject entry in GetEntries(root, "Equipments"))
            {
                // The metadata is built before the code is checked; an entry without a code or
                // with a duplicate code is simply not added.
                CatalogueEquipmentMetaData metaData = new CatalogueEquipmentMetaData(entry, folder);
                if (!CheckCode(metaData.Code, "equipment"))
                {
                    continue;
                }

                // CanSwitchIntro defaults to false when it is absent or null.
                ModuleEquipmentData equipment = new ModuleEquipmentData(metaData, ReadModuleData(entry),
                    new MenuData((bool?)entry["CanSwitchIntro"] ?? false), ReadIntroduces(entry), ReadIllustrations(entry, folder));
                equipmentsByCode.Add(metaData.Code, equipment);
                // An entry whose type id is a duplicate is still stored by code; it just cannot be
                // found by id.
                AddById(equipmentsById, metaData.TypeID, equipment);
            }

            foreach (JObject entry in GetEntries(root, "Components"))
            {
                CatalogueEquipmentMetaData metaData = new CatalogueEquipmentMetaData(entry, folder);
                if (!CheckCode(metaData.Code, "component"))
                {
                    continue;
                }

                // The component's own metadata also serves as its ExtendMetaData, carrying the
                // already resolved UnpackPath.
                ModuleComponentData component = new ModuleComponentData(metaData.Code,
                    new ComponentMetaData(metaData.UnpackPath, metaData), ReadModuleData(entry));
                componentsByCode.Add(metaData.Code, component);
                AddById(componentsById, metaData.TypeID, component);
            }

            foreach (JObject entry in GetEntries(root, "Drugs"))
            {
                string code = (string)entry["Code"];
                if (!CheckCode(code, "drug"))
                {
                    continue;
                }

                string equipCode = (string)entry["DependentEquipment"];
                // The drug configuration is assembled as a JSON object and passed through
                // FromToken, so catalogue drugs follow the same rules as drug data elsewhere. For
                // example, {"Code":"d1","DependentEquipment":"beaker","DependentCodes":["x",""]}
                // gives container "beaker" and dependent codes ["x"].
                JObject cfg = new JObject();
                cfg["Code"] = code;
                cfg["ContainerCode"] = equipCode;
                // If DependentCodes is present but is not an array, FromToken ignores it and the
                // drug ends up with no dependent codes.
                cfg["DependentCodes"] = entry["DependentCodes"] ?? new JArray();
                // A drug without a container equipment code gets no equipment dependency.
                AbstractDependency dependentEquipment = string.IsNullOrEmpty(equipCode) ? null : new CatalogueDependency(equipCode);
                drugsByCode.Add(code, new ModuleDrugData(code, new DrugMetaData(dependentEquipment, AbstractDrugCfg.FromToken(cfg))));
            }
        }

        private bool CheckCode(string code, string kind)
        {
            if (string.IsNullOrEmpty(code))
            {
                Debug.LogWarningFormat("[VLabResourceCenter] {0} entry without code in {1}", kind, FilePath);
                return false;
            }

            // The check spans all three kinds, so a drug cannot reuse an equipment or component
            // code.
            if (equipmentsByCode.ContainsKey(code) || componentsByCode.ContainsKey(code) || drugsByCode.ContainsKey(code))
            {
                Debug.LogWarningFormat("[VLabResourceCenter] duplicate code {0} in {1}", code, FilePath);
                return false;
            }
            return true;
        }

        private void AddById<T>(Dictionary<int, T> dict, int typeId, T data)
        {
            // On a duplicate id, the first entry stays in the map and the new one is only logged.
            if (dict.ContainsKey(typeId))
            {
                Debug.LogWarningFormat("[VLabResourceCenter] duplicate type id {0} in {1}", typeId, FilePath);
                return;
            }
            dict.Add(typeId, data);
        }

        private static T Find<T>(Dictionary<string, T> dict, string code) where T : class
        {
            T data;
            if (string.IsNullOrEmpty(code) || !dict.TryGetValue(code, out data))
            {
                return null;
            }
            return data;
        }

        private static IEnumerable<JObject> GetEntries(JObject root, string name)
        {
            // A missing section, or one that is not an array, yields nothing; items that are not
            // objects are skipped silently.
            JArray entries = root[name] as JArray;
            if (null == entries)
            {
                yield break;
            }

            foreach (JToken entry in entries)
            {
                JObject obj = entry as JObject;
                if (null != obj)
                {
                    yield return obj;
                }
            }
        }

        private static ModuleData ReadModuleData(JObject entry)
        {
            Dictionary<string, string> prefabs = new Dictionary<string, string>();
            JObject prefabObj = entry["Prefabs"] as JObject;
            if (null != prefabObj)
            {
                foreach (JProperty prop in prefabObj.Properties())
                {
                    // Each property name is a tag and its string value is a Resources path without
                    // extension.
                    prefabs[prop.Name] = (string)prop.Value;
                }
            }
            return new ModuleData(ReadStrings(entry, "Tags"), ReadStrings(entry, "LocalTags"), prefabs);
        }

        private static List<IntroduceMetaData> ReadIntroduces(JObject entry)
        {
            List<IntroduceMetaData> introduces = new List<IntroduceMetaData>();
            JArray items = entry["Introduces"] as JArray;
            if (null != items)
            {
                foreach (JToken item in items)
                {
                    introduces.Add(new IntroduceMetaData
                    {
                        Title = (string)item["Title"] ?? string.Empty,
                        Content = (string)item["Content"] ?? string.Empty,
                    });
                }
            }
            return introduces;
        }

        private static List<IllustrationMetaData> ReadIllustrations(JObject entry, string folder)
        {
            List<IllustrationMetaData> illustrations = new List<IllustrationMetaData>();
            JArray items = entry["Illustrations"] as JArray;
            if (null != items)
            {
                foreach (JToken item in items)
                {
                    illustrations.Add(new IllustrationMetaData
                    {
                        Title = (string)item["Title"] ?? string.Empty,
                        ImagePath = ResolvePath(folder, (string)item["ImagePath"]),
                    });
                }
            }
            return illustrations;
        }

        internal static string[] ReadStrings(JObject entry, string name)
        {
            // Returns null when the field is absent, which lets ModuleData fall back from
            // LocalTags to Tags. A present but empty array gives an empty result with no fallback.
            JArray items = entry[name] as JArray;
            if (null == items)
            {
                return null;
            }

            List<string> values = new List<string>();
            foreach (JToken item in items)
            {
                string value = (string)item;
                // Null and empty items are dropped.
                if (!string.IsNullOrEmpty(value))
                {
                    values.Add(value);
                }
            }
            return values.ToArray();
        }

        internal static string ResolvePath(string folder, string path)
        {
            // An empty path stays empty instead of resolving to the folder itself.
            if (string.IsNullOrEmpty(path))
            {
                return string.Empty;
            }

            // Rooted paths are returned unchanged and not normalized.
            if (Path.IsPathRooted(path))
            {
                return path;
            }
            // Joins the path to the folder and normalizes it. For example, folder "/data/res" with
            // "bundles/a.ab" gives "/data/res/bundles/a.ab", and with "../x" gives "/data/x".
            return Path.GetFullPath(Path.Combine(folder, path));
        }

        /// <summary>
        /// 目录中的器材（或部件）元数据
        /// </summary>
        private sealed class CatalogueEquipmentMetaData : AbstractEquipmentMetaData
        {
            /// <summary>
            /// Code may stay null here; the caller's CheckCode rejects such entries. Tags are read
            /// again independently of ModuleData and default to an empty array.
            /// </summary>
            public CatalogueEquipmentMetaData(JObject entry, string folder)
            {
                Code = (string)entry["Code"];
                TypeID = (int?)entry["TypeID"] ?? 0;
                Name = (string)entry["Name"] ?? string.Empty;
                NumberName = (string)entry["NumberName"] ?? string.Empty;
                BundlePath = ResolvePath(folder, (string)entry["BundlePath"]);
                UnpackPath = ResolvePath(folder, (string)entry["UnpackPath"]);
                LuaAgent = (string)entry["LuaAgent"] ?? string.Empty;
                MenuJsonPath = ResolvePath(folder, (string)entry["MenuJsonPath"]);
                Tags = ReadStrings(entry, "Tags") ?? new string[0];

                string dependency = (string)entry["DependentResource"];
                // With no DependentResource, there is no dependency object at all rather than one
                // with an empty code.
                DependentResource = string.IsNullOrEmpty(dependency) ? null : new CatalogueDependency(dependency);
            }
        }

        /// <summary>
        /// Concrete dependency that carries only the code read from the catalogue.
        /// </summary>
        private sealed class CatalogueDependency : AbstractDependency
        {
            public CatalogueDependency(string code)
            {
                Code = code;
            }
        }
    }
}

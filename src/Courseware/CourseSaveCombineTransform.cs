/*
 * Holds shared pieces of the courseware save format: a serializable pair of equipment models, text
 * forms of the lab version enum, a dependency list, the JSON key names used for lab object data,
 * and a static cache of old per-scene introduction records. The cache is one dictionary keyed by
 * item title. Its lookup methods first call a lazy initializer, which fills the dictionary once
 * per reset from the current scene of the loaded course model. The two extension classes turn
 * LitJson nodes into content and introduction records through the accessor's SetData overloads, so
 * a key missing from the JSON leaves the existing value in place. Reset or Clear empties the cache
 * and lowers the init flag, so the next lookup loads it again.
 */
using System.Collections.Generic;
using LabModel_2_0_0;
using UnityEngine;

namespace RalvoRo.PlayerCore.Courseware
{
    /// <summary>
    /// Pairs a template model with an object model; both fields start as null, so a reader has to
    /// check each one before using it.
    /// </summary>
    [System.Serializable]
    public class CombinaTransformModelInstance
    {
        public EquipmentTemplateModel equipmentTemplateModelInstance = null;
        public EquipObjectModel equipObjectModelInstance = null;
    }

    public static class LabVersion
    {
        /// <summary>
        /// Both version fields are public, mutable statics that start at 2.0.0, so any code can
        /// change them at run time.
        /// </summary>
        public static ELabVersion currentLabVersion = ELabVersion.LabVersion_2_0_0;
        public static ELabVersion saveLabVersion = ELabVersion.LabVersion_2_0_0;

        /// <summary>
        /// The parameter has the same name as the static field saveLabVersion, so this method reads
        /// the argument and not the field. Each enum value listed maps to its dotted text, e.g.
        /// LabVersion_1_0_0 gives "1.0.0", and any other value falls through to string.Empty.
        /// </summary>
        public static string GetLabVersion(ELabVersion saveLabVersion)
        {
            switch (saveLabVersion)
            {
                case ELabVersion.LabVersion_1_0_0: return "1.0.0";
                case ELabVersion.LabVersion_2_0_0: return "2.0.0";
            }

            return string.Empty;
        }
    }

    class Dependency
    {
        public class DependencyItem
        {
            /// <summary>
            /// Entry pairing a class/AB name with an integer type code; the type codes are listed
            /// in the comment above CKeyLabObjectType.
            /// </summary>
            public string ClassAndABName;
            public int LabObjectType;
        }

        //依赖关系：器械实体或材料实体的AB包名及对象类型
        public List<DependencyItem> LabObjDependency = new List<DependencyItem>();
    }

    //原生普遍带有的json数据
    [System.Serializable]
    public class CommonJsonDataInstance
    {
        public const string CKeyGUID = "GUID";

        //LabObject-> LabMaterial:0 LabEquipmentParts:1 LabEquipmentGroup:2 LabEquipment: 3
        public const string CKeyLabObjectType = "LabObjectType";
        public const string CKeyClassAndABName = "ClassAndABName";
        public const string CKeyNewCreate = "NewCreate";

        public const string CKeyExtLuaData = "ExtData";

        public const string CKeyLuaAgent = "LuaAgent";
        public const string CKeyNumberName = "NumberName";
        public const string CKeyNumberText = "NumberText";
        public const string CKeyObjName = "ObjName";
        public const string CKeyClassificate = "Classificate";
        public const string CKeyLuaData = "LuaData";
        /// <summary>
        /// CKeyObjectData and CKeyObjectParam have the same text, "objectData", so code using
        /// either one reads and writes the same JSON field.
        /// </summary>
        public const string CKeyObjectData = "objectData";
        public const string CKeyCompositeId = "CompositeId";

        public const string CKeyObjectParam = "objectData"; //参数
        //物件位置系列
        public const string CKeyTransformInfo = "TransformInfo";
        /// <summary>
        /// These transform key texts are the same literals that LabContentDataHelper reads from a
        /// "transInfo" node.
        /// </summary>
        public const string CKeyPositionX = "PositionX";
        public const string CKeyPositionY = "PositionY";
        public const string CKeyPositionZ = "PositionZ";
        public const string CKeyScaleX = "ScaleX";
        public const string CKeyScaleY = "ScaleY";
        public const string CKeyScaleZ = "ScaleZ";
        public const string CKeyRotateX = "RotateX";
        public const string CKeyRotateY = "RotateY";
        public const string CKeyRotateZ = "RotateZ";
        public const string CKeyRotateW = "RotateW";
        //其他
        public const string CKeyDragCreate = "DragCreate";
        //组合器械用到的
        public const string CKeyIsSlave = "IsSlave";
        public const string CKeySlaves = "Slaves";
        //试剂加注粗细移液界面使用器械的
        public const string CKeyDrugData = "DrugData";
        public const string CKeyDrugDependenceId = "DependenceId";
        public const string CKeyDrugDependenceABName = "DependenceABName";
        public const string CKeyDrugSoleID = "SoleID";
        public const string CKeyDrugABName = "DrugABName";

        public const string CCombinaValue = "CombineValue"; //组合器械 保存值
        /// <summary>
        /// This key is lowercase "version", unlike the capitalised key names above it.
        /// </summary>
        public const string CKeyVersion = "version";
    }

    public static class LabContentDataHelper
    {
        /// <summary>
        /// Fills a content record from JSON. ContentText and the anchor, size and pivot values are
        /// written only when their keys exist. The type is always written, so a missing "type" key
        /// sets ContentType to the value cast from 0. contentData.transform2D must already exist,
        /// because only its transInfo is created here.
        /// </summary>
        public static void SetJsonData(this LabDataConvert.LabContentData contentData, LitJson.JsonData jsonData)
        {
            OldLabDataAccessor.SetData(jsonData, ref contentData.ContentText, "ContentText");
            // The local starts at 0 and SetData leaves it unchanged when the key is absent, so the
            // cast below gives the enum member whose value is 0.
            int type = 0;
            OldLabDataAccessor.SetData(jsonData, ref type, "type");
            contentData.type = (LabDataConvert.ContentType) type;
            const string keyTransform2D = "transform2D";
            if (jsonData.ContainsKey(keyTransform2D))
            {
                LitJson.JsonData transform2DJsonData = jsonData[keyTransform2D];
                // When "transform2D" is present, transInfo is replaced with a fresh object before
                // anything is read. If "transInfo" is then absent, the old position, rotation and
                // scale are lost and the new object keeps its defaults.
                contentData.transform2D.transInfo = new LabDataConvert.TransformInfo();
                const string keyTransInfo = "transInfo";
                if (transform2DJsonData.ContainsKey(keyTransInfo))
                {
                    LitJson.JsonData transInfoJsonData = transform2DJsonData[keyTransInfo];
                    OldLabDataAccessor.SetData(transInfoJsonData, ref contentData.transform2D.transInfo.PositionX, "PositionX");
                    OldLabDataAccessor.SetData(transInfoJsonData, ref contentData.transform2D.transInfo.PositionY, "PositionY");
                    OldLabDataAccessor.SetData(transInfoJsonData, ref contentData.transform2D.transInfo.PositionZ, "PositionZ");
                    OldLabDataAccessor.SetData(transInfoJsonData, ref contentData.transform2D.transInfo.RotateX, "RotateX");
                    OldLabDataAccessor.SetData(transInfoJsonData, ref contentData.transform2D.transInfo.RotateY, "RotateY");
                    OldLabDataAccessor.SetData(transInfoJsonData, ref contentData.transform2D.transInfo.RotateZ, "RotateZ");
                    OldLabDataAccessor.SetData(transInfoJsonData, ref contentData.transform2D.transInfo.RotateW, "RotateW");
                    OldLabDataAccessor.SetData(transInfoJsonData, ref contentData.transform2D.transInfo.ScaleX, "ScaleX");
                    OldLabDataAccessor.SetData(transInfoJsonData, ref contentData.transform2D.transInfo.ScaleY, "ScaleY");
                    OldLabDataAccessor.SetData(transInfoJsonData, ref contentData.transform2D.transInfo.ScaleZ, "ScaleZ");
                }
                // The anchor, size and pivot fields are read from the transform2D node itself, not
                // from its transInfo child.
                OldLabDataAccessor.SetData(transform2DJsonData, ref contentData.transform2D.AnchorsMaxX, "AnchorsMaxX");
                OldLabDataAccessor.SetData(transform2DJsonData, ref contentData.transform2D.AnchorsMaxY, "AnchorsMaxY");
                OldLabDataAccessor.SetData(transform2DJsonData, ref contentData.transform2D.AnchorsMinX, "AnchorsMinX");
                OldLabDataAccessor.SetData(transform2DJsonData, ref contentData.transform2D.AnchorsMinY, "AnchorsMinY");
                OldLabDataAccessor.SetData(transform2DJsonData, ref contentData.transform2D.Height, "Height");
                OldLabDataAccessor.SetData(transform2DJsonData, ref contentData.transform2D.Width, "Width");
                OldLabDataAccessor.SetData(transform2DJsonData, ref contentData.transform2D.PivotX, "PivotX");
                OldLabDataAccessor.SetData(transform2DJsonData, ref contentData.transform2D.PivotY, "PivotY");
            }
        }
    }

    public static class LabParticleIntroduceDataHelper
    {
        /// <summary>
        /// Fills an introduction record: Title and orderIndex come from their keys, and
        /// ContentDataList is a list of lists of content records. If "ContentDataList" is absent,
        /// the existing list is left as it is. If the key is present, the list is reused and
        /// cleared, or created when it is null, before being refilled.
        /// </summary>
        public static void SetJsonData(this LabDataConvert.LabParticleIntroduceData introData, LitJson.JsonData jsonData)
        {
            OldLabDataAccessor.SetData(jsonData, ref introData.Title, "Title");
            OldLabDataAccessor.SetData(jsonData, ref introData.orderIndex, "orderIndex");
            const string keyContentDataList = "ContentDataList";
            if (jsonData.ContainsKey(keyContentDataList))
            {
                LitJson.JsonData contentDataListJsonData = jsonData[keyContentDataList];
                if (introData.ContentDataList == null)
                {
                    introData.ContentDataList = new List<List<LabDataConvert.LabContentData>>();
                }
                else
                {
                    introData.ContentDataList.Clear();
                }
                // A node that is not an array, or an empty array, leaves ContentDataList empty but
                // not null.
                if (contentDataListJsonData.IsArray && contentDataListJsonData.Count > 0)
                {
                    for (int i = 0; i < contentDataListJsonData.Count; i++)
                    {
                        LitJson.JsonData contentDatasJsonData = contentDataListJsonData[i];
                        List<LabDataConvert.LabContentData> contentDatas = new List<LabDataConvert.LabContentData>();
                        // An inner element that is not an array still adds an empty inner list, so
                        // outer positions stay aligned. For example, [[a,b],{},[c]] gives three
                        // inner lists holding 2, 0 and 1 records.
                        if (contentDatasJsonData.IsArray && contentDatasJsonData.Count > 0)
                        {
                            for (int j = 0; j < contentDatasJsonData.Count; j++)
                            {
                                LitJson.JsonData contentDataJsonData = contentDatasJsonData[j];
                                LabDataConvert.LabContentData contentData = new LabDataConvert.LabContentData();
                                contentData.SetJsonData(contentDataJsonData);
                                contentDatas.Add(contentData);
                            }
                        }
                        introData.ContentDataList.Add(contentDatas);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Static cache of introduction records for the current scene, keyed by title and loaded lazily
    /// by initOldLabData.
    /// </summary>
    static class OldLabDataAccessor
    {
        private static Dictionary<string, LabDataConvert.LabParticleIntroduceData> _dic = new Dictionary<string, LabDataConvert.LabParticleIntroduceData>(); //仪器或材料
        /// <summary>
        /// Guards initOldLabData so that loading runs once until Reset or Clear lowers the flag
        /// again.
        /// </summary>
        private static bool _init = false;

        /// <summary>
        /// Clear already sets _init to false, so Reset and Clear leave the cache in the same state.
        /// </summary>
        public static void Reset()
        {
            Clear();
            _init = false;
        }

        /// <summary>
        /// 初始化旧的手动文本数据
        /// </summary>
        private static void initOldLabData()
        {
            // The flag is raised before any loading. An early return, or a scene with no data,
            // therefore still counts as initialized, and the cache is not retried until Reset or
            // Clear.
            if (_init)
            {
                return;
            }
            _init = true;
            _dic.Clear();
            //先判断是否自新版Course加载
            if (!(RalvoRo.PlayerCore.Player.PlayerCoreEntry.CourseModel is CourseModelV20))
            {
                return;
            }
            var model = RalvoRo.PlayerCore.Player.PlayerCoreEntry.CourseModel as CourseModelV20;

            if (model.Scenes != null)
            {
                foreach (CourseSceneV20 sc in model.Scenes)
                {
                    if (sc.ID == RalvoRo.PlayerCore.Player.PlayerCoreEntry.CourseModel.CurScene.ID)
                    {
                        if (!string.IsNullOrEmpty(sc.SrcData.induceData))
                        {
                            // The scene's induceData text is parsed once to check its shape. A
                            // JSON object is mapped straight to a title-keyed dictionary,
                            // replacing _dic. Anything else is passed through
                            // initParticleIntroduceData, which reads only arrays.
                            LitJson.JsonData tmpJson = LitJson.JsonMapper.ToObject(sc.SrcData.induceData);
                            if (tmpJson.IsObject)
                            {
                                _dic = LitJson.JsonMapper.ToObject<Dictionary<string, LabDataConvert.LabParticleIntroduceData>>(sc.SrcData.induceData);
                            }
                            else
                            {
                                initParticleIntroduceData(tmpJson);
                            }
                            // The method returns after the first matching scene that has non-empty
                            // induceData, even if parsing added nothing, so the fallback below is
                            // skipped. A matching scene with empty induceData lets the loop go on
                            // and can reach the fallback.
                            return;
                        }
                    }
                }
            }

            // Fallback: read the course's raw JSON, find the "LabScenes" entry whose integer "ID"
            // equals the current scene's ID, and load its "InduceData" array.
            if (_dic.Count == 0)
            {
                LitJson.JsonData json = model.SrcJsonData;
                if (json == null)
                {
                    return;
                }
                const string keyLabScenes = "LabScenes";
                if (json.ContainsKey(keyLabScenes))
                {
                    LitJson.JsonData scenes = json[keyLabScenes];
                    if (scenes.IsArray && scenes.Count > 0)
                    {
                        for (int n = 0; n < scenes.Count; n++)
                        {
                            LitJson.JsonData data = scenes[n];
                            const string keyID = "ID";
                            if (data.ContainsKey(keyID))
                            {
                                int id = (int) data[keyID];
                                if (RalvoRo.PlayerCore.Player.PlayerCoreEntry.CourseModel.CurScene != null && id == RalvoRo.PlayerCore.Player.PlayerCoreEntry.CourseModel.CurScene.ID)
                                {
                                    const string keyInduceData = "InduceData";
                                    if (data.ContainsKey(keyInduceData))
                                    {
                                        LitJson.JsonData tmpJson = data[keyInduceData];
                                        initParticleIntroduceData(tmpJson);
                                    }
                                    // The method returns once the current scene's entry is found,
                                    // whether or not it had "InduceData".
                                    return;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each array element becomes a record stored under its Title. If two elements share a
        /// title, the later one replaces the earlier one. Input that is not an array, or an empty
        /// array, adds nothing.
        /// </summary>
        private static void initParticleIntroduceData(LitJson.JsonData introduceData)
        {
            if (introduceData.IsArray && introduceData.Count > 0)
            {
                for (int j = 0; j < introduceData.Count; j++)
                {
                    var data = new LabDataConvert.LabParticleIntroduceData();
                    data.SetJsonData(introduceData[j]);
                    AddOrUpdateParticleIntroduceData(data.Title, data);
                }
            }
        }

        public static void Clear()
        {
            _dic.Clear();
            _init = false;
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException if the name is already present.
        /// AddOrUpdateParticleIntroduceData checks for the name first to avoid that.
        /// </summary>
        public static void AddParticleIntroduceData(string name, LabDataConvert.LabParticleIntroduceData data)
        {
            _dic.Add(name, data);
        }

        public static void AddOrUpdateParticleIntroduceData(string name, LabDataConvert.LabParticleIntroduceData data)
        {
            if (_dic.ContainsKey(name))
            {
                _dic[name] = data;
            }
            else
            {
                AddParticleIntroduceData(name, data);
            }
        }

        /// <summary>
        /// Each overload writes obj only when the key exists, so the caller's current value is the
        /// default for a missing key.
        /// </summary>
        public static void SetData(LitJson.JsonData jsonData, ref string obj, string key)
        {
            if (jsonData.ContainsKey(key))
            {
                obj = (string) jsonData[key];
            }
        }

        public static void SetData(LitJson.JsonData jsonData, ref int obj, string key)
        {
            if (jsonData.ContainsKey(key))
            {
                obj = (int) jsonData[key];
            }
        }

        public static void SetData(LitJson.JsonData jsonData, ref float obj, string key)
        {
            if (jsonData.ContainsKey(key))
            {
                obj = (float) jsonData[key];
            }
        }

        public static void SetData(LitJson.JsonData jsonData, ref double obj, string key)
        {
            if (jsonData.ContainsKey(key))
            {
                obj = (double) jsonData[key];
            }
        }

        /// <summary>
        /// Serializes the dictionary as it stands, without calling initOldLabData. Before any
        /// lookup, the output holds only entries added by hand, or is empty.
        /// </summary>
        public static string GetJson()
        {
            return LitJson.JsonMapper.ToJson(_dic);
        }

        /// <summary>
        /// Returns the first entry whose title CourseLogicTexts finds under
        /// "Multi_CU_ExperimentStep", or null if none is found. When several titles match, the one
        /// returned depends on the dictionary's enumeration order.
        /// </summary>
        public static LabDataConvert.LabParticleIntroduceData GetOldStepData()
        {
            initOldLabData();
            foreach (KeyValuePair<string, LabDataConvert.LabParticleIntroduceData> dic in _dic)
            {
                if (Singleton<CourseLogicTexts>.Instance.Contains("Multi_CU_ExperimentStep", dic.Key, true))
                {
                    return dic.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Uses the same title test as GetOldStepData but collects every matching entry; the list
        /// is empty, not null, when nothing matches.
        /// </summary>
        public static List<LabDataConvert.LabParticleIntroduceData> GetOldTestPointData()
        {
            initOldLabData();
            var list = new List<LabDataConvert.LabParticleIntroduceData>();
            foreach (KeyValuePair<string, LabDataConvert.LabParticleIntroduceData> dic in _dic)
            {
                if (Singleton<CourseLogicTexts>.Instance.Contains("Multi_CU_ExperimentStep", dic.Key, true))
                {
                    list.Add(dic.Value);
                }
            }
            return list;
        }

        public static List<LabDataConvert.LabParticleIntroduceData> GetAllInroduceDatas()
        {
            initOldLabData();
            var list = new List<LabDataConvert.LabParticleIntroduceData>();
            foreach (KeyValuePair<string, LabDataConvert.LabParticleIntroduceData> dic in _dic)
            {
                list.Add(dic.Value);
            }
            return list;
        }

        /// <summary>
        /// Returns null for an unknown title. A null itemName makes TryGetValue throw
        /// ArgumentNullException.
        /// </summary>
        public static LabDataConvert.LabParticleIntroduceData GetParticleInroduceData(string itemName)
        {
            initOldLabData();
            if (_dic.TryGetValue(itemName, out var value))
            {
                return value;
            }
            return null;
        }

        /// <summary>
        /// With autoInit false, this lists only what is already cached, which may be nothing if no
        /// lookup has run since the last Reset or Clear.
        /// </summary>
        public static List<string> GetAllParticleIntroduceDataItemName(bool autoInit)
        {
            if (autoInit)
            {
                initOldLabData();
            }
            var list = new List<string>();
            foreach (KeyValuePair<string, LabDataConvert.LabParticleIntroduceData> dic in _dic)
            {
                list.Add(dic.Key);
            }
            return list;
        }

        /// <summary>
        /// Removing a title that is not present does nothing.
        /// </summary>
        public static void RemoveParticleIntroduceData(string itemName)
        {
            if (_dic.ContainsKey(itemName))
            {
                _dic.Remove(itemName);
            }
        }
    }
}

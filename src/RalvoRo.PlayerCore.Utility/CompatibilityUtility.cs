/*
 * Compares dotted version strings and turns courseware JSON into a LabModel for version 2.0.0.
 * ConvertData accepts only a 2.0.0 target and a source not newer than it; 2.x data is mapped
 * straight through LitJson, while 1.0 data is walked scene by scene. In each 1.0 scene, every
 * nested object carrying labObjType becomes one EquipData, whose base JSON is copied and padded
 * with the fields the 2.0 model reads, and whose transform is read from that JSON. Parsing and
 * comparison share TryParseVersion and CompareParts, which pad shorter versions with zeros.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using LabModel_2_0_0;
using LitJson;

namespace RalvoRo.PlayerCore.Utility
{
    /// <summary>
    /// 课件数据版本兼容：版本比较，旧版本(1.0.0)数据转换为当前数据模型(2.0.0)
    /// </summary>
    public static class CompatibilityUtility
    {
        private const string Version_2_0_0 = "2.0.0";

        // 1.0课件数据的键
        private const string KeyLabScenes = "LabScenes";
        private const string KeyID = "ID";
        private const string KeyInduceData = "InduceData";
        private const string KeyLabObjType = "labObjType";
        private const string KeyName = "name";
        private const string KeyClassAndABName = "classAndABName";
        private const string KeyJsonData = "jsonData";

        // 器材基础数据的键
        private const string KeyGUID = "GUID";
        private const string KeyLabObjectType = "LabObjectType";
        private const string KeyBaseClassAndABName = "ClassAndABName";
        private const string KeyObjName = "ObjName";
        private const string KeyLuaData = "LuaData";
        private const string KeyTransformInfo = "TransformInfo";
        private const string KeyTransformInfoLower = "transformInfo";

        /// <summary>
        /// 课件文件版本不高于数据模型版本时返回true（按各段数字比较）
        /// </summary>
        public static bool CompareVersion(string modelVersion, string fileVersion)
        {
            int[] model;
            int[] file;
            if (!TryParseVersion(modelVersion, out model) || !TryParseVersion(fileVersion, out file))
            {
                return false;
            }

            // Missing parts count as zero: model "2.0.0" and file "1.0" compare [1, 0] against [2,
            // 0, 0] and return true, file "v2.0.1" returns false, and any unparsable version
            // returns false.
            return CompareParts(file, model) <= 0;
        }

        /// <summary>
        /// 把srcVersion版本的课件数据转换为targetVersion版本的数据模型；当前只支持转换为2.0.0(LabModel_2_0_0.LabModel)
        /// </summary>
        public static object ConvertData(string targetVersion, string srcVersion, JsonData src)
        {
            if (src == null)
            {
                return null;
            }

            int[] target;
            int[] source;
            if (!TryParseVersion(targetVersion, out target) || !TryParseVersion(srcVersion, out source))
            {
                return null;
            }

            int[] version_2_0_0;
            // The constant always parses, so the result is not checked.
            TryParseVersion(Version_2_0_0, out version_2_0_0);
            // The target must equal 2.0.0 after zero padding, so "2" and "2.0" pass, and the
            // source must not be newer: target "2.0" with source "2.1" returns null.
            if (CompareParts(target, version_2_0_0) != 0 || CompareParts(source, target) > 0)
            {
                return null;
            }

            // 2.x 数据（以及缺少版本号但已是2.0结构的数据）直接映射
            if (source[0] >= 2 || (!src.ContainsKey(KeyLabScenes) && src.ContainsKey("labScenes")))
            {
                // Serializing and remapping turns the JsonData into a typed LabModel; the
                // labScenes check catches data whose version is below 2 but whose keys already
                // follow the 2.0 layout.
                return JsonMapper.ToObject<LabModel>(src.ToJson());
            }

            return ConvertFrom_1_0_0(src);
        }

        #region 1.0.0 -> 2.0.0

        private static LabModel ConvertFrom_1_0_0(JsonData src)
        {
            var labModel = new LabModel();
            // A non-object root or one without LabScenes yields an empty LabModel, not null, and
            // so does a LabScenes value that is not an array.
            if (!src.IsObject || !src.ContainsKey(KeyLabScenes))
            {
                return labModel;
            }

            var scenes = src[KeyLabScenes];
            if (scenes == null || !scenes.IsArray)
            {
                return labModel;
            }

            for (int i = 0; i < scenes.Count; i++)
            {
                var sceneJD = scenes[i];
                // Non-object scene entries are skipped, so the converted scene count can be lower
                // than the array length.
                if (sceneJD == null || !sceneJD.IsObject)
                {
                    continue;
                }

                var sceneModel = new SceneModel();
                // The scene ID falls back to the array position i when the key is missing or not
                // numeric, and fractional IDs are truncated by the cast, so 3.7 becomes 3.
                sceneModel.ID = sceneJD.ContainsKey(KeyID) ? (int)ReadNumber(sceneJD[KeyID], i) : i;
                if (sceneJD.ContainsKey(KeyInduceData) && sceneJD[KeyInduceData] != null)
                {
                    var induceJD = sceneJD[KeyInduceData];
                    // String induce data is kept as its text; any other value is stored as its
                    // JSON text.
                    sceneModel.induceData = induceJD.IsString ? induceJD.ToString() : induceJD.ToJson();
                }

                var items = new List<JsonData>();
                // Every other key of the scene, including ID, is searched for items; values that
                // are neither objects nor arrays contribute nothing.
                foreach (string key in sceneJD.Keys)
                {
                    if (key == KeyInduceData)
                    {
                        continue;
                    }
                    CollectItems(sceneJD[key], items);
                }

                foreach (var item in items)
                {
                    var equipData = ConvertItem(item);
                    if (equipData == null)
                    {
                        continue;
                    }
                    var objectData = new EquipObjectData();
                    objectData.equipData = equipData;
                    sceneModel.equipObjectModel.listEquipObjectData.Add(objectData);
                }

                labModel.labScenes.Add(sceneModel);
            }

            return labModel;
        }

        /// <summary>
        /// 递归查找1.0的器材项（含labObjType的对象）
        /// </summary>
        private static void CollectItems(JsonData jd, List<JsonData> items)
        {
            if (jd == null)
            {
                return;
            }

            if (jd.IsArray)
            {
                for (int i = 0; i < jd.Count; i++)
                {
                    CollectItems(jd[i], items);
                }
                return;
            }

            if (!jd.IsObject)
            {
                return;
            }

            // An object carrying labObjType is taken whole and its children are not searched, so
            // an item nested inside another item is not collected on its own.
            if (jd.ContainsKey(KeyLabObjType))
            {
                items.Add(jd);
                return;
            }

            foreach (string key in jd.Keys)
            {
                CollectItems(jd[key], items);
            }
        }

        private static EquipData ConvertItem(JsonData item)
        {
            // CollectItems only collects objects with labObjType, so this key is present; a
            // non-numeric value gives 0.
            var labObjType = (int)ReadNumber(item[KeyLabObjType], 0);
            // The class-and-AB name is preferred, and the plain name is the fallback when it is
            // missing or empty.
            var equipCode = ReadString(item, KeyClassAndABName);
            if (string.IsNullOrEmpty(equipCode))
            {
                equipCode = ReadString(item, KeyName);
            }

            JsonData baseJD = null;
            // A string holds serialized JSON to parse; an object is reparsed from its text, giving
            // a separate JsonData, so the fields added below leave the source item unchanged.
            if (item.ContainsKey(KeyJsonData) && item[KeyJsonData] != null)
            {
                var jsonJD = item[KeyJsonData];
                if (jsonJD.IsString)
                {
                    var jsonStr = jsonJD.ToString();
                    if (!string.IsNullOrEmpty(jsonStr))
                    {
                        baseJD = JsonMapper.ToObject(jsonStr);
                    }
                }
                else if (jsonJD.IsObject)
                {
                    baseJD = JsonMapper.ToObject(jsonJD.ToJson());
                }
            }
            // An empty string, a parse result that is not an object or a missing jsonData all
            // start from an empty object.
            if (baseJD == null || !baseJD.IsObject)
            {
                baseJD = JsonMapper.ToObject("{}");
            }

            // 补齐2.0数据模型需要的基础字段
            var guid = ReadString(baseJD, KeyGUID);
            // The GUID read here is also the one stored on EquipData, whether found or newly
            // generated.
            if (string.IsNullOrEmpty(guid))
            {
                guid = Guid.NewGuid().ToString();
                baseJD[KeyGUID] = guid;
            }
            // Each base field is added only when absent, so values already in the 1.0 JSON win
            // over those from the item.
            if (!baseJD.ContainsKey(KeyLabObjectType))
            {
                baseJD[KeyLabObjectType] = labObjType;
            }
            if (!baseJD.ContainsKey(KeyBaseClassAndABName) && !string.IsNullOrEmpty(equipCode))
            {
                baseJD[KeyBaseClassAndABName] = equipCode;
            }
            if (!baseJD.ContainsKey(KeyObjName))
            {
                var name = ReadString(item, KeyName);
                baseJD[KeyObjName] = string.IsNullOrEmpty(name) ? string.Empty : name;
            }
            if (!baseJD.ContainsKey(KeyLuaData))
            {
                baseJD[KeyLuaData] = JsonMapper.ToObject("{}");
            }

            var equipData = new EquipData();
            equipData.GUID = guid;
            equipData.itemData.labObjType = labObjType;
            equipData.itemData.classAndABName = equipCode;
            // The stored JSON includes the fields just filled in.
            equipData.itemData.commonJsonData.jsonData = baseJD.ToJson();

            JsonData transJD = null;
            // The capitalized key is preferred when both spellings are present.
            if (baseJD.ContainsKey(KeyTransformInfo))
            {
                transJD = baseJD[KeyTransformInfo];
            }
            else if (baseJD.ContainsKey(KeyTransformInfoLower))
            {
                transJD = baseJD[KeyTransformInfoLower];
            }
            // Missing components use 0 for position, 1 for scale and for rotateW, so absent
            // rotation values give the identity quaternion (0, 0, 0, 1).
            if (transJD != null && transJD.IsObject)
            {
                var trans = equipData.transformInfo;
                trans.posX = ReadFloat(transJD, "PositionX", 0f);
                trans.posY = ReadFloat(transJD, "PositionY", 0f);
                trans.posZ = ReadFloat(transJD, "PositionZ", 0f);
                trans.rotateX = ReadFloat(transJD, "RotateX", 0f);
                trans.rotateY = ReadFloat(transJD, "RotateY", 0f);
                trans.rotateZ = ReadFloat(transJD, "RotateZ", 0f);
                trans.rotateW = ReadFloat(transJD, "RotateW", 1f);
                trans.scaleX = ReadFloat(transJD, "ScaleX", 1f);
                trans.scaleY = ReadFloat(transJD, "ScaleY", 1f);
                trans.scaleZ = ReadFloat(transJD, "ScaleZ", 1f);
            }

            return equipData;
        }

        #endregion

        #region helpers

        private static bool TryParseVersion(string version, out int[] parts)
        {
            parts = null;
            if (string.IsNullOrEmpty(version))
            {
                return false;
            }

            // Surrounding spaces and leading v or V are removed before splitting, so " v2.0.1 "
            // gives [2, 0, 1]; a part such as "1-beta" or an empty part from "2..0" fails the
            // whole parse.
            var texts = version.Trim().TrimStart('v', 'V').Split('.');
            parts = new int[texts.Length];
            for (int i = 0; i < texts.Length; i++)
            {
                if (!int.TryParse(texts[i].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out parts[i]))
                {
                    parts = null;
                    return false;
                }
            }
            return true;
        }

        private static int CompareParts(int[] a, int[] b)
        {
            // The shorter array is padded with zeros, so [2] equals [2, 0, 0]; the first differing
            // part decides, giving -1, 0 or 1.
            var count = Math.Max(a.Length, b.Length);
            for (int i = 0; i < count; i++)
            {
                var x = i < a.Length ? a[i] : 0;
                var y = i < b.Length ? b[i] : 0;
                if (x != y)
                {
                    return x < y ? -1 : 1;
                }
            }
            return 0;
        }

        private static string ReadString(JsonData jd, string key)
        {
            if (jd == null || !jd.IsObject || !jd.ContainsKey(key) || jd[key] == null)
            {
                return null;
            }
            return jd[key].ToString();
        }

        private static float ReadFloat(JsonData jd, string key, float defaultValue)
        {
            if (jd == null || !jd.ContainsKey(key))
            {
                return defaultValue;
            }
            return (float)ReadNumber(jd[key], defaultValue);
        }

        /// <summary>
        /// 读取数字（数字或数字字符串），按JSON文本解析以不依赖区域设置
        /// </summary>
        private static double ReadNumber(JsonData jd, double defaultValue)
        {
            if (jd == null)
            {
                return defaultValue;
            }
            // Strings are parsed as written and other values through their JSON text, with
            // invariant culture: "3.5" and 3.5 both give 3.5, while "3,5" or true give the
            // default.
            var text = jd.IsString ? jd.ToString() : jd.ToJson();
            double value;
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                return value;
            }
            return defaultValue;
        }

        #endregion
    }
}

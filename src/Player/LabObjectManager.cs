/*
 * Registers scene objects by guid, each with its GameObject, optional JsonData description and a
 * serial number, and answers lookups, filters and counts over that registry. Serial numbers are
 * assigned per LabObjectType: NextSerialNum gathers the numbers held by entries of the same type
 * and takes the smallest free one through LabObjectNumberManager. Adding and replacing therefore
 * both depend on what the dictionary holds at that moment. The replace methods remove the entry
 * first so its own number can be handed out again. Show toggles every registered GameObject, and
 * ResetLabObjDict empties the registry and the renderer and collider caches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;

namespace RalvoRo.PlayerCore.Player
{
    /// <summary>
    /// Value stored per guid; the JsonData may be null, in which case the serial number is 1.
    /// </summary>
    public struct LabObjectStruct
    {
        public GameObject labObj;
        public JsonData labObjJD;

        public int serialNum;


        public LabObjectStruct(GameObject labObj, JsonData labObjJD, int serialNum)
        {
            this.labObj = labObj;
            this.labObjJD = labObjJD;
            this.serialNum = serialNum;

        }
    }

    ///<summary>
    /// 虚拟实验中物体管理器
    /// </summary>
    public class LabObjectManager : Singleton<LabObjectManager>
    {
        private Dictionary<string, LabObjectStruct> labObjDict = new Dictionary<string, LabObjectStruct>();
        private Dictionary<string, List<Renderer>> rendererDict = new Dictionary<string, List<Renderer>>();
        private Dictionary<string, List<Collider>> colliderDict = new Dictionary<string, List<Collider>>();

        /// <summary>
        /// Null or empty guids and guids already registered are ignored, so a second add with the
        /// same guid keeps the first object, data and number.
        /// </summary>
        public void AddLabObj(string guid, GameObject labObject, JsonData jsonData = null)
        {
            if (string.IsNullOrEmpty(guid))
                return;
            if (!labObjDict.ContainsKey(guid))
            {
                // Computed before the Add so the new entry does not count itself; with same-type
                // serials 1, 2 and 4 present, this gives 3.
                int serialNumber = NextSerialNum(jsonData);
                labObjDict.Add(guid, new LabObjectStruct(labObject, jsonData, serialNumber));
            }

        }

        public GameObject GetLabObjGoByID(string guid)
        {
            if (!string.IsNullOrEmpty(guid))
            {
                if (labObjDict.ContainsKey(guid))
                {
                    return labObjDict[guid].labObj;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        public JsonData GetLabObjJsonDataByID(string guid)
        {
            if (!string.IsNullOrEmpty(guid))
            {
                if (labObjDict.ContainsKey(guid))
                {
                    return labObjDict[guid].labObjJD;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 获取当前guid对象的序号
        /// </summary>
        /// <param name="guid">导学案中当前物体的guid</param>
        /// <returns></returns>
        public int GetEquipSerailNum(string guid)
        {
            // Unknown or empty guids report 1, the same number an object without type data
            // receives, so the result alone cannot tell a missing entry from a first-numbered one.
            if (!string.IsNullOrEmpty(guid))
            {
                if (labObjDict.ContainsKey(guid))
                {
                    return labObjDict[guid].serialNum;
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                return 1;
            }

        }

        /// <summary>
        /// Only the registry entry is removed; the GameObject itself is left in the scene.
        /// </summary>
        public void DelLabObjByID(string guid)
        {
            if (!string.IsNullOrEmpty(guid))
            {
                if (labObjDict.ContainsKey(guid))
                {
                    labObjDict.Remove(guid);
                }


            }

            else
            {
                return;
            }
        }

        /// <summary>
        /// A null array throws at guids.Length; null or empty elements are skipped by the
        /// single-guid overload.
        /// </summary>
        public void DelLabObjByID(string[] guids)
        {
            for (int i = 0; i < guids.Length; i++)
            {
                DelLabObjByID(guids[i]);
            }
        }

        /// <summary>
        /// 替换labobjDict中指定guid的物体
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="labObject"></param>
        public void ReplaceLabObj(string guid, GameObject labObject)
        {
            if (!string.IsNullOrEmpty(guid) && labObjDict.ContainsKey(guid))
            {
                JsonData tempJsonData = labObjDict[guid].labObjJD;
                // Removing first lets NextSerialNum leave this entry out: if it held 3 and the
                // only other object of its type holds 1, it is renumbered 2; if nothing lower is
                // free it keeps its number.
                labObjDict.Remove(guid);
                int serialNumber = NextSerialNum(tempJsonData);
                // Indexer assignment re-adds the key removed above.
                labObjDict[guid] = new LabObjectStruct(labObject, tempJsonData, serialNumber);
            }
            else
            {
                return;
            }
        }

        /// <summary>
        /// 替换labobjDict中指定guid的jsonData
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="labObjJD"></param>
        public void ReplaceLabObj(string guid, JsonData labObjJD)
        {
            if (!string.IsNullOrEmpty(guid) && labObjDict.ContainsKey(guid))
            {
                JsonData tempJsonData = labObjDict[guid].labObjJD;
                GameObject tempLabObj = labObjDict[guid].labObj;
                labObjDict.Remove(guid);
                // The number is derived from the old data's type while the new data is stored, so
                // a change of LabObjectType here is not numbered against the new type.
                int serialNumber = NextSerialNum(tempJsonData);
                labObjDict[guid] = new LabObjectStruct(tempLabObj, labObjJD, serialNumber);
            }
            else
            {
                return;
            }
        }

        /// <summary>
        /// Unlike the JsonData-only overload, labObjJD replaces the stored data even when it is
        /// null; the serial number still comes from the old data.
        /// </summary>
        public void ReplaceLabObj(string guid, GameObject labObject, JsonData labObjJD = null)
        {
            if (!string.IsNullOrEmpty(guid) && labObjDict.ContainsKey(guid))
            {
                JsonData tempJsonData = labObjDict[guid].labObjJD;
                labObjDict.Remove(guid);
                int serialNumber = NextSerialNum(tempJsonData);
                labObjDict[guid] = new LabObjectStruct(labObject, labObjJD, serialNumber);
            }
            else
            {
                return;
            }
        }

        /// <summary>
        /// The renderer and collider caches are cleared here along with the registry.
        /// </summary>
        public void ResetLabObjDict()
        {
            labObjDict.Clear();
            rendererDict.Clear();
            colliderDict.Clear();
        }

        /// <summary>
        /// Entries whose GameObject is null or destroyed are still included in the array.
        /// </summary>
        public GameObject[] GetAllGameObjects()
        {
            List<GameObject> gList = new List<GameObject>();
            foreach (var item in labObjDict)
            {
                gList.Add(item.Value.labObj);
            }
            return gList.ToArray();
        }

        /// <summary>
        /// Returns the live dictionary, not a copy, so changes by the caller alter the registry
        /// directly.
        /// </summary>
        public Dictionary<string, LabObjectStruct> GetLabObjDict()
        {
            return labObjDict;
        }

        public void ShowAll()
        {
            Show(true);
        }

        public void HideAll()
        {
            Show(false);
        }

        /// <summary>
        /// 获取装备数量，默认包含微装备
        /// </summary>
        /// <param name="containsSlave">默认包含微装备</param>
        /// <returns></returns>
        public int GetLabObjectCount(bool containsSlave = true)
        {
            //装备数量

            int labObjectCount = 0;

            foreach (var item in labObjDict)
            {
                // Unity's null check also skips destroyed objects; when containsSlave is false,
                // entries the course scene's equipment list reports as group slaves are left out.
                if (item.Value.labObj != null && (containsSlave || !PlayerCoreEntry.CourseScene.EquipObjectList.IsSlaveOfGroup(item.Key)))
                {
                    labObjectCount += 1;
                }
            }

            return labObjectCount;
        }

        /// <summary>
        /// 按条件查找jsondata
        /// 例如：FindJsonDatas(x => x["LabObjectType"].ToString() == "0");
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public List<JsonData> FindJsonDatas(Predicate<JsonData> filter)
        {
            // Null JsonData entries are passed to the filter too, so the predicate has to handle
            // null.
            return labObjDict.Select((x, y) => x.Value.labObjJD).Where(x => filter(x)).ToList();
        }
        /// <summary>
        /// 获取所有装备的JsonData
        /// numberName用来标识是否带编号，当不带编号时返回全部JsonData
        /// </summary>
        /// <param name="numberName"></param>
        /// <returns></returns>
        public JsonData[] GetAllJsonDatas(string numberName = "")
        {
            List<JsonData> jsonDatas = new List<JsonData>();
            foreach (var item in labObjDict)
            {
                // Without a numberName every entry is returned, including null JsonData.
                if (!string.IsNullOrEmpty(numberName))
                {
                    //这里比较的是对象的编号名称（NumberName）

                    if (item.Value.labObjJD != null
                        && item.Value.labObjJD.ContainsKey(nameof(VLabQuestionOption.NumberName))                  
                        && item.Value.labObjJD[nameof(VLabQuestionOption.NumberName)].ToString() == numberName)
                    {
                        jsonDatas.Add(item.Value.labObjJD);
                    }
                }
                else
                {
                    jsonDatas.Add(item.Value.labObjJD);
                }
            }

            return jsonDatas.ToArray();
        }

        public JsonData GetJsonData(int labObjType)
        {
            foreach (var item in labObjDict)
            {
                // Compares string forms, so the stored value must equal labObjType.ToString()
                // exactly; the first match in dictionary order is returned.
                if (item.Value.labObjJD != null && item.Value.labObjJD.ContainsKey("LabObjectType") &&
                    item.Value.labObjJD["LabObjectType"].ToString() == labObjType.ToString()
                )
                {
                    return item.Value.labObjJD;
                }
            }
            return null;
        }

        public Dictionary<string, GameObject> GetLabObjGos(List<string> guids)
        {
            Dictionary<string, GameObject> result = new Dictionary<string, GameObject>();
            foreach (var item in guids)
            {
                if (labObjDict.ContainsKey(item))
                {
                    // Repeated guids in the input are added once; guids not in the registry are
                    // skipped.
                    if (!result.ContainsKey(item))
                    {
                        result.Add(item, labObjDict[item].labObj);
                    }
                }
            }
            return result;
        }

        public Dictionary<string, JsonData> GetLabObjJsonDatas(List<string> guids)
        {
            Dictionary<string, JsonData> result = new Dictionary<string, JsonData>();
            foreach (var item in guids)
            {
                if (labObjDict.Keys.Contains(item))
                {
                    // No repeat check here: a guid listed twice in the input makes Dictionary.Add
                    // throw ArgumentException.
                    result.Add(item, labObjDict[item].labObjJD);
                }
            }
            return result;
        }

        public int GetLabObjectType(string guid)
        {
            var jsonData = GetLabObjJsonData(guid);
            // Returns 0 when the guid is unknown, its data is null or it has no LabObjectType.
            return jsonData != null && jsonData.ContainsKey("LabObjectType") ? (int)jsonData["LabObjectType"] : 0;
        }

        public JsonData GetLabObjJsonData(string guid)
        {
            // There is no empty-string guard here, unlike GetLabObjJsonDataByID; a null guid
            // throws from the key lookup.
            if (labObjDict.Keys.Contains(guid))
            {
                return labObjDict[guid].labObjJD;
            }
            else
            {
                return null;
            }
        }

        public void AddLabObjStructs(Dictionary<string, LabObjectStruct> labObjDict, bool replaceExisted = true)
        {
            foreach (var item in labObjDict)
            {
                // The non-short-circuit & evaluates both sides; an existing key with
                // replaceExisted false matches neither branch and is left as it is.
                if (this.labObjDict.ContainsKey(item.Key) & replaceExisted == true)
                {
                    // The old GameObject is destroyed immediately before its entry is overwritten,
                    // and the incoming struct keeps its own serial number without recalculation.
                    GameObject.DestroyImmediate(this.labObjDict[item.Key].labObj);
                    this.labObjDict[item.Key] = item.Value;
                }
                else if (!this.labObjDict.ContainsKey(item.Key))
                {
                    this.labObjDict.Add(item.Key, item.Value);
                }
            }
        }

        public Dictionary<string, LabObjectStruct> GetLabObjStructs(List<string> guids)
        {
            var result = new Dictionary<string, LabObjectStruct>();

            foreach (var item in guids)
            {
                if (labObjDict.Keys.Contains(item))
                {
                    // As in GetLabObjJsonDatas, a guid listed twice makes Add throw.
                    result.Add(item, labObjDict[item]);
                }
            }
            return result;
        }

        public string GetLabObjGuidByInstanceId(int instanceID)
        {
            foreach (var item in labObjDict)
            {
                var go = item.Value.labObj;

                // Skips null and destroyed objects before GetInstanceID is called.
                if (go == null)
                {
                    continue;
                }

                if (item.Value.labObj.GetInstanceID() == instanceID)
                {
                    return item.Key;
                }
            }


            // An empty string, not null, signals that no object matched.
            return "";
        }
        private void Show(bool visibility)
        {
            foreach (var item in labObjDict)
            {
                if (item.Value.labObj != null)
                    item.Value.labObj.SetActive(visibility);
            }
        }

        private int NextSerialNum(JsonData jsonData)
        {
            if (jsonData == null)
                return 1;

            if (labObjDict == null)
            {
                return 1;
            }

            // Data without a type, or with an empty type, gets 1 without looking at other entries,
            // so several such objects can share 1.
            if (!jsonData.ContainsKey("LabObjectType"))
                return 1;

            string typeName = jsonData["LabObjectType"].ToString();
            if (string.IsNullOrEmpty(typeName))
                return 1;


            List<int> numberList = new List<int>();
            foreach (var item in labObjDict)
            {
                var tjd = item.Value.labObjJD;
                // Same-type entries are matched on the string form of LabObjectType, as in
                // GetJsonData.
                if (tjd != null && tjd.ContainsKey("LabObjectType") && tjd["LabObjectType"].ToString() == typeName)
                {
                    numberList.Add(item.Value.serialNum);
                }
            }

            // Smallest positive number not yet used by this type, found by GetNewNumberImpl.
            return LabObjectNumberManager.GetNewNumberImpl(numberList);
        }

        public List<string> GetAllKeys()
        {
            return labObjDict.Keys.ToList();
        }
    }
}

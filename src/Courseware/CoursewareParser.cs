/*
 * Collects the resources a courseware needs and loads its main data into a current-version lab
 * model. ParseResByCourse unpacks a package into a folder under the system temp path and passes
 * its main.ndlab to ParseResByContent. That method calls AnalyzeCoursewareData, wraps the model in
 * a CourseContentV20, and walks every scene's equipment to gather unique resource codes.
 * AnalyzeCoursewareData converts older file versions. Outside debug mode it also strips one
 * trailing digit from each equipment ObjName, and in the Player application it merges equal
 * templates and renumbers names by their position in each group. The Async variants do the same
 * work through Loom and report on the main thread.
 */
using ASETool;
using Autofac;
using LabDataConvert;
using LabModel_2_0_0;
using LitJson;
using Newtonsoft.Json;
using RalvoRo.LabFramework;
using RalvoRo.PlayerCore.Player;
using RalvoRo.PlayerCore.Utility;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using VLabPlatform;
using VLabResource;

namespace RalvoRo.PlayerCore.Courseware {
    [Autofac.Register(Singleton = true)]
    class CoursewareParser : ICoursewareParser {
        /// <summary>
        /// File name, inside an unpacked folder, of the per-equipment parameter edit list that
        /// ParseEquipExparams reads.
        /// </summary>
        private const string ParamDataCfg = "ParaDataConf.json";

        #region ICourseContentParser Methods

        /// <summary>
        /// On a missing file or a failed unpack this returns false with an empty, non-null list, so
        /// callers can iterate labResources without a null check.
        /// </summary>
        public bool ParseResByCourse(string courseFile, out List<LabResource> labResources) {
            if(string.IsNullOrEmpty(courseFile) || !File.Exists(courseFile)) {
                PlayerLogger.LogError("[CoursewareParser] courseware file {0} does not exist!", courseFile);
                labResources = new List<LabResource>(0);
                return false;
            }

            // 1. Unpack courseware
            CoursewarePacker packer = new CoursewarePacker();
            bool success = packer.Unpack(courseFile);
            if(!success) {
                PlayerLogger.LogError("[CoursewareParser] unpack courseware file {0} failed!", courseFile);
                labResources = new List<LabResource>(0);
                return false;
            }

            // 2. Parse courseware data
            string packFileName = Path.GetFileNameWithoutExtension(courseFile);
            // The data file is expected in a folder named after the package without its extension:
            // for a package chem.pkg the path becomes <temp>/chem/main.ndlab, with backslashes
            // turned into forward slashes.
            string unpackTempPath = string.Format("{0}/{1}/", DirectoryUtility.GetSystemTempPath(), packFileName);
            unpackTempPath = unpackTempPath.Replace("\\", "/");
            string coursewareDataPath = Path.Combine(unpackTempPath, "main.ndlab");
            return ParseResByContent(coursewareDataPath, out labResources);
        }

        /// <summary>
        /// The parse runs through Loom.RunAsync, and the callback is queued back on the main
        /// thread; a null callback means the result is computed and dropped.
        /// </summary>
        public void ParseResByCourseAsync(string courseFile, Action<bool, List<LabResource>> finishedCallback) {
            Loom.RunAsync(() => {
                List<LabResource> labResources;
                bool result = ParseResByCourse(courseFile, out labResources);

                Loom.QueueOnMainThread(() => {
                    finishedCallback?.Invoke(result, labResources);
                });
            });
        }

        /// <summary>
        /// Returns false with an empty list when loading fails or the model has no scene list. A
        /// model whose wrapped content has no Scenes still counts as success, with an empty list.
        /// </summary>
        public bool ParseResByContent(string courseContentFile, out List<LabResource> labResources) {
            LabModel labModel;
            JsonData jsonData;
            bool result = AnalyzeCoursewareData(courseContentFile, out jsonData, out labModel);
            if(!result || labModel == null || labModel.labScenes == null) {
                PlayerLogger.LogError("[CoursewareParser] parse courseware content failed!");
                labResources = new List<LabResource>(0);
                return false;
            }

            CourseContentV20 courseTmp = new CourseContentV20();
            courseTmp.Initialize();
            // Builds the scene and equipment wrappers whose EquipCode, DrugCfg and Slaves are
            // walked below; the jsonData passed here may already have its version key filled in by
            // AnalyzeCoursewareData.
            courseTmp.SetData(jsonData, labModel, false);
            if(courseTmp.Scenes == null) {
                labResources = new List<LabResource>(0);
                return true;
            }

            // Keyed by resource code so each code is listed once; when a code is seen both as a
            // drug and as equipment, the type of the first occurrence is kept.
            Dictionary<string, LabResource> resDict = new Dictionary<string, LabResource>();
            foreach(CourseSceneV20 sceneV20 in courseTmp.Scenes) {
                if(sceneV20 == null) {
                    continue;
                }

                // 处理所有(由非模板生成的)设备
                if(sceneV20.EquipObjectList != null) {
                    // Plain equipment objects and, below, templates both feed the same dictionary,
                    // so a code used by both still yields one entry.
                    ICollection<CourseEquipObject> orphans = sceneV20.EquipObjectList.GetAllEquipObjects();
                    foreach(CourseEquipObject equipObj in orphans) {
                        if(equipObj == null) { continue; }
                        FindEquipResRecursive(equipObj.EquipData, resDict);
                    }
                }

                // 处理设备模板
                if(sceneV20.EquipTemplateList != null) {
                    ICollection<CourseEquipTemplate> templates = sceneV20.EquipTemplateList.GetAllEquipTemplates();
                    foreach(CourseEquipTemplate equipTemp in templates) {
                        if(equipTemp == null) { continue; }
                        FindEquipResRecursive(equipTemp.EquipData, resDict);
                    }
                }
            }

            // The list is built from the dictionary values, so it holds one LabResource per
            // distinct valid code.
            labResources = new List<LabResource>(resDict.Values);
            return true;
        }

        public void ParseResByContentAsync(string courseContentFile, Action<bool, List<LabResource>> finishedCallback) {
            Loom.RunAsync(() => {
                List<LabResource> labResources;
                bool result = ParseResByContent(courseContentFile, out labResources);

                Loom.QueueOnMainThread(() => {
                    finishedCallback?.Invoke(result, labResources);
                });
            });
        }
        #endregion ICourseContentParser Methods

        /// <summary>
        /// Expects an already unpacked folder and goes through the same conversion, correction and
        /// recombination as ParseResByContent.
        /// </summary>
        public bool ParseCoursewareData(string unpackPath, out JsonData jsonData, out LabModel labModel) {
            string coursewareDataPath = Path.Combine(unpackPath, "main.ndlab");
            return AnalyzeCoursewareData(coursewareDataPath, out jsonData, out labModel);
        }

        /// <summary>
        /// array stays null whenever false is returned: for a missing file, or for any exception
        /// during parsing, such as a missing "list" key, which is swallowed without logging.
        /// </summary>
        public bool ParseEquipExparams(string unpackPath, out ParaDataEditorList[] array) {
            array = null;
            string filename = Path.Combine(unpackPath, ParamDataCfg);
            if(File.Exists(filename)) {
                string fileText = File.ReadAllText(filename);
                try {
                    JsonData jsonData = JsonMapper.ToObject(fileText);
                    // The "list" subtree is serialized back to JSON text and then mapped into the
                    // typed array.
                    array = JsonMapper.ToObject<ParaDataEditorList[]>(jsonData["list"].ToJson());
                    return true;
                }
                catch(Exception) {
                    return false;
                }
            }
            else {
                return false;
            }
        }

        //从unpack中解析experdatas.json
        public bool ParseExperDatas(string unpackPath, out ExperDataModel dataModel) {
            dataModel = null;
            string coursewareDataPath = Path.Combine(unpackPath, "experdatas.json");
            if(!File.Exists(coursewareDataPath)) {
                return false;
            }
            try {
                string assetdataText = File.ReadAllText(coursewareDataPath);
                dataModel = JsonConvert.DeserializeObject<ExperDataModel>(assetdataText);
                return true;
            }
            catch (Exception ex) {
                PlayerLogger.LogWarning("[CourwareParser] load experiment data exception: {0}", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Returns true only when a LabModel was produced. jsonData can be set even when the result
        /// is false, because it is assigned before the version handling and the conversion run.
        /// </summary>
        private bool AnalyzeCoursewareData(string dataFilePath, out JsonData jsonData, out LabModel labModel) {
            jsonData = null;
            labModel = null;
            if(string.IsNullOrEmpty(dataFilePath)) {
                PlayerLogger.LogWarning("[CoursewareParser] courseware data file path is null of empty.");
                return false;
            }

            try {
                string jsonDataStr = FileUtility.ReadAllText(dataFilePath);
                // An empty data file fails without a log entry, unlike an empty path.
                if(string.IsNullOrEmpty(jsonDataStr)) {
                    return false;
                }

                jsonData = JsonMapper.ToObject(jsonDataStr);
        
                string labModelVersion = LabVersion.GetLabVersion(LabVersion.currentLabVersion);
                string labFileVersion;
                // A file with no version key is treated as version 1.0.0, and that value is
                // written into jsonData so the conversion and any later reader see it.
                if(jsonData.ContainsKey("version")) {
                    labFileVersion = (string)jsonData["version"];
                }
                else {
                    labFileVersion = LabVersion.GetLabVersion(ELabVersion.LabVersion_1_0_0);
                    jsonData["version"] = labFileVersion;
                }

                PlayerLogger.Log("labModelVersion ============== " + labModelVersion +"\n" +
                                                   "   labFileVersion ============== " + labFileVersion);

                // Conversion runs only when CompareVersion returns true; otherwise labModel stays
                // null and the method ends with false.
                if(CompatibilityUtility.CompareVersion(labModelVersion, labFileVersion)) {
                    var targetData = CompatibilityUtility.ConvertData(labModelVersion, labFileVersion, jsonData);
                    if(targetData == null) {
                        PlayerLogger.LogWarning("** targetData == null **");
                    }
                    else {
                        // If the converted object is not a LabModel, labModel is null; the method
                        // then ends with false, either directly or through the exception path when
                        // correction runs on it.
                        labModel = targetData as LabModel;

                        // In debug mode the model is left exactly as converted, with no name
                        // correction or merging.
                        if(PlayerCoreEntry.CoursePlayer.PlayerSettings.IsDebugMode == false) {
                            // Correction must come before recombination: trailing digits are
                            // stripped first, so recombination can append fresh numbers without
                            // stacking them, e.g. Beaker1 becomes Beaker and then Beaker2.
                            CorrectEquipData(labModel);//修正不符合要求的数据
                            IVLabCommon vlabCommon = DependencyInjection.Container.Resolve<IVLabCommon>();
                            // Merging and renaming happen only when the resolved application type
                            // is Player.
                            if(vlabCommon.ApplicationType == ApplicationType.Player) {
                                RecombineEquipData(labModel);//替换为重组的数据
                            }
                        }
                    }
                }
            }
            catch (Exception exc) {
                // Any exception, including one from correction or recombination, is logged with
                // its stack trace and turns the result into false.
                PlayerLogger.LogWarning("Fail to Load LabData," + exc.StackTrace);
                return false;
            }
           
            return labModel != null;
        }

        #region CorrectEquipData

        //修正设备数据，config.txt中带阿拉伯数字后缀的名字
        private void CorrectEquipData(LabModel labModel) {
            // Each scene's template list and object list are corrected in place; these lists are
            // assumed to be non-null.
            for(int i = 0; i < labModel.labScenes.Count; i++) {
                List<EquipTemplateData> equipTemplateList = labModel.labScenes[i].equipmentTemplateModel.listEquipTemplateData;
                List<EquipObjectData> equipObjectList = labModel.labScenes[i].equipObjectModel.listEquipObjectData;
                CorrectEquipData(equipTemplateList);
                CorrectEquipData(equipObjectList);
            }
        }

        //修正设备模板原件数据
        private void CorrectEquipData(List<EquipTemplateData> equipList) {
            for(int i = 0; i < equipList.Count; i++) {
                EquipTemplateData equipTemp = equipList[i];
                // A template count of zero is raised to one, so the counts summed when
                // RecombineEquipTemplate merges templates start from at least one per template.
                if(equipTemp.numCount == 0) {
                    equipTemp.numCount = 1;
                }
                CorrectEquipItemData(equipTemp.equipData.itemData);
            }
        }

        //修正设备设备实例数据
        private void CorrectEquipData(List<EquipObjectData> equipList) {
            for(int i = 0; i < equipList.Count; i++) {
                ItemData itemData = equipList[i].equipData.itemData;
                CorrectEquipItemData(itemData);
            }
        }

        //修正设备数据
        private void CorrectEquipItemData(ItemData itemData) {
            // The item's JSON text is parsed, changed and written back as text, since the name
            // lives only inside that string.
            string dataJsonStr = itemData.commonJsonData.jsonData;
            JsonData jsonData = JsonMapper.ToObject(dataJsonStr);
            string objName = jsonData["ObjName"].ToString();
            if(objName.Length == 0) {
                return;
            }
            char endChar = objName[objName.Length - 1];
            // Only one character is removed, so Flask12 becomes Flask1, not Flask. A name of a
            // single digit becomes empty, and an empty name is left unchanged.
            if(char.IsDigit(endChar)) {
                objName = objName.Substring(0, objName.Length - 1);
                jsonData["ObjName"] = objName;
                // The JSON text is rewritten only when the name actually changed.
                itemData.commonJsonData.jsonData = jsonData.ToJson();
            }
        }

        #endregion CorrectEquipData

        #region RecombineEquipData

        //重组设备数据
        private void RecombineEquipData(LabModel labModel) {
            // For each scene the steps run in this order: group and merge templates, rebuild the
            // template list from those groups, add groups for objects that have no equal template,
            // then rename templates and objects by their group position.
            for(int i = 0; i < labModel.labScenes.Count; i++) {
                List<EquipTemplateData> equipTemplateList = labModel.labScenes[i].equipmentTemplateModel.listEquipTemplateData;
                List<EquipObjectData> equipObjectList = labModel.labScenes[i].equipObjectModel.listEquipObjectData;

                //重组设备模板数据
                Dictionary<string, List<EquipTemplateData>> equipTempDic = RecombineEquipTemplate(equipTemplateList);
                // The list is cleared and refilled from the groups, dropping templates that were
                // merged into an earlier equal one. Templates added later by RecombineAllEquipData
                // go only into the dictionary, not into this list, but they still shift the
                // numbering.
                equipTemplateList.Clear();
                foreach(List<EquipTemplateData> tempList in equipTempDic.Values) {
                    equipTemplateList.AddRange(tempList);
                }

                //重组设备实例数据
                RecombineAllEquipData(equipTempDic, equipObjectList);
                //重命名设备模板
                RenameEquipTemplateData(equipTempDic, equipTemplateList);
                //重命名设备实例
                RenameEquipObject(equipTempDic, equipObjectList);
            }
        }

        //获取药的ContainerCode和Code总合
        private static AbstractDrugCfg GetAbstractDrugCfg(EquipData data) {
            // Returns null when there is no data or no JSON text, which makes GetCode fall back to
            // the class name.
            if(data == null
                || data.itemData.commonJsonData == null
                || data.itemData.commonJsonData.jsonData == null) {
                return null;
            }
            return AbstractDrugCfg.ParseFromLuaData(data.itemData.commonJsonData.jsonData);
        }

        private static string GetCode(EquipData data) {
            if(data == null) { return string.Empty; }

            // The drug code takes priority, so different equipment items holding the same drug
            // share a group key.
            AbstractDrugCfg driCfg = GetAbstractDrugCfg(data);
            if(driCfg != null) {
                return driCfg.Code;
            }
            else {
                return data.itemData.classAndABName;
            }
        }

        //重组设备模板
        private Dictionary<string, List<EquipTemplateData>> RecombineEquipTemplate(List<EquipTemplateData> equipTempList) {
            // Templates are grouped by code, and an equal template is folded into the first one
            // found. Example: three templates of code A, where the first two are equal with counts
            // 2 and 3 and the third differs, give group A = [first with count 5, third].
            Dictionary<string, List<EquipTemplateData>> equipTempDic = new Dictionary<string, List<EquipTemplateData>>();
            for(int i = 0; i < equipTempList.Count; i++) {
                EquipTemplateData newtemp = equipTempList[i];

                string codeStr = GetCode(newtemp.equipData);
                if(equipTempDic.ContainsKey(codeStr)) {
                    List<EquipTemplateData> oldtemplist = equipTempDic[codeStr];
                    EquipTemplateData sametemp = null;
                    foreach(EquipTemplateData tmp in oldtemplist) {
                        if(CheckEquipDataSame(newtemp.equipData, tmp.equipData)) {
                            sametemp = tmp;
                            break;
                        }
                    }
                    if(sametemp == null) {
                        equipTempDic[codeStr].Add(newtemp);
                    }
                    else {
                        // The merged template is unlimited if either template was, and its count
                        // is the sum of both counts.
                        sametemp.isNotLimit = (sametemp.isNotLimit || newtemp.isNotLimit);
                        sametemp.numCount += newtemp.numCount;
                    }
                }
                else {
                    equipTempDic.Add(codeStr, new List<EquipTemplateData> { newtemp });
                }
            }

            return equipTempDic;
        }

       
        //重组设备实例数据
        private void RecombineAllEquipData(Dictionary<string, List<EquipTemplateData>> equipTempDic, List<EquipObjectData> equipObjList) {
            // An object with no equal template in its code group gets a new template that holds
            // only its equipData. A second equal object then matches that new template, so only
            // one is added.
            for(int i = 0; i < equipObjList.Count; i++) {
                EquipObjectData newEquip = equipObjList[i];
                string codeStr = GetCode(newEquip.equipData);
                if(equipTempDic.ContainsKey(codeStr)) {
                    List<EquipTemplateData> templist = equipTempDic[codeStr];
                    bool isExsit = false;
                    foreach(EquipTemplateData tmp in templist) {
                        if(CheckEquipDataSame(newEquip.equipData, tmp.equipData)) {
                            isExsit = true;
                            break;
                        }
                    }
                    if(isExsit == false) {
                        EquipTemplateData Newtemp = new EquipTemplateData {
                            equipData = newEquip.equipData
                        };
                        equipTempDic[codeStr].Add(Newtemp);
                    }
                }
                else {
                    EquipTemplateData Newtemp = new EquipTemplateData() {
                        equipData = newEquip.equipData
                    };
                    equipTempDic.Add(codeStr, new List<EquipTemplateData> { Newtemp });
                }
            }
        }

        //重命名设备模板原件（因为合并了相同的设备）
        private void RenameEquipTemplateData(Dictionary<string, List<EquipTemplateData>> equipDic, List<EquipTemplateData> equipTempList) {
            // Template and object renaming share RenameEquipData, so a template and the objects
            // equal to it get the same number.
            for(int i = 0; i < equipTempList.Count; i++) {
                RenameEquipData(equipDic, equipTempList[i].equipData);
            }
        }

        //重命名设备实例（因为合并了相同的设备）
        private void RenameEquipObject(Dictionary<string, List<EquipTemplateData>> equipDic, List<EquipObjectData> equipObjList) {
            for(int i = 0; i < equipObjList.Count; i++) {
                RenameEquipData(equipDic, equipObjList[i].equipData);
            }
        }

        /// <summary>
        /// A code with a single variant keeps its name; otherwise the item gets its one-based
        /// position among the equal-code variants. Example: for a group of three, an item equal to
        /// the third gets suffix 3.
        /// </summary>
        private void RenameEquipData(Dictionary<string, List<EquipTemplateData>> equipDic, EquipData equipData) {
            string codeStr = GetCode(equipData);
            if(!equipDic.ContainsKey(codeStr)) { return; }

            List<EquipTemplateData> tmpList = equipDic[codeStr];
            if(tmpList.Count <= 1) { return; }

            // If nothing in the group is equal to the item, index stays 0, so it is numbered 1.
            int index = 0;
            foreach(EquipTemplateData tmp in tmpList) {
                if(CheckEquipDataSame(equipData, tmp.equipData)) {
                    index = tmpList.IndexOf(tmp);
                    break;
                }
            }
            if(index < 0) { return; }

            RenameEquipItem(equipData.itemData, index + 1);//先用index + 1 (暂时逻辑)
        }

        /// <summary>
        /// The number is appended to the current ObjName as text, e.g. Beaker with 2 becomes
        /// Beaker2.
        /// </summary>
        private void RenameEquipItem(ItemData itemData, int number) {
            string dataJsonStr = itemData.commonJsonData.jsonData;
            JsonData jsonData = JsonMapper.ToObject(dataJsonStr);
            string objName = jsonData["ObjName"].ToString();
            jsonData["ObjName"] = objName + number;
            itemData.commonJsonData.jsonData = jsonData.ToJson();
        }
        #endregion RecombineEquipData

        #region CheckEquipData
        /// <summary>
        /// Two items are equal when the same reference is passed, or when all of these match: code,
        /// drug data, objectData (ignoring GUID-like strings), and the IsShow and IsEditor settings
        /// for each objectData key. Any exception makes them unequal.
        /// </summary>
        public bool CheckEquipDataSame(EquipData equipA, EquipData equipB) {
            if(equipA == equipB) { return true; }
            if(equipA == null || equipB == null) { return false; }

            try {
                if(GetCode(equipA) != GetCode(equipB)) { return false; }
                string code = GetCode(equipA);
                // Items with the EleLine code are treated as equal as soon as their codes match,
                // and no further checks run.
                if(code == "EleLine") {
                    return true;//跳过
                }
                AbstractDrugCfg[] drugA = GetDrugData(equipA);
                AbstractDrugCfg[] drugB = GetDrugData(equipB);
                // Drug arrays may be null when an item has no DrugData; comparing them is left to
                // AbstractDrugCfg.IsSame.
                if(!AbstractDrugCfg.IsSame(drugA, drugB)) {
                    return false;
                }

                string jsonA = equipA.itemData.commonJsonData.jsonData;
                JsonData jsonDataA = JsonMapper.ToObject(jsonA);
                JsonData equipDataA = null;
                if(jsonDataA["LuaData"].ContainsKey("objectData")) {
                    equipDataA = jsonDataA["LuaData"]["objectData"];
                }

                string jsonB = equipB.itemData.commonJsonData.jsonData;
                JsonData jsonDataB = JsonMapper.ToObject(jsonB);
                JsonData equipDataB = null;
                if(jsonDataB["LuaData"].ContainsKey("objectData")) {
                    equipDataB = jsonDataB["LuaData"]["objectData"];
                }
                // A missing objectData is passed on as null, so two items that both lack it, or
                // both have it empty, pass this check.
                if(!CheckJsonData(equipDataA, equipDataB)) {
                    return false;
                }
                if(equipDataA != null && equipDataB != null) {
                    if(equipDataA != null && equipDataA.Count > 0) {//编辑功能代码从这开始
                        if(equipDataA.Keys != null) {
                            // The keys come from A only; since CheckJsonData has already required
                            // both objects to have the same keys, they also cover B.
                            foreach(var key in equipDataA.Keys) {
                                // The settings are looked up by each item's GUID, so equal-looking
                                // items still differ when their per-instance display or edit flags
                                // differ.
                                string valueA = ParaDataEditorManager.Instance.GetValue(equipA.GUID, key, "IsShow");
                                string valueB = ParaDataEditorManager.Instance.GetValue(equipB.GUID, key, "IsShow");
                                if(!valueA.Equals(valueB)) {
                                    return false;
                                }
                                valueA = ParaDataEditorManager.Instance.GetValue(equipA.GUID, key, "IsEditor");
                                valueB = ParaDataEditorManager.Instance.GetValue(equipB.GUID, key, "IsEditor");
                                if(!valueA.Equals(valueB))
                                    return false;
                            }
                        }
                    }
                }
                return true;
            }
            catch(Exception exc) {
                PlayerLogger.LogWarning("[CoursewareParser] CheckEquipDataSame exception: {0}", exc.Message);
                return false;
            }
        }

        /// <summary>
        /// Only two CourseEquipDataV20 instances are compared, through their source data. Any other
        /// pair of distinct non-null items counts as different.
        /// </summary>
        public bool CheckEquipDataSame(CourseEquipData equipA, CourseEquipData equipB) {
            if(equipA == equipB) { return true; }
            if(equipA == null || equipB == null) { return false; }

            if(equipA is CourseEquipDataV20 && equipB is CourseEquipDataV20) {
                CourseEquipDataV20 tempA = equipA as CourseEquipDataV20;
                CourseEquipDataV20 tempB = equipB as CourseEquipDataV20;
                return CheckEquipDataSame(tempA.SrcData, tempB.SrcData);
            }

            return false;
        }

        //获取药剂数据
        private AbstractDrugCfg[] GetDrugData(EquipData equipData) {
            AbstractDrugCfg[] resultOut = null;
            try {
                string jsonA = equipData.itemData.commonJsonData.jsonData;
                JsonData jsonDataA = JsonMapper.ToObject(jsonA);
                if(jsonDataA["LuaData"].ContainsKey("DrugData")) {
                    JsonData jsonDataObjectA = jsonDataA["LuaData"]["DrugData"];
                    if(jsonDataObjectA.IsArray) {
                        resultOut = new AbstractDrugCfg[jsonDataObjectA.Count];
                        for(int i = 0; i < jsonDataObjectA.Count; i++) {
                            JsonData DrugData = jsonDataObjectA[i];//直接JsonData.ToString,未按格式来，得到的字符串格式不对
                            var result = AbstractDrugCfg.Parse(DrugData);
                            resultOut[i] = result;
                        }
                    }
                    else if(jsonDataObjectA.IsString) {
                        var result = AbstractDrugCfg.Parse(jsonDataObjectA.AsString);
                        resultOut = new AbstractDrugCfg[1];
                        resultOut[0] = result;
                    }
                    else if(jsonDataObjectA.IsObject) {
                        var result = AbstractDrugCfg.Parse(jsonDataObjectA);
                        resultOut = new AbstractDrugCfg[1];
                        resultOut[0] = result;
                    }
                    else {
                        PlayerLogger.LogWarning("[NDLab] unknown drug data: {0}", jsonDataObjectA.ToJson());
                    }
                }
            }
            catch(Exception exc) {
                PlayerLogger.LogWarning("catched exception *** " + exc);
            }

            return resultOut;
        }

        //获取设备原件数据
        private List<string> GetEquipTemplateDataValueParasKey(EquipData equipData) {
            List<string> resultOut = new List<string>();
            string classAndABName = equipData.itemData.classAndABName;

            AbstractEquipmentMetaData metaData = VLabResourceCenter.Instance.GetEquipmentMetaDataByCode(classAndABName);
            if(metaData == null) {
                PlayerLogger.LogWarning("[NDLab] GetEquipTemplateDataValueParasKey: can not find local equipment files of {0}", classAndABName);
                return resultOut;
            }
            string path = metaData.MenuJsonPath;
            // Doubled slashes in the metadata path are collapsed before the existence check.
            path = path.Replace("//", "/");
            if(!File.Exists(path)) {
                PlayerLogger.LogWarning("file is not exist ***" + path);
                return resultOut;
            }
            try {
                string fileText = File.ReadAllText(path);
                JsonData jsonData = JsonMapper.ToObject(fileText);
                if(jsonData.ContainsKey("ValueParas") && jsonData["ValueParas"].IsArray) {
                    JsonData jsonDataTemp = jsonData["ValueParas"];
                    for(int i = 0; i < jsonDataTemp.Count; i++) {
                        if(jsonDataTemp[i].ContainsKey("ParaKey")) {
                            resultOut.Add(jsonDataTemp[i]["ParaKey"].ToString());
                        }
                    }
                }
                if(jsonData.ContainsKey("OperateParas") && jsonData["OperateParas"].IsArray) {
                    JsonData jsonDataTemp = jsonData["OperateParas"];
                    for(int i = 0; i < jsonDataTemp.Count; i++) {
                        if(jsonDataTemp[i].ContainsKey("ParaKey")) {
                            resultOut.Add(jsonDataTemp[i]["ParaKey"].ToString());
                        }
                    }
                }
            }
            catch(Exception exc) {
                PlayerLogger.LogWarning("get json error**" + exc.ToString());
            }
            return resultOut;
        }
        //是否相同
        private bool CheckJsonData(JsonData A, JsonData B) {
            //增加：都为空是true 有为空是fasle
            if(IsNullJsonData(A) && IsNullJsonData(B)) {
                return true;
            }
            else if(IsNullJsonData(A)) {
                return false;
            }
            else if(IsNullJsonData(B)) {
                return false;
            }
            if(A.Count != B.Count) {
                return false;
            }
            foreach(string keya in A.Keys) {
                JsonData aj = A[keya];
                bool containKey = B.ContainsKey(keya);
                if(!containKey) {
                    return false;
                }
                JsonData bj = B[keya];
                // Only A's value is tested. When it is a string shaped like a GUID, the key is
                // skipped, so per-instance identifiers do not make otherwise equal items differ.
                if(aj.GetJsonType() == JsonType.String) {
                    if(IsGuid(aj.ToString())) {
                        continue;
                    }
                }
                // Nested objects are compared recursively. Every pair, nested or not, must also
                // have the same ToString text to pass.
                if(aj.GetJsonType() == JsonType.Object && bj.GetJsonType() == JsonType.Object) {
                    if(!CheckJsonData(aj, bj)) {
                        return false;
                    }
                }
                if(aj.ToString() != bj.ToString()) {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// /是否Guid
        /// </summary>
        /// <param name="strSrc"></param>
        /// <returns></returns>
        private bool IsGuid(string strSrc) {
            // Matches only uppercase hexadecimal digits in 8-4-4-4-12 groups with hyphens;
            // lowercase or brace-wrapped forms do not match. A new Regex is built on every call.
            var guidRegEx = new Regex("^[A-F0-9]{8}(-[A-F0-9]{4}){3}-[A-F0-9]{12}$", RegexOptions.Compiled);
            return guidRegEx.IsMatch(strSrc);
        }
        /// <summary>
        /// 否为空的JsonData
        /// </summary>
        /// <param name="jsonData"></param>
        /// <returns></returns>
        private bool IsNullJsonData(JsonData jsonData) {
            // Null data and data with no elements are both treated as empty.
            if(jsonData == null) {
                return true;
            }
            if(jsonData.Count < 1) {
                return true;
            }
            return false;
        }

        #endregion CheckEquipData

        /// <summary>
        /// Adds the equipment code, the drug code, the container code and each dependent code, then
        /// recurses into slave items. A code already present is not added again, so the first type
        /// recorded for it is kept.
        /// </summary>
        private void FindEquipResRecursive(CourseEquipData equipData, Dictionary<string, LabResource> resDict) {
            if(equipData == null) { return; }

            // 1. 设备原件资源
            if(IsValidCode(equipData.EquipCode) && !resDict.ContainsKey(equipData.EquipCode)) {
                resDict.Add(equipData.EquipCode, new LabResource {
                    ResType = LabResourceType.Equipment, ResCode = equipData.EquipCode
                });
            }

            // 2. 药剂的容器和关联资源
            AbstractDrugCfg drugCfg = equipData.DrugCfg;
            // Only the drug code is recorded as a Drug; container and dependent codes are recorded
            // as Equipment.
            if(drugCfg != null) {
                // 2.1 药剂
                if(IsValidCode(drugCfg.Code) && !resDict.ContainsKey(drugCfg.Code)) {
                    resDict.Add(drugCfg.Code, new LabResource {
                        ResType = LabResourceType.Drug, ResCode = drugCfg.Code
                    });
                }
                // 2.2 容器
                if(IsValidCode(drugCfg.ContainerCode) && !resDict.ContainsKey(drugCfg.ContainerCode)) {
                    resDict.Add(drugCfg.ContainerCode, new LabResource {
                        ResType = LabResourceType.Equipment, ResCode = drugCfg.ContainerCode
                    });
                }
                // 2.3 关联资源
                if(drugCfg.DependentCodes != null) {
                    foreach(string code in drugCfg.DependentCodes) {
                        if(IsValidCode(code) && !resDict.ContainsKey(code)) {
                            resDict.Add(code, new LabResource {
                                ResType = LabResourceType.Equipment, ResCode = code
                            });
                        }
                    }
                }
            }

            // 3. 子设备
            if(equipData.Slaves != null) {
                foreach(CourseEquipData slave in equipData.Slaves) {
                    FindEquipResRecursive(slave, resDict);
                }
            }
        }
        private bool IsValidCode(string code) {
            // Null, empty, "0" and "null" are all treated as no code, so none of them ever becomes
            // a resource entry.
            if(string.IsNullOrEmpty(code) || code == "0" || code == "null") {
                return false;
            }
            return true;
        }
    }
}

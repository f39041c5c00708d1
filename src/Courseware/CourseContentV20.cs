/*
 * Holds the 2.0 courseware data model and rebuilds from it a settings node, a resource node and
 * one scene object per scene entry, with the first scene as current. Every load path (SetData,
 * Create, Clear, ClearNoSetting) goes through ApplyLabModel, which fills in missing sub-objects
 * and subscribes each node's state callback to OnNodeStateChanged. Those callbacks, plus the
 * settings' change and reset callbacks, are relayed to listeners added by RegisterStateChange, but
 * are dropped while isApplying is true. Initialize must run first, because settings is only
 * created there and every load path dereferences it. A JSON snapshot of the settings is kept for
 * RecoverLastSettings.
 */
using System;
using System.Collections.Generic;
using LabModel_2_0_0;
using LitJson;
using RalvoRo.PlayerCore.Player;
using RalvoRo.PlayerCore.RedSys;

namespace RalvoRo.PlayerCore.Courseware
{
    /// <summary>
    /// 2.0课件内容：设置、资源、场景（main.ndlab 的数据）
    /// 汇总设置、资源、场景各节点的状态通知，作为一个状态节点通知所属的课件模型
    /// </summary>
    internal class CourseContentV20 : CourseContent, IRedStateNode
    {
        /// <summary>
        /// Starts as an empty model so Initialize can bind settings and resources before any
        /// courseware is loaded; ApplyLabModel later replaces it with the model it is given.
        /// </summary>
        private LabModel labModel = new LabModel();
        /// <summary>
        /// Raw JSON of the loaded file; null after Create or ClearNoSetting, or after SetData is
        /// given a null labJD.
        /// </summary>
        private JsonData srcJsonData;
        private string labFileVersion = string.Empty;
        /// <summary>
        /// Leading number of labFileVersion as parsed by ParseMajorVersion, for example 2 for
        /// "2.0.0".
        /// </summary>
        private int majorVersion;

        /// <summary>
        /// Created once in Initialize and never replaced; later loads only rebind its data.
        /// </summary>
        private CourseSettingV20 settings;
        private CourseResourceV20 resource;
        /// <summary>
        /// Rebuilt by ApplyLabModel in the order of labModel.labScenes, with null entries skipped;
        /// ToJson writes these scenes back in the same order.
        /// </summary>
        private readonly List<CourseSceneV20> scenes = new List<CourseSceneV20>();
        private CourseSceneV20 curScene;
        /// <summary>
        /// Kept apart from scenes: it is not subscribed for state notifications and ToJson does not
        /// write it.
        /// </summary>
        private CourseSceneV20 combinationScene;

        /// <summary>
        /// 加载（或保存）时的设置，用于 RecoverLastSettings
        /// </summary>
        private string lastSettingsJson;

        /// <summary>
        /// 正在写入数据，此时各节点的通知不算作修改
        /// </summary>
        private bool isApplying;

        /// <summary>
        /// Records every scene part subscribed through RegisterSceneNode, so ClearScenes can
        /// unsubscribe exactly those; the settings and resource nodes are not in this list.
        /// </summary>
        private readonly List<IRedStateNode> sceneNodes = new List<IRedStateNode>();
        /// <summary>
        /// Multicast delegate; a callback added twice is invoked twice per notification.
        /// </summary>
        private Action<bool> stateChangeAction;

        public CourseContentV20()
        {
        }

        /// <summary>
        /// 创建设置与资源节点，并注册它们的状态通知
        /// </summary>
        public void Initialize()
        {
            // CourseSettingV20 的构造会写入全局缩放比例（GameObjScale），这里保持当前值不变
            var gameScale = GameObjScale.GameScale;
            // Set before the nodes exist, so any notification raised while they are built and
            // bound is dropped by the handlers instead of reaching listeners.
            isApplying = true;
            try
            {
                settings = new CourseSettingV20();
                settings.SettingChanged += OnSettingChanged;
                settings.RegisterStateChange(OnSettingsReset);
                // RegisterNode skips any part that is not an IRedStateNode, so such a part never
                // reports dirty state.
                RegisterNode(settings.Common, OnNodeStateChanged);
                RegisterNode(settings.Circuit, OnNodeStateChanged);
                RegisterNode(settings.Optics, OnNodeStateChanged);
                RegisterNode(settings.Mechanics, OnNodeStateChanged);
                RegisterNode(settings.Chemistry, OnNodeStateChanged);
                RegisterNode(settings.Magnetism, OnNodeStateChanged);
                RegisterNode(settings.Time, OnNodeStateChanged);

                // Normalizing must come before settings.SetData, so that every nested setting
                // object it binds is non-null.
                NormalizeSettingModel(labModel);
                settings.SetData(labModel.settingModel);
                SetResource(labModel);
                // Initial snapshot, so RecoverLastSettings has defaults to return to before any
                // courseware is loaded.
                lastSettingsJson = JsonMapper.ToJson(labModel.settingModel);
            }
            finally
            {
                isApplying = false;
                // Restored in finally, so the global scale is unchanged even if construction
                // throws.
                GameObjScale.GameScale = gameScale;
            }
        }

        /// <summary>
        /// 设置课件内容数据
        /// </summary>
        /// <param name="labJD">main.ndlab 的原始数据，可为null</param>
        /// <param name="labModel">main.ndlab 的数据模型，可为null（为null时为空白课件）</param>
        /// <param name="applySettings">是否把设置应用到播放器（全局缩放比例）；只解析内容时为false</param>
        public void SetData(JsonData labJD, LabModel labModel, bool applySettings)
        {
            // A null model becomes a blank courseware with one empty scene; a non-null labJD can
            // still supply the version.
            if (labModel == null)
            {
                PlayerLogger.LogWarning("[CourseContentV20] courseware data is null, use a blank courseware.");
                labModel = CreateBlankLabModel();
            }

            srcJsonData = labJD;
            // Version is taken from labJD first, then from the model, then from the current
            // version; see ReadVersion.
            labFileVersion = ReadVersion(labJD, labModel);
            majorVersion = ParseMajorVersion(labFileVersion);

            // Captured before ApplyLabModel, so whatever scale it leaves in GameObjScale.GameScale
            // can be undone when the content is only being parsed.
            var gameScale = GameObjScale.GameScale;
            ApplyLabModel(labModel);
            if (!applySettings)
            {
                GameObjScale.GameScale = gameScale;
            }
            // Uses this.labModel because the parameter shadows the field; after ApplyLabModel the
            // field is that same object, now normalized.
            lastSettingsJson = JsonMapper.ToJson(this.labModel.settingModel);
        }

        #region Properties

        public override CourseSetting Settings
        {
            get { return settings; }
        }

        public override CourseScene CurScene
        {
            get { return curScene; }
        }

        public override CourseScene CombinationScene
        {
            get { return combinationScene; }
        }

        public override CourseResource Resource
        {
            get { return resource; }
        }

        public override string LabFileVersion
        {
            get { return labFileVersion; }
        }

        public override int MajorVersion
        {
            get { return majorVersion; }
        }

        /// <summary>
        /// 所有场景
        /// </summary>
        public IEnumerable<CourseScene> Scenes
        {
            // Returns a new list on each call, so callers cannot change the internal list, though
            // the scene objects themselves are shared.
            get { return new List<CourseScene>(scenes); }
        }

        /// <summary>
        /// main.ndlab 的原始数据（1.0课件从中读取旧数据）
        /// </summary>
        public JsonData SrcJsonData
        {
            get { return srcJsonData; }
        }

        #endregion

        #region CourseContent

        public override void SwitchFirstScene()
        {
            // Null when there are no scenes.
            curScene = scenes.Count > 0 ? scenes[0] : null;
        }

        /// <summary>
        /// 清除设置以外的内容：只保留一个空白场景，资源清空
        /// </summary>
        public override void ClearNoSetting()
        {
            // The blank model takes the current settingModel by reference, so the settings survive
            // while scenes and resources come from the blank model.
            var blankModel = CreateBlankLabModel();
            blankModel.settingModel = labModel.settingModel;
            srcJsonData = null;
            labFileVersion = blankModel.version;
            majorVersion = ParseMajorVersion(labFileVersion);
            ApplyLabModel(blankModel);
            // ApplyLabModel suppressed every node notification, so the change is reported here
            // once.
            InvokeStateChange(true);
        }

        /// <summary>
        /// 恢复默认设置
        /// </summary>
        public override void ResetSettings()
        {
            // The notification that Reset raises is handled by OnSettingsReset, which rebinds
            // labModel to fresh settings data and informs listeners.
            settings.Reset();
        }

        /// <summary>
        /// 恢复为加载（或上次保存）时的设置
        /// </summary>
        public override void RecoverLastSettings()
        {
            SettingModel settingModel = null;
            if (!string.IsNullOrEmpty(lastSettingsJson))
            {
                // The snapshot is parsed afresh on each call, so the recovered model is never an
                // object the live settings already use.
                settingModel = JsonMapper.ToObject<SettingModel>(lastSettingsJson);
            }
            if (settingModel == null)
            {
                // A missing snapshot, or one that parses to null, falls back to a default
                // SettingModel.
                settingModel = new SettingModel();
            }

            labModel.settingModel = settingModel;
            // Fills in nested setting objects that the JSON lacked before they are bound.
            NormalizeSettingModel(labModel);
            settings.SetData(labModel.settingModel);
            InvokeStateChange(true);
        }

        public override void CreateCombinationScece()
        {
            // Any previous combination scene is dropped before a new one is made.
            DestoryCombinationScence();
            // Built from a blank scene with ID 0 and never added to scenes.
            combinationScene = new CombinationSceneV20(CreateBlankSceneModel());
        }

        public override void DestoryCombinationScence()
        {
            combinationScene = null;
        }

        /// <summary>
        /// 组合场景的器材数据（CombinaTransformModelInstance）
        /// </summary>
        public override string GetCombinationJson()
        {
            if (combinationScene == null)
            {
                // Empty string, not null, when no combination scene exists.
                return string.Empty;
            }

            // Packed before SrcData is read; its template and object models are then serialized
            // together as one combination object.
            combinationScene.PackCombination();
            var combination = new CombinaTransformModelInstance();
            combination.equipmentTemplateModelInstance = combinationScene.SrcData.equipmentTemplateModel;
            combination.equipObjectModelInstance = combinationScene.SrcData.equipObjectModel;
            return JsonMapper.ToJson(combination);
        }

        /// <summary>
        /// 课件数据（main.ndlab）的JSON，按保存版本写出
        /// </summary>
        public override string ToJson()
        {
            // Stamps the save version on the model on every call; labFileVersion and majorVersion
            // keep the loaded values.
            labModel.version = LabVersion.GetLabVersion(LabVersion.saveLabVersion);
            var sceneModels = new List<SceneModel>();
            // The scene list is rebuilt from the live scenes, so the written JSON follows their
            // current order and count; the combination scene is not included.
            foreach (var scene in scenes)
            {
                sceneModels.Add(scene.SrcData);
            }
            labModel.labScenes = sceneModels;
            return JsonMapper.ToJson(labModel);
        }

        /// <summary>
        /// 创建空白课件：一个空场景，默认设置
        /// </summary>
        internal override void Create()
        {
            srcJsonData = null;
            // Unlike Clear, Create raises no state notification and leaves the combination scene
            // untouched.
            labFileVersion = LabVersion.GetLabVersion(LabVersion.saveLabVersion);
            majorVersion = ParseMajorVersion(labFileVersion);
            ApplyLabModel(CreateBlankLabModel());
            // The snapshot of the default settings becomes the target of RecoverLastSettings.
            lastSettingsJson = JsonMapper.ToJson(labModel.settingModel);
        }

        internal override void Refresh()
        {
            // Only the regular scenes are refreshed; the combination scene is skipped.
            foreach (var scene in scenes)
            {
                scene.Refresh();
            }
        }

        internal override void Pack()
        {
            // Same set of scenes as Refresh; the combination scene is packed only by
            // GetCombinationJson.
            foreach (var scene in scenes)
            {
                scene.Pack();
            }
        }

        /// <summary>
        /// 清除全部内容（含设置），成为空白课件
        /// </summary>
        internal override void Clear()
        {
            // Unlike ClearNoSetting, this also replaces the settings with defaults, and Create
            // resets lastSettingsJson.
            DestoryCombinationScence();
            Create();
            InvokeStateChange(true);
        }

        #endregion

        /// <summary>
        /// 保存后记录当前设置，作为 RecoverLastSettings 恢复的设置
        /// </summary>
        internal void RecordSettings()
        {
            lastSettingsJson = JsonMapper.ToJson(labModel.settingModel);
        }

        #region IRedStateNode

        public void RegisterStateChange(Action<bool> action)
        {
            stateChangeAction += action;
        }

        public void UnRegisterStateChange(Action<bool> action)
        {
            stateChangeAction -= action;
        }

        public void NotifyStateChanged(bool isRed)
        {
        }

        protected void InvokeStateChange(bool isDirty = true)
        {
            if (stateChangeAction != null)
            {
                stateChangeAction(isDirty);
            }
        }

        #endregion

        #region private

        /// <summary>
        /// 用课件数据重建设置、资源与场景；第一个场景为当前场景
        /// </summary>
        private void ApplyLabModel(LabModel model)
        {
            // Stays true for the whole rebuild, so binding settings, resources and scenes raises
            // no dirty state; the finally block clears it even on failure.
            isApplying = true;
            try
            {
                // Scenes are cleared first, so the old scene parts are unsubscribed before their
                // data is replaced.
                ClearScenes();
                // The given model is stored and then normalized in place, so the caller's object
                // is changed.
                labModel = model;
                NormalizeSettingModel(labModel);
                settings.SetData(labModel.settingModel);
                SetResource(labModel);

                if (labModel.labScenes == null)
                {
                    // A missing scene list becomes an empty one, which leaves no scenes and a null
                    // current scene.
                    labModel.labScenes = new List<SceneModel>();
                }
                foreach (var sceneModel in labModel.labScenes)
                {
                    if (sceneModel == null)
                    {
                        continue;
                    }
                    NormalizeSceneModel(sceneModel);

                    // 先加入场景列表并设为当前场景，SetData 时会读取当前场景（1.0课件的授课信息）
                    var scene = new CourseSceneV20();
                    scenes.Add(scene);
                    if (curScene == null)
                    {
                        // ClearScenes left curScene null, so only the first non-null scene entry
                        // becomes current.
                        curScene = scene;
                    }
                    scene.SetData(sceneModel);
                    // Subscribed only after SetData has bound the scene's data.
                    RegisterScene(scene);
                }
            }
            finally
            {
                isApplying = false;
            }
        }

        private void SetResource(LabModel model)
        {
            if (resource != null)
            {
                // The old resource node is unsubscribed, so a node that has been replaced no
                // longer reaches listeners.
                resource.UnRegisterStateChange(OnNodeStateChanged);
            }
            // Missing resource containers become empty dictionaries before the node is built over
            // them.
            if (model.resModel == null)
            {
                model.resModel = new ResModel();
            }
            if (model.resModel.externalRes == null)
            {
                model.resModel.externalRes = new Dictionary<string, string>();
            }
            if (model.resModel.internalRes == null)
            {
                model.resModel.internalRes = new Dictionary<string, string>();
            }
            resource = new CourseResourceV20(model.resModel);
            resource.RegisterStateChange(OnNodeStateChanged);
        }

        private void RegisterScene(CourseSceneV20 scene)
        {
            RegisterSceneNode(scene);
            // A part that does not implement IRedStateNode casts to null and is skipped by
            // RegisterSceneNode.
            RegisterSceneNode(scene.EquipTemplateList as IRedStateNode);
            RegisterSceneNode(scene.EquipObjectList as IRedStateNode);
            RegisterSceneNode(scene.CameraSetting as IRedStateNode);
            RegisterSceneNode(scene.StepModel as IRedStateNode);
            RegisterSceneNode(scene.TeachInfoModel as IRedStateNode);
        }

        private void RegisterSceneNode(IRedStateNode node)
        {
            if (node == null)
            {
                return;
            }
            node.RegisterStateChange(OnNodeStateChanged);
            sceneNodes.Add(node);
        }

        private void ClearScenes()
        {
            foreach (var node in sceneNodes)
            {
                // Unsubscribes before clearing, so discarded scene parts cannot notify this
                // content later.
                node.UnRegisterStateChange(OnNodeStateChanged);
            }
            sceneNodes.Clear();
            scenes.Clear();
            curScene = null;
        }

        private static void RegisterNode(object node, Action<bool> action)
        {
            var stateNode = node as IRedStateNode;
            if (stateNode != null)
            {
                stateNode.RegisterStateChange(action);
            }
        }

        private void OnNodeStateChanged(bool isDirty)
        {
            // Notifications raised while data is being written are not edits, so they are dropped.
            if (isApplying)
            {
                return;
            }
            InvokeStateChange(isDirty);
        }

        /// <summary>
        /// settingName is not used; any setting change marks the content dirty.
        /// </summary>
        private void OnSettingChanged(string settingName)
        {
            if (isApplying)
            {
                return;
            }
            InvokeStateChange(true);
        }

        /// <summary>
        /// CourseSettingV20 只在 Reset 时通知自身的状态：Reset 让各设置节点改用新建的默认数据，
        /// 这里让课件数据重新指向设置节点正在使用的数据
        /// </summary>
        private void OnSettingsReset(bool isDirty)
        {
            // Ignored while applying; together with the flag set below, this stops the rebind from
            // re-entering this handler.
            if (isApplying)
            {
                return;
            }
            isApplying = true;
            try
            {
                // A fresh SettingModel is bound, so labModel and the settings nodes share one
                // object and ToJson writes the reset values.
                labModel.settingModel = new SettingModel();
                settings.SetData(labModel.settingModel);
            }
            finally
            {
                isApplying = false;
            }
            InvokeStateChange(isDirty);
        }

        private static LabModel CreateBlankLabModel()
        {
            var model = new LabModel();
            // Blank models carry the save version; a new LabModel must already hold a labScenes
            // list, because Add is called on it.
            model.version = LabVersion.GetLabVersion(LabVersion.saveLabVersion);
            model.labScenes.Add(CreateBlankSceneModel());
            return model;
        }

        private static SceneModel CreateBlankSceneModel()
        {
            var sceneModel = new SceneModel();
            sceneModel.ID = 0;
            return sceneModel;
        }

        private static void NormalizeSettingModel(LabModel model)
        {
            // Creates each nested setting object that is missing, parents before children: for
            // example, a null dynamicsSetting is created before its trajactoryData is checked.
            if (model.settingModel == null)
            {
                model.settingModel = new SettingModel();
            }
            var sm = model.settingModel;
            if (sm.commonSetting == null)
                sm.commonSetting = new CommonSettingData();
            if (sm.circuitSetting == null)
                sm.circuitSetting = new CircuitSettingData();
            if (sm.opticsSetting == null)
                sm.opticsSetting = new OpticsSettingData();
            if (sm.dynamicsSetting == null)
                sm.dynamicsSetting = new MechanicsSettingData();
            if (sm.dynamicsSetting.trajactoryData == null)
                sm.dynamicsSetting.trajactoryData = new TrajactoryData();
            if (sm.chemistrySettingData == null)
                sm.chemistrySettingData = new ChemistrySettingData();
            if (sm.chemistrySettingData.ChemContainerSetting == null)
                sm.chemistrySettingData.ChemContainerSetting = new ChemContainerSettingData();
            if (sm.chemistrySettingData.ChemContainerSetting.ContainerSettings == null)
                sm.chemistrySettingData.ChemContainerSetting.ContainerSettings = new List<ChemContainerSettingItem>();
            if (sm.electromagnetismSetting == null)
                sm.electromagnetismSetting = new ElectromagnetismSettingData();
            if (sm.timeControlSetting == null)
                sm.timeControlSetting = new TimeControlSettingData();
            if (sm.timeControlSetting.stateData == null)
                sm.timeControlSetting.stateData = new TimeControlStateData();
            if (sm.timeControlSetting.stateData.point == null)
                sm.timeControlSetting.stateData.point = new TimeControlPoint();
        }

        /// <summary>
        /// Gives a scene model non-null camera, step, teaching info, template and object parts,
        /// with empty template and object lists, before a scene binds it.
        /// </summary>
        private static void NormalizeSceneModel(SceneModel sceneModel)
        {
            if (sceneModel.cameraModel == null)
                sceneModel.cameraModel = new CameraModel();
            if (sceneModel.stepsDataModel == null)
                sceneModel.stepsDataModel = new StepsDataModel();
            if (sceneModel.teachInfoModel == null)
                sceneModel.teachInfoModel = new TeachInfoModel();
            if (sceneModel.equipmentTemplateModel == null)
                sceneModel.equipmentTemplateModel = new EquipmentTemplateModel();
            if (sceneModel.equipmentTemplateModel.listEquipTemplateData == null)
                sceneModel.equipmentTemplateModel.listEquipTemplateData = new List<EquipTemplateData>();
            if (sceneModel.equipObjectModel == null)
                sceneModel.equipObjectModel = new EquipObjectModel();
            if (sceneModel.equipObjectModel.listEquipObjectData == null)
                sceneModel.equipObjectModel.listEquipObjectData = new List<EquipObjectData>();
        }

        /// <summary>
        /// 课件文件的版本：原始数据的 version 字段（解析时缺省为1.0.0），否则为数据模型的版本
        /// </summary>
        private static string ReadVersion(JsonData labJD, LabModel model)
        {
            // The version field is used only when labJD is a JSON object whose value is non-null
            // and prints as non-empty; otherwise the model's version is used, then the current
            // version.
            if (labJD != null && labJD.IsObject && labJD.ContainsKey(CourseJsonKey.CKeyVersion) && labJD[CourseJsonKey.CKeyVersion] != null)
            {
                var version = labJD[CourseJsonKey.CKeyVersion].ToString();
                if (!string.IsNullOrEmpty(version))
                {
                    return version;
                }
            }
            if (model != null && !string.IsNullOrEmpty(model.version))
            {
                return model.version;
            }
            return LabVersion.GetLabVersion(LabVersion.currentLabVersion);
        }

        /// <summary>
        /// Example: " v2.1.0" trims to "v2.1.0", drops the leading v, splits into "2", "1", "0" and
        /// returns 2. A first part that is not a number, as in "beta", falls back to the first part
        /// of the current version.
        /// </summary>
        private static int ParseMajorVersion(string version)
        {
            int major;
            if (!string.IsNullOrEmpty(version))
            {
                var parts = version.Trim().TrimStart('v', 'V').Split('.');
                if (int.TryParse(parts[0], out major))
                {
                    return major;
                }
            }
            // Returns 0 if even that part does not parse, since TryParse leaves major at 0.
            int.TryParse(LabVersion.GetLabVersion(LabVersion.currentLabVersion).Split('.')[0], out major);
            return major;
        }

        /// <summary>
        /// 组合场景：只有器材模版与器材，不读取当前课件的步骤、授课信息等数据
        /// </summary>
        private class CombinationSceneV20 : CourseSceneV20
        {
            /// <summary>
            /// Binds through the concrete list types, so both lists must be the V20 implementations
            /// or the casts throw.
            /// </summary>
            public CombinationSceneV20(SceneModel sceneModel)
            {
                srcData = sceneModel;
                ((CourseEquipTemplateListV20)EquipTemplateList).SetData(sceneModel.equipmentTemplateModel);
                ((CourseEquipObjectListV20)EquipObjectList).SetData(sceneModel.equipObjectModel);
            }
        }

        #endregion
    }
}

/*
 * Implements the 2.0 course model by owning the content, experiment data, and optional step rule
 * and report nodes, and folding their state notifications into one modified flag. Each node
 * reports through OnNodeStateChanged. A true report sets isDirty unless a RunLoading block is
 * active, and SetDirty raises StateChangedHandler only when the flag actually flips. Initialize
 * must run before anything else, because the constructor leaves content null and most members
 * dereference it. Load and create operations run inside RunLoading and then call ClearState, so a
 * freshly loaded or created course starts unmodified.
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
    /// 2.0课件模型：课件内容（设置、资源、场景）、实验数据、步骤规则与报告
    /// 各节点的状态通知汇总为课件的修改状态（IsDirty）
    /// </summary>
    internal class CourseModelV20 : CourseModel
    {
        /// <summary>
        /// It is null until Initialize runs, so every property that forwards to it throws a
        /// NullReferenceException before then.
        /// </summary>
        private CourseContentV20 content;
        private CourseExperDataV20 experData;
        /// <summary>
        /// It stays null when the player settings disable step rules, so StepRule returns null and
        /// every use in this class is null-checked; the same holds for report.
        /// </summary>
        private CourseStepRuleModelV20 stepRule;
        private CourseReportModelV20 report;
        private readonly CustomEnvironment environment = new CustomEnvironment();

        /// <summary>
        /// It is changed only through SetDirty, so listeners hear each transition once.
        /// </summary>
        private bool isDirty;

        /// <summary>
        /// 正在加载或清除数据，此时各节点的通知不算作修改
        /// </summary>
        private bool isLoading;

        /// <summary>
        /// Backing delegate for the explicit StateChangedHandler accessors; SetDirty takes a local
        /// copy before invoking it.
        /// </summary>
        private EventHandler<CourseStateChangedEventArgs> stateChangedHandler;

        public CourseModelV20()
        {
            LabFilePath = string.Empty;
            LabFileName = string.Empty;
            LabName = string.Empty;
        }

        /// <summary>
        /// 创建课件内容、实验数据、步骤规则与报告，并注册它们的状态通知
        /// </summary>
        public void Initialize()
        {
            content = new CourseContentV20();
            content.Initialize();
            content.RegisterStateChange(OnNodeStateChanged);

            // This goes through SetExperDataModel so the experiment-data node is registered like
            // the others. From here on experData is never null, which ClearExperData, Clear and
            // ClearNoSetting rely on.
            SetExperDataModel(new ExperDataModel());

            // The step rule and report nodes are created only if the player settings enable them
            // at the moment Initialize runs, and nothing in this class creates or drops them
            // later.
            var playerSettings = PlayerCoreEntry.CoursePlayer.PlayerSettings;
            if (playerSettings.EnableCourseStepRule)
            {
                stepRule = new CourseStepRuleModelV20();
                stepRule.RegisterStateChange(OnNodeStateChanged);
            }
            if (playerSettings.EnableCourseReprot)
            {
                report = new CourseReportModelV20();
                report.RegisterStateChange(OnNodeStateChanged);
            }
        }

        #region CourseStateNode

        public override event EventHandler<CourseStateChangedEventArgs> StateChangedHandler
        {
            add { stateChangedHandler += value; }
            remove { stateChangedHandler -= value; }
        }

        public override bool IsDirty
        {
            get { return isDirty; }
        }

        /// <summary>
        /// 保存后调用：清除修改状态，当前设置成为 RecoverLastSettings 恢复的设置
        /// </summary>
        internal override void ResetState()
        {
            // RecordSettings runs outside RunLoading, so any dirty notification it raises is wiped
            // by ClearState on the next line.
            content.RecordSettings();
            ClearState();
        }

        #endregion

        #region Properties

        public override string LabFileVersion
        {
            get { return content.LabFileVersion; }
        }

        public override int MajorVersion
        {
            get { return content.MajorVersion; }
        }

        public override string LabFilePath { get; internal set; }

        public override string LabFileName { get; internal set; }

        public override string LabName { get; internal set; }

        public override string LabUnpackPath
        {
            get { return GetLabUnpackPath(LabName); }
        }

        public override string LabDataFilePath
        {
            get
            {
                // Example: if GetLabUnpackPath gives an empty string for LabName, the result is
                // empty rather than the bare data file name. Otherwise the file name is appended
                // directly, with no separator added here.
                var unpackPath = LabUnpackPath;
                if (string.IsNullOrEmpty(unpackPath))
                {
                    return string.Empty;
                }
                return unpackPath + CoursewareConstants.CourseDataFileName;
            }
        }

        public override string LabResourcePath
        {
            get { return GetLabResourcePath(LabName); }
        }

        public override CourseSetting Settings
        {
            get { return content.Settings; }
        }

        public override CourseScene CurScene
        {
            get { return content.CurScene; }
        }

        public override CourseScene CombinationScene
        {
            get { return content.CombinationScene; }
        }

        public override CourseResource Resource
        {
            get { return content.Resource; }
        }

        public override CourseExperData ExperData
        {
            get { return experData; }
        }

        public override CourseReportModel Report
        {
            get { return report; }
        }

        public override CourseStepRuleModel StepRule
        {
            get { return stepRule; }
        }

        /// <summary>
        /// 所有场景
        /// </summary>
        public IEnumerable<CourseScene> Scenes
        {
            get { return content.Scenes; }
        }

        /// <summary>
        /// main.ndlab 的原始数据
        /// </summary>
        public JsonData SrcJsonData
        {
            get { return content.SrcJsonData; }
        }

        internal override CustomEnvironment Environment
        {
            get { return environment; }
        }

        #endregion

        #region Load

        /// <summary>
        /// 设置实验数据（experdatas.json），为null时为空的实验数据
        /// </summary>
        public void SetExperData(ExperDataModel experDataModel)
        {
            // A null argument becomes an empty ExperDataModel. The node swap runs under
            // RunLoading, so any notification raised while replacing it does not mark the course
            // modified.
            RunLoading(() => SetExperDataModel(experDataModel ?? new ExperDataModel()));
        }

        /// <summary>
        /// 从解包目录加载步骤规则与报告；须在 SetContentData 之前调用，场景的步骤数据来自步骤规则
        /// </summary>
        public void LoadStepRuleData()
        {
            // The path is read before entering RunLoading, and each optional node is loaded only
            // if it exists.
            var unpackPath = LabUnpackPath;
            RunLoading(() =>
            {
                if (stepRule != null)
                {
                    stepRule.Load(unpackPath);
                }
                if (report != null)
                {
                    report.Load(unpackPath);
                }
            });
        }

        /// <summary>
        /// 设置课件内容（main.ndlab），之后课件为未修改状态
        /// </summary>
        /// <param name="labJD">原始数据，可为null</param>
        /// <param name="labModel">数据模型，可为null（为null时为空白课件）</param>
        /// <param name="applySettings">是否把设置应用到播放器（全局缩放比例）</param>
        public void SetContentData(JsonData labJD, LabModel labModel, bool applySettings)
        {
            // Content loads under RunLoading so that notifications from populating it are ignored.
            // ClearState afterwards also drops any modification recorded before the load.
            RunLoading(() => content.SetData(labJD, labModel, applySettings));
            ClearState();
        }

        /// <summary>
        /// 清除课件内容（含设置），成为空白课件
        /// </summary>
        public void ClearContentData()
        {
            // Unlike Clear, this runs outside RunLoading and does not reset the flag, so
            // notifications raised while clearing can mark the course modified.
            ClearEquipExparams();
            content.Clear();
        }

        /// <summary>
        /// 清除实验数据
        /// </summary>
        public void ClearExperData()
        {
            experData.Clear();
        }

        /// <summary>
        /// 清除步骤规则与报告
        /// </summary>
        public void ClearStepRuleData()
        {
            ClearStepRule();
            ClearReport();
        }

        #endregion

        #region CourseModel

        public override void CopyEquipExparam(string oldGuid, string newGuid)
        {
            // It copies parameters without reporting a change, so the modified flag is left as it
            // was.
            ParaDataEditorManager.Instance.Copy(oldGuid, newGuid);
        }

        public override bool SetEquipExparamValue(string guid, string paramKey1, string paramKey2, string paramValue)
        {
            var ret = ParaDataEditorManager.Instance.SetValue(guid, paramKey1, paramKey2, paramValue);
            if (ret)
            {
                // The parameter manager is not a registered node, so a successful edit reports
                // itself here. During RunLoading the report is ignored like any other.
                OnNodeStateChanged(true);
            }
            return ret;
        }

        /// <summary>
        /// 课件数据（main.ndlab）的JSON
        /// </summary>
        public override string GetContentJson()
        {
            return content.ToJson();
        }

        public override void SwitchFirstScene()
        {
            content.SwitchFirstScene();
        }

        /// <summary>
        /// 清除课件的全部数据，成为空白课件（文件路径与名称保留），之后为未修改状态
        /// </summary>
        public override void Clear()
        {
            // Experiment data is cleared in place here, whereas Create replaces the node with a
            // new empty model.
            RunLoading(() =>
            {
                ClearEquipExparams();
                ClearStepRule();
                ClearReport();
                experData.Clear();
                content.Clear();
            });
            ClearState();
        }

        /// <summary>
        /// 清除设置以外的全部数据
        /// </summary>
        public override void ClearNoSetting()
        {
            // This also runs outside RunLoading and leaves the flag untouched, while content keeps
            // its settings.
            ClearEquipExparams();
            ClearStepRule();
            ClearReport();
            experData.Clear();
            content.ClearNoSetting();
        }

        /// <summary>
        /// 清除步骤规则以外的全部数据
        /// </summary>
        public override void ClearNotHaveSteps()
        {
            // The step rule is kept. content.Clear removes the settings as well, and with no
            // RunLoading the clear can mark the course modified.
            ClearEquipExparams();
            ClearReport();
            experData.Clear();
            content.Clear();
        }

        /// <summary>
        /// 清除修改状态
        /// </summary>
        public override void ClearState()
        {
            SetDirty(false);
        }

        public override void ResetSettings()
        {
            content.ResetSettings();
        }

        public override void RecoverLastSettings()
        {
            content.RecoverLastSettings();
        }

        public override void CreateCombinationScece()
        {
            content.CreateCombinationScece();
        }

        public override void DestoryCombinationScence()
        {
            content.DestoryCombinationScence();
        }

        public override string GetCombinationJson()
        {
            return content.GetCombinationJson();
        }

        /// <summary>
        /// 创建空白课件：一个空场景、默认设置，清除实验数据、步骤规则、报告，之后为未修改状态
        /// </summary>
        internal override void Create()
        {
            RunLoading(() =>
            {
                ClearEquipExparams();
                ClearStepRule();
                ClearReport();
                SetExperDataModel(new ExperDataModel());
                content.Create();
            });
            ClearState();
        }

        /// <summary>
        /// 保存前从场景刷新数据（器材位置等），并把步骤规则的编辑写入待保存的数据
        /// </summary>
        internal override void Refresh()
        {
            // Content refreshes first, then pending step-rule edits are copied into the data to be
            // saved; with step rules disabled only the content is refreshed.
            content.Refresh();
            if (stepRule != null)
            {
                stepRule.CopyTempToSrc();
            }
        }

        /// <summary>
        /// 把场景、器材、授课信息写回课件数据，之后 GetContentJson 得到要保存的 main.ndlab
        /// </summary>
        internal override void Pack()
        {
            content.Pack();
        }

        #endregion

        #region private

        /// <summary>
        /// The old node is unregistered before being replaced, so a discarded experiment-data node
        /// can no longer set the flag.
        /// </summary>
        private void SetExperDataModel(ExperDataModel experDataModel)
        {
            if (experData != null)
            {
                experData.UnRegisterStateChange(OnNodeStateChanged);
            }
            experData = new CourseExperDataV20(experDataModel);
            experData.RegisterStateChange(OnNodeStateChanged);
        }

        private void ClearStepRule()
        {
            if (stepRule != null)
            {
                stepRule.Clear();
            }
        }

        private void ClearReport()
        {
            if (report != null)
            {
                report.Clear();
            }
        }

        /// <summary>
        /// 清除器材参数的编辑配置（ParaDataConf.json）
        /// </summary>
        private void ClearEquipExparams()
        {
            // It replaces the manager's data with an empty array rather than null.
            ParaDataEditorManager.Instance.SetData(new ParaDataEditorList[] { });
        }

        private void RunLoading(Action action)
        {
            // The previous value is saved and restored instead of being forced to false. Nested
            // calls therefore keep notifications suppressed until the outermost block ends, and
            // the finally block restores the value even if the action throws.
            var wasLoading = isLoading;
            isLoading = true;
            try
            {
                action();
            }
            finally
            {
                isLoading = wasLoading;
            }
        }

        private void OnNodeStateChanged(bool dirty)
        {
            // Nodes can only move the course to modified. A node reporting false never clears the
            // flag; only ClearState does that.
            if (isLoading || !dirty)
            {
                return;
            }
            SetDirty(true);
        }

        private void SetDirty(bool dirty)
        {
            // Returning early when the value is unchanged means repeated edits raise
            // StateChangedHandler once. Example: three edits after a save give one event with
            // true, and a later ClearState gives one event with false.
            if (isDirty == dirty)
            {
                return;
            }
            isDirty = dirty;
            var handler = stateChangedHandler;
            if (handler != null)
            {
                handler(this, new CourseStateChangedEventArgs(isDirty));
            }
        }

        #endregion
    }
}

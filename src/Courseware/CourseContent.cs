using System.Collections.Generic;
using Newtonsoft.Json;
using System.IO;
using RalvoRo.PlayerCore.Player;

namespace RalvoRo.PlayerCore.Courseware {

    /// <summary>
    /// Create, Refresh, Pack and Clear are internal, so only this assembly can drive that
    /// lifecycle.
    /// </summary>
    public abstract class CourseContent {
        /// <summary>
        /// 课件内容的设置属性
        /// </summary>
        public abstract CourseSetting Settings { get; }

        /// <summary>
        /// 当前的场景
        /// </summary>
        public abstract CourseScene CurScene { get; }
        
        /// <summary>
        /// 组合场景
        /// </summary>
        public abstract CourseScene CombinationScene {get;}

        /// <summary>
        /// 资源模型
        /// </summary>
        public abstract CourseResource Resource { get;}

        /// <summary>
        /// 课件文件的版本，文件内Version字段的值
        /// </summary>
        public abstract string LabFileVersion { get; }

        /// <summary>
        /// 课件内容的主版本
        /// </summary>
        public abstract int MajorVersion { get; }

        public abstract void SwitchFirstScene();

        public abstract void ClearNoSetting();

        public abstract void ResetSettings();

        public abstract void RecoverLastSettings();

        /// <summary>
        /// 创建组合场景
        /// </summary>
        public abstract void CreateCombinationScece();

        /// <summary>
        /// 销毁组合场景，清除场景数据
        /// </summary>
        public abstract void DestoryCombinationScence();

        /// <summary>
        /// 获取组合场景的Json字符串
        /// </summary>
        /// <returns></returns>
        public abstract string GetCombinationJson();

        /// <summary>
        /// 获取课件内容的Json字符串
        /// </summary>
        /// <returns>Json字符串</returns>
        public abstract string ToJson();

        internal abstract void Create();

        internal abstract void Refresh();

        internal abstract void Pack();

        internal abstract void Clear();
    }

    /// <summary>
    /// The file is read once, in the constructor, so later edits to it are not picked up by this
    /// instance.
    /// </summary>
    internal class CourseLogicTexts : global::Singleton<CourseLogicTexts> {
        /// <summary>
        /// Evaluated as a field initializer, before the constructor's try, so a failure here is not
        /// caught by it. PlayerCoreEntry.CoursePlayer must be set first.
        /// </summary>
        private readonly string CfgPath = Path.Combine(PlayerCoreEntry.CoursePlayer.ConfigsPath, "PlayerCore/LogicTexts.json");
        private Dictionary<string, string> textDict = new Dictionary<string, string>();

        public CourseLogicTexts() {
            // A missing or malformed file only logs a warning and leaves the dictionary empty.
            // Contains then returns false for every key.
            try {
                string json = File.ReadAllText(CfgPath);
                Dictionary<string, string> dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(json);
                // Deserializing the JSON text null yields null, so the empty dictionary is kept
                // instead.
                if (dict != null) {
                    textDict = dict;
                }
            } catch (System.Exception e) {
                PlayerLogger.LogWarning("[CourseLogicTexts] deserialize logic text dictionary exception: {0}", e.Message);
            }
        }

        public bool Contains(string textKey, string checkText, bool isMultiIlingual) {
            // A null or empty key or text, or an unknown key, returns false.
            if (string.IsNullOrEmpty(textKey) || string.IsNullOrEmpty(checkText)) return false;
            if (!textDict.ContainsKey(textKey)) return false;

            if (isMultiIlingual) {
                // Multilingual values are matched as a substring after a leading bar. Example:
                // with stored "|Start|Begin", checkText "Begin" searches "|Begin" and matches.
                // "Beg" also matches, and a first entry without a leading bar never does.
                checkText = "|" + checkText;
                if (textDict[textKey].Contains(checkText)) return true;
            } else {
                // Single-language values must equal checkText exactly, using ordinal,
                // case-sensitive comparison.
                if (textDict[textKey] == checkText) return true;
            }
            return false;
        }
    }

}

namespace RalvoRo.PlayerCore.Courseware
{
    using Player;

    /// <summary>
    /// Carries whether the change left the node dirty.
    /// </summary>
    public class CourseStateChangedEventArgs : System.EventArgs {
        public bool IsDirty { get; set; }

        public CourseStateChangedEventArgs(bool isDirty) {
            IsDirty = isDirty;
        }

    }

    /// <summary>
    /// State node
    /// 状态节点
    /// </summary>
    public abstract class CourseStateNode {
        public abstract event System.EventHandler<CourseStateChangedEventArgs> StateChangedHandler;

        public abstract bool IsDirty { get; }

        /// <summary>
        /// Internal, so only this assembly can reset a node's state.
        /// </summary>
        internal abstract void ResetState();
    }

    /* 
        CourseSetting 注册了相应的 Setting 节点
        这些节点实现了对应的 StateNode 接口
        对应的节点通过接口通知所属节点
        相应的节点通知 CourseSetting ，CourseSetting 通知课件状态【CourseState】
        之后 CourseState 通知界面刷新
        根据修改的设置节点的不同，通知界面的方式也不同
        单个设置节点监听修改，可以通知对应的界面刷新对应的数据怕当前状态
    */
    /// <summary>
    /// Course experiment data.
    /// 课件实验数据
    /// </summary>
    public abstract class CourseExperData : ICourseSerializable {

        public abstract IEnumerable<string> PageTableIds { get; set; }

        public abstract int PageTableIdsCount { get; }

        public abstract IEnumerable<string> TableDatas { get; set; }

        public abstract int TableDatasCount { get; }

        public abstract string ChartData { get; set; }

        internal abstract void Clear();

        /// <summary>
        /// The base returns an empty string, so a subclass that does not override this serializes
        /// to nothing.
        /// </summary>
        public virtual string Serialize() { return string.Empty; }
    }

    /// <summary>
    /// Course experiment fault model
    /// 设备故障模型
    /// </summary>
    public abstract class CourseFaultModel {
    }

    /// <summary>
    /// Create below always returns the V20 implementation.
    /// </summary>
    public abstract class CourseReport {

        /// <summary>
        /// 唯一id
        /// </summary>
        public abstract string Id { get; set; }

        /// <summary>
        /// 标题
        /// </summary>
        public abstract string StepTitle { get; set; }

        /// <summary>
        /// 题库ID
        /// </summary>
        public abstract string StepTitleID { get; set; }

        /// <summary>
        /// 问答集个数
        /// </summary>
        public abstract int QuestionsCount { get; }

        /// <summary>
        /// 问答集
        /// </summary>
        public abstract IEnumerable<CourseReportQuestion> Questions { get; }

        public abstract void ClearQuestions();

        public abstract void AddQuestion(CourseReportQuestion question);

        public abstract CourseReportQuestion GetQuestion(int index);

        /// <summary>
        /// 当前报告数据是否修改过，即是否需要写入报告备份文件
        /// </summary>
        /// <value></value>
        public abstract bool IsDirty{get ; internal set;}

        /// <summary>
        /// 转换为json字符串
        /// </summary>
        /// <returns></returns>
        public abstract string ToJson();

        /// <summary>
        /// 创建报告数据
        /// </summary>
        /// <returns></returns>
        public static CourseReport Create() {
            // Always a V20 report over a newly constructed ReportData.
            return new CourseReportV20( new LabStepComponent.Model.ReportData() );
        }
    }

    public abstract class CourseReportAnswer {
        public abstract string Label { get; set; }

        /// <summary>
        /// 答案，可能为多行文本
        /// </summary>
        /// <value></value>
        public abstract string Content { get; set; }

        /// <summary>
        /// 选项图片路径
        /// </summary>
        public abstract string PicPath { get; set; }

        /// <summary>
        /// The setter is internal. Code outside this assembly can read the dirty flag but cannot
        /// clear it.
        /// </summary>
        public abstract bool IsDirty{get ; internal set;}

        public static CourseReportAnswer Create() {
            // Always a V20 answer over a newly constructed AnswerData.
            return new CourseReportAnswerV20( new LabStepComponent.Model.AnswerData());
        }
    }

    /// <summary>
    /// GetReport and the string overload of DeleteReport look reports up by Id.
    /// </summary>
    public abstract class CourseReportModel
    {
        public abstract System.Collections.Generic.ICollection<CourseReport> Reports { get; }

        /// <summary>
        /// 添加报告
        /// </summary>
        /// <param name="report"></param>
        public abstract void AddReport(CourseReport report);
        
        /// <summary>
        /// 修改报告，具体内容由上面的API进行修改，把这个修改的结果保存起来
        /// </summary>
        /// <param name="report"></param>
        public abstract void ModifyReport(CourseReport report);

        /// <summary>
        /// 删除报告
        /// </summary>
        /// <param name="report"></param>
        public abstract void DeleteReport(CourseReport report);

        /// <summary>
        /// 删除报告
        /// </summary>
        /// <param name="reportId"></param>
        public abstract void DeleteReport(string reportId);

        /// <summary>
        /// 获取报告
        /// </summary>
        /// <param name="reportId"></param>
        /// <returns></returns>
        public abstract CourseReport GetReport(string reportId);
    }

    /// <summary>
    /// Score is float here, while CourseStepFaultyOp.Score is int.
    /// </summary>
    public abstract class CourseReportQuestion {

        /// <summary>
        /// 唯一id
        /// </summary>
        public abstract string Id { get; set; }

        /// <summary>
        /// 问题
        /// </summary>
        public abstract string Question { get; set; }

        /// <summary>
        /// 答案集个数
        /// </summary>
        public abstract int AnswersCount { get; }

        /// <summary>
        /// 答案集
        /// </summary>
        public abstract IEnumerable<CourseReportAnswer> Answers { get; }

        public abstract void ClearAnswers();

        public abstract void AddAnswer(CourseReportAnswer answer);

        /// <summary>
        /// 正确答案
        /// </summary>
        public abstract string RightLabel { get; set; }

        /// <summary>
        /// 解析
        /// </summary>
        public abstract string Analysis { get; set; }

        /// <summary>
        /// 示意图片
        /// </summary>
        public abstract string SketchMap { get; set; }

        /// <summary>
        /// 分数
        /// </summary>
        public abstract float Score { get; set; }

        /// <summary>
        /// 回答为
        /// </summary>
        public abstract string AnswerLabel { get; set; }

        /// <summary>
        /// 当前报告数据是否修改过，即是否需要写入报告备份文件
        /// </summary>
        /// <value></value>
        public abstract bool IsDirty{get ; internal set;}

        /// <summary>
        /// 创建报告问题base
        /// </summary>
        /// <returns></returns>
        public static CourseReportQuestion Create() {
            // Always a V20 question over a newly constructed QuestionData.
            return new CourseReportQuestionV20( new LabStepComponent.Model.QuestionData());
        }

    }

    /// <summary>
    /// Its V20 form wraps FaultyOperationData, the same type held by
    /// CourseStepRuleModel.FaultyOperations.
    /// </summary>
    public abstract class CourseStepFaultyOp {

        /// <summary>
        /// 唯一ID
        /// </summary>
        public abstract string Id { get; set; }

        /// <summary>
        /// 标题
        /// </summary>
        /// <value></value>
        public abstract string Title { get; set; }

        /// <summary>
        /// 分析
        /// </summary>
        public abstract string ErrorAnalysis { get; set; }

        /// <summary>
        /// 优先级
        /// </summary>
        public abstract int Priority { get; set; }

        /// <summary>
        /// 操作错误提示
        /// </summary>
        public abstract string ErrorHint { get; set; }

        /// <summary>
        /// 操作正确提示
        /// </summary>
        public abstract string CorrectHint { get; set; }

        /// <summary>
        /// 草图
        /// </summary>
        public abstract string SketchMap { get; set; }

        /// <summary>
        /// 分值
        /// </summary>
        public abstract int Score { get; set; }

        /// <summary>
        /// 创建故障操作数据
        /// </summary>
        /// <returns></returns>
        public static CourseStepFaultyOp Create() {
            // Always a V20 entry over a newly constructed FaultyOperationData.
            return new CourseStepFaultyOpV20( new LabStepComponent.Model.FaultyOperationData()); 
        }
    }

    /// <summary>
    /// Most mutators return a bool. The void ones, such as SetConitions, DeleteConitions,
    /// DeleteConditionsByGroup, Clear and the copy methods, give the caller no result.
    /// </summary>
    public abstract class CourseStepRuleModel : ICourseDataModel {
        
        /// <summary>
        /// 配置文件是否存在
        /// </summary>
        public abstract bool IsCfgExist { get; }

        /// <summary>
        /// 基本信息
        /// </summary>
        public abstract BuildLabStepData.Model.LabBaseInfoModel BasicInfo { get; set; }

        /// <summary>
        /// Overview
        /// </summary>
        public abstract LabStepComponent.Model.LabStepData Overview { get; set; }

        /// <summary>
        /// 复制一份源文件的配置文件到临时目录
        /// </summary>
        public abstract void CopySrcToTemp();

        /// <summary>
        /// 拷贝临时目录的文件到原位置
        /// </summary>
        public abstract void CopyTempToSrc();

        /// <summary>
        /// 解析出Data
        /// </summary>
        public abstract bool Load(string srcDir);

        /// <summary>
        /// 验证Data
        /// </summary>
        /// <param name="dstDir"></param>
        /// <returns></returns>
        public abstract bool Pack(string dstDir);

        public abstract void Clear();

        #region Faulty Operations 故障操作 <ICollection<FaultyOperationData>>

        /// <summary>
        /// 故障操作
        /// </summary>
        public abstract System.Collections.Generic.ICollection<LabStepComponent.Model.FaultyOperationData> FaultyOperations { get; }
        
        /// <summary>
        /// Kept apart from FaultyOperations and changed through the Add and Remove methods below.
        /// </summary>
        public abstract System.Collections.Generic.ICollection<LabStepComponent.Model.FaultyOperationData> SelectFaultyOperations { get; }

        public abstract void AddSelectFaultyOperation(LabStepComponent.Model.FaultyOperationData operation);

        public abstract int GetSelectFaultyOperationScore();

        public abstract bool IsSelectFaultyOperation(LabStepComponent.Model.FaultyOperationData operation);

        public abstract bool IsSelectFaultyFileExist();

        public abstract void RemoveSelectFaultyOperation(LabStepComponent.Model.FaultyOperationData operation);

        public abstract void ClearFaultyOperations();

        #endregion

        #region Step 【ICollection<LabStepData>】

        /// <summary>
        /// 所有流程步骤
        /// </summary>
        public abstract System.Collections.Generic.ICollection<LabStepComponent.Model.LabStepData> Steps { get; }

        /// <summary>
        /// 获取指定流程步骤数据对象
        /// </summary>
        /// <returns></returns>
        public abstract LabStepComponent.Model.LabStepData GetStep(string stepGuid);

        /// <summary>
        /// 新增流程步骤数据对象
        /// </summary>
        public abstract bool AddStep(LabStepComponent.Model.LabStepData step);

        /// <summary>
        /// 删除流程步骤数据对象
        /// </summary>
        public abstract bool DeleteStep(string stepGuid);

        /// <summary>
        /// 删除流程步骤数据对象
        /// </summary>
        public abstract bool DeleteStep(LabStepComponent.Model.LabStepData step);

        /// <summary>
        /// 修改流程步骤数据对象
        /// </summary>
        public abstract bool ModifyStep(LabStepComponent.Model.LabStepData step);

        /// <summary>
        /// 添加子步骤
        /// </summary>
        /// <param name="step"></param>
        /// <param name="subStep"></param>
        public abstract bool AddSubStep(LabStepComponent.Model.LabStepData step, LabStepComponent.Model.SubStepData subStep);

        /// <summary>
        /// 添加子步骤
        /// </summary>
        /// <param name="stepGuid"></param>
        /// <param name="subStep"></param>
        /// <returns></returns>
        public abstract bool AddSubStep(string stepGuid, LabStepComponent.Model.SubStepData subStep);

        /// <summary>
        /// 获取子步骤
        /// </summary>
        /// <param name="subStepGuid"></param>
        /// <returns></returns>
        public abstract LabStepComponent.Model.SubStepData GetSubStep(string subStepGuid);

        /// <summary>
        /// 删除子步骤
        /// </summary>
        /// <param name="step"></param>
        /// <param name="subStep"></param>
        public abstract bool DeleteSubStep(LabStepComponent.Model.LabStepData step, LabStepComponent.Model.SubStepData subStep);

        /// <summary>
        /// 删除子步骤
        /// </summary>
        /// <param name="step"></param>
        /// <param name="subStepGuid"></param>
        /// <returns></returns>
        public abstract bool DeleteSubStep(LabStepComponent.Model.LabStepData step, string subStepGuid);

        /// <summary>
        /// 删除子步骤
        /// </summary>
        /// <param name="stepGuid"></param>
        /// <param name="subStep"></param>
        /// <returns></returns>
        public abstract bool DeleteSubStep(string stepGuid, LabStepComponent.Model.SubStepData subStep);

        /// <summary>
        /// 删除子步骤
        /// </summary>
        /// <param name="stepGuid"></param>
        /// <param name="subStepGuid"></param>
        /// <returns></returns>
        public abstract bool DeleteSubStep(string stepGuid, string subStepGuid);

        /// <summary>
        /// 修改子步骤
        /// </summary>
        /// <param name="step"></param>
        /// <param name="subStep"></param>
        /// <returns></returns>
        public abstract bool ModifySubStep(LabStepComponent.Model.LabStepData step, LabStepComponent.Model.SubStepData subStep);

        /// <summary>
        /// 修改子步骤
        /// </summary>
        /// <param name="stepGuid"></param>
        /// <param name="subStep"></param>
        /// <returns></returns>
        public abstract bool ModifySubStep(string stepGuid, LabStepComponent.Model.SubStepData subStep);

        #endregion

        #region ConditionGroup 【ICollection<ConditionGroupData>】

        /// <summary>
        /// 条件组
        /// </summary>
        public abstract System.Collections.Generic.ICollection<LabStepComponent.Model.ConditionGroupData> ConditionGroups { get; }

        /// <summary>
        /// 添加条件组
        /// </summary>
        public abstract bool AddConditionGroup(LabStepComponent.Model.ConditionGroupData conditionGroup);

        /// <summary>
        /// 删除条件组
        /// </summary>
        public abstract bool DeleteConditionGroup(LabStepComponent.Model.ConditionGroupData conditionGroup);

        /// <summary>
        /// 修改条件组
        /// </summary>
        public abstract bool ModifyConditionGroup(LabStepComponent.Model.ConditionGroupData conditionGroup);

        /// <summary>
        /// 条件组
        /// </summary>
        /// <param name="groupId"></param>
        /// <returns></returns>
        public abstract LabStepComponent.Model.ConditionGroupData GetConditionGroup(string groupId);

        /// <summary>
        /// 添加Substep的条件组
        /// </summary>
        /// <param name="subStep"></param>
        /// <param name="groupDesc"></param>
        public abstract bool AddSubStepConditionGroup(LabStepComponent.Model.SubStepData subStep, LabStepComponent.Model.ConditionGroupDesc groupDesc);

        /// <summary>
        /// 删除Substep的条件组
        /// </summary>
        /// <param name="subStep"></param>
        public abstract bool DeleteSubStepConditionGroup(LabStepComponent.Model.SubStepData subStep);

        /// <summary>
        /// 修改Substep的条件组
        /// </summary>
        /// <param name="subStep"></param>
        /// <param name="groupDesc"></param>
        public abstract bool ModifySubStepConditionGroup(LabStepComponent.Model.SubStepData subStep, LabStepComponent.Model.ConditionGroupDesc groupDesc);

        /// <summary>
        /// 返回Substep的条件组
        /// </summary>
        /// <param name="subStep"></param>
        /// <returns></returns>
        public abstract LabStepComponent.Model.ConditionGroupDesc GetSubStepConditionGroup(LabStepComponent.Model.SubStepData subStep);

        #endregion

        #region Condition 【ICollection<ConditionGroupData>】

        /// <summary>
        /// 所有条件
        /// </summary>
        public abstract System.Collections.Generic.ICollection<LabStepComponent.Model.ConditionData> Conditions { get; }

        /// <summary>
        /// 根据条件组获取条件
        /// </summary>
        /// <returns></returns>
        public abstract System.Collections.Generic.ICollection<LabStepComponent.Model.ConditionData> GetConditionsByGroup(string groupGuid);

        /// <summary>
        /// 根据guid获取条件
        /// </summary>
        public abstract System.Collections.Generic.ICollection<LabStepComponent.Model.ConditionData> GetConditionsByGuids(string guids);

        /// <summary>
        /// 根据guid获取条件
        /// </summary>
        public abstract LabStepComponent.Model.ConditionData GetCondition(string guid);

        /// <summary>
        /// 添加条件
        /// </summary>
        public abstract bool AddCondition(LabStepComponent.Model.ConditionData condition);

        /// <summary>
        /// 设置条件组下所有条件
        /// </summary>
        /// <param name="groupGuid"></param>
        /// <param name="conditions"></param>
        public abstract void SetConitions(string groupGuid, System.Collections.Generic.ICollection<LabStepComponent.Model.ConditionData> conditions);

        /// <summary>
        /// 设置条件组下所有条件
        /// </summary>
        /// <param name="groupGuid"></param>
        /// <param name="conditions"></param>
        /// <param name="conditionsDesc"></param>
        public abstract void SetConitions(string groupGuid, System.Collections.Generic.ICollection<LabStepComponent.Model.ConditionData> conditions, string conditionsDesc);

        /// <summary>
        /// 删除条件
        /// </summary>
        /// <param name="condition"></param>
        public abstract bool DeleteCondition(LabStepComponent.Model.ConditionData condition);

        /// <summary>
        /// 删除条件
        /// </summary>
        public abstract void DeleteConitions(string guids);

        /// <summary>
        /// 根据条件组来删除条件
        /// </summary>
        public abstract void DeleteConditionsByGroup(string groupGuid);

        /// <summary>
        /// 修改条件
        /// </summary>
        public abstract bool ModifyCondition(LabStepComponent.Model.ConditionData condition);

        #endregion

        #region KnowledgeCard 【ICollection<KnowledgeCardData>】

        /// <summary>
        /// 知识卡片
        /// </summary>
        public abstract System.Collections.Generic.ICollection<LabStepComponent.Model.KnowledgeCardData> KnowledgeCards { get; }

        /// <summary>
        /// 获取卡片
        /// </summary>
        public abstract LabStepComponent.Model.KnowledgeCardData GetKnowledgeCard(string cardGuid);

        /// <summary>
        /// 添加知识卡片
        /// </summary>
        public abstract bool AddKnowledgeCard(LabStepComponent.Model.KnowledgeCardData card);

        /// <summary>
        /// 删除知识卡片
        /// </summary>
        public abstract bool DeleteKnowledgeCard(string cardGuid);

        /// <summary>
        /// 删除知识卡片
        /// </summary>
        public abstract bool DeleteKnowledgeCard(LabStepComponent.Model.KnowledgeCardData card);

        /// <summary>
        /// 修改知识卡片
        /// </summary>
        public abstract bool ModifyKnowledgeCard(LabStepComponent.Model.KnowledgeCardData card);

        #endregion
    }

    /// <summary>
    /// Course resource.
    /// 
    /// 资源模型，包含了内部资源和外部资源
    /// </summary>
    public abstract class CourseResource {

        #region 

        /// <summary>
        /// 外部资源
        /// </summary>
        public abstract IEnumerable<System.Collections.Generic.KeyValuePair<string ,string>> ExterResources { get; }

        /// <summary>
        /// 内部资源
        /// </summary>
        public abstract IEnumerable<System.Collections.Generic.KeyValuePair<string ,string>> InterResources { get; }

        #endregion

        /// <summary>
        /// External counterpart of GetInterResource, keyed the same way.
        /// </summary>
        public abstract string GetExterResource(string key);

        /// <summary>
        /// 获取内部资源，即资源在包内的相对路径
        /// </summary>
        /// <param name="key">资源的key，也是ResName属性</param>
        /// <returns>资源在包内的相对路径</returns>
        public abstract string GetInterResource(string key);

        /// <summary>
        /// 新增外部资源
        /// </summary>
        /// <param name="key">资源的key，也是ResName属性</param>
        /// <param name="resName">资源在包内相对路径</param>
        public abstract void AddExterResource(string key, string resName);

        public abstract bool RemoveExterResource(string key);

        /// <summary>
        /// 新增内部资源
        /// </summary>
        /// <param name="key"></param>
        /// <param name="resName"></param>
        public abstract void AddInterResource(string key, string resName);

        public abstract bool RemoveInterResource(string key);

    }

    /// <summary>
    /// Course camera setting
    /// 相机信息
    /// </summary>
    public abstract class CourseCameraSetting {
        /// <summary>
        /// ID
        /// </summary>
        /// <value></value>
        public abstract int ID { get; set; }

        /// <summary>
        /// 是否是有效
        /// </summary>
        public abstract bool IsValid { get; set; }

        /// <summary>
        /// 位置
        /// </summary>
        /// <value></value>
        public abstract UnityEngine.Vector3 Position { get; set; }

        /// <summary>
        /// 相对角度
        /// </summary>
        /// <value></value>
        public abstract UnityEngine.Vector3 EulerAngle { get; set; }

        /// <summary>
        /// FOV
        /// </summary>
        /// <value></value>
        public abstract float FieldOfView { get; set; }

        /// <summary>
        /// distance
        /// </summary>
        /// <value></value>
        public abstract float Distance { get; set; }
    }

    /// <summary>
    /// Course equip data.
    /// 课件设备数据
    /// </summary>
    [System.Serializable]
    public abstract class CourseEquipData {

        #region Setting

        /// <summary>
        /// Global Universally Unique IDentifier
        /// </summary>
        public abstract string GUID { get; set; }
        #endregion

        #region property

        /// <summary>
        /// Equip name
        /// 设备名称
        /// </summary>
        public abstract string EquipName { get; }

        /// <summary>
        /// Settable, unlike EquipName.
        /// </summary>
        public abstract string EquipCombinaName{ get; set; }

        /// <summary>
        /// Equip type ID
        /// 设备类型ID
        /// </summary>
        public abstract int EquipTypeId { get; }

        /// <summary>
        /// Equip code
        /// 设备编号
        /// </summary>
        public abstract string EquipCode { get; }

        public abstract string EquipPkgName { get; }

        /// <summary>
        /// 是否是从设备
        /// </summary>
        public abstract bool IsSlave { get; internal set; }

        /// <summary>
        /// 主设备GUID
        /// </summary>
        public abstract string MasterGuid { get; internal set; }

        /// <summary>
        /// Equip transform's position
        /// </summary>
        public abstract UnityEngine.Vector3 Position { get; }

        /// <summary>
        /// Equip transform's rotation
        /// </summary>
        public abstract UnityEngine.Quaternion LocalRotation { get; }

        /// <summary>
        /// Equip common json data
        /// 设备通用JSON 数据
        /// <para>设备数据，包含解析后连线器实体列表</para>
        /// </summary>
        public abstract EquipCommonJsonData CommonJsonData { get; }

        /// <summary>
        /// 设备基础数据
        /// </summary>
        public abstract LitJson.JsonData BaseJsonData { get; }

        /// <summary>
        /// Slaves
        /// </summary>
        public abstract System.Collections.Generic.ICollection<CourseEquipData> Slaves { get; }

        /// <summary>
        /// 设备组ID, 不改变已有数据总GroupID值为0
        /// </summary>
        public abstract int GroupID { get; set; }

        /// <summary>
        /// 设备组删除策略
        /// </summary>
        public abstract EquipGroupDelStrategy GroupDelStrategy { get; set; }

        /// <summary>
        /// 从设备类型
        /// </summary>
        public abstract SlaveEquipType SlaveType { get; set; }

        /// <summary>
        /// 从设备删除策略
        /// </summary>
        public abstract SlaveEquipDelStrategy SlaveDelStrategy { get; set; }

        /// <summary>
        /// 药剂配置
        /// </summary>
        public abstract VLabPlatform.AbstractDrugCfg DrugCfg { get; }
        #endregion

        #region Slaves API

        /// <summary>
        /// 添加从设备
        /// </summary>
        /// <param name="masterGUID"></param>
        /// <param name="slaveGUID"></param>
        /// <param name="slaveTypeId"></param>
        /// <param name="egCfg"></param>
        /// <param name="slaveEquipData"></param>
        public abstract void AddSlave(string masterGUID, string slaveGUID, int slaveTypeId, Player.EquipGroupCfg egCfg , CourseEquipData slaveEquipData);

        /// <summary>
        /// 获取所有从设备
        /// </summary>
        /// <returns></returns>
        public abstract System.Collections.Generic.ICollection<CourseEquipData> GetAllSlaves();

        /// <summary>
        /// 获取从设备
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        public abstract CourseEquipData GetSlave(string guid);

        /// <summary>
        /// 获取所有底层从设备
        /// </summary>
        /// <returns></returns>
        public abstract System.Collections.Generic.ICollection<CourseEquipData> GetIndeptSlaves();

        /// <summary>
        /// 获取所有从设备Id
        /// </summary>
        /// <returns></returns>
        public abstract System.Collections.Generic.ICollection<string> GetSlaveIds();

        /// <summary>
        /// 移除从设备
        /// </summary>
        /// <param name="guid"></param>
        public abstract void RemoveSlave(string guid);
        
        #endregion

        #region Serialize

        /// <summary>
        /// Converts the equip data to json.
        /// 转为JSON字符串。
        /// </summary>
        /// <returns>The JSON.</returns>
        public abstract string ToJson();

        #endregion

        #region Internal API

        internal abstract System.Collections.Generic.ICollection<string> GetDeleteGroupObjects(string guid);

        /// <summary>
        /// Pack to specified directory.
        /// 设备属性中可能包含了路径，如果存在则拷贝文件到新的目录。
        /// </summary>
        internal abstract void Pack();

        #endregion
    }
}

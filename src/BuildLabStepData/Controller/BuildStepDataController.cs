/*
 * Holds a courseware's rule data in dictionaries keyed by Id, plus a list recording the order
 * steps were added in, used to break ties when steps are sorted by StepIndex. Sub-steps live in
 * their step's SubSteps list, and a map from SubID to ConditionGroupDesc links each sub-step to at
 * most one condition group; linking creates a missing group, and unlinking, deleting a step or
 * sub-step, or retargeting a link removes any group no link still names. The data round-trips
 * through one JSON model, and saves delete the file when there is nothing to write. Faulty
 * operations are kept apart: a catalog from a config directory and the courseware's selected set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BuildLabStepData.Model;
using LabStepComponent.Controller;
using LabStepComponent.Model;
using Newtonsoft.Json;

namespace BuildLabStepData.Controller
{
    /// <summary>
    /// 课件规则数据(步骤、子步骤、条件组、条件、知识条目、错误操作)的管理
    /// 单例(LabStepSingleton)为已加载/将保存的数据，另建的实例用作编辑副本
    /// </summary>
    public class BuildStepDataController
    {
        /// <summary>
        /// Catalog keyed by Id; when the config file repeats an Id, the first entry is kept.
        /// </summary>
        private readonly Dictionary<string, FaultyOperationData> faultyOperationDict = new Dictionary<string, FaultyOperationData>();
        /// <summary>
        /// Selected set keyed by Id; when loaded JSON repeats an Id, the later entry replaces the
        /// earlier one.
        /// </summary>
        private readonly Dictionary<string, FaultyOperationData> selectFaultyOperationDict = new Dictionary<string, FaultyOperationData>();
        /// <summary>
        /// Exposed as the live dictionary through StepDataDict, so callers can add or remove steps
        /// without going through this class; GetOrderedSteps reconciles stepOrder with it.
        /// </summary>
        private readonly Dictionary<string, LabStepData> stepDataDict = new Dictionary<string, LabStepData>();
        /// <summary>
        /// Groups enter here directly, from JSON, or implicitly through EnsureConditionGroup with
        /// an empty Conditions string.
        /// </summary>
        private readonly Dictionary<string, ConditionGroupData> condtionGroupDict = new Dictionary<string, ConditionGroupData>();
        /// <summary>
        /// Conditions are independent of groups: deleting a group or a condition never touches the
        /// other dictionary.
        /// </summary>
        private readonly Dictionary<string, ConditionData> conditionDict = new Dictionary<string, ConditionData>();
        private readonly Dictionary<string, KnowledgeCardData> knowLedgeCardDataDict = new Dictionary<string, KnowledgeCardData>();
        // 子步骤Guid -> 子步骤的条件组
        private readonly Dictionary<string, ConditionGroupDesc> subStepConditionGroupDict = new Dictionary<string, ConditionGroupDesc>();
        // 步骤的添加顺序，StepIndex 相同时按此排序
        private readonly List<string> stepOrder = new List<string>();

        /// <summary>
        /// Not stored in stepDataDict; FindStep falls back to it, so sub-steps can be added,
        /// deleted and modified on the overview by its Id.
        /// </summary>
        private LabStepData overViewLabStepData = null;
        /// <summary>
        /// Never null: SetLabBaseInfo, Clear and JsonToLabStepInfo each substitute a new model for
        /// null.
        /// </summary>
        private LabBaseInfoModel labBaseInfo = new LabBaseInfoModel();

        #region Properties
        /// <summary>
        /// 全部通用错误操作(配置目录)
        /// </summary>
        public Dictionary<string, FaultyOperationData> FaultyOperationDict
        {
            get { return faultyOperationDict; }
        }

        /// <summary>
        /// 课件已选择的错误操作
        /// </summary>
        public Dictionary<string, FaultyOperationData> SelectFaultyOperationDict
        {
            get { return selectFaultyOperationDict; }
        }

        public Dictionary<string, LabStepData> StepDataDict
        {
            get { return stepDataDict; }
        }

        public Dictionary<string, ConditionGroupData> CondtionGroupDict
        {
            get { return condtionGroupDict; }
        }

        public Dictionary<string, ConditionData> ConditionDict
        {
            get { return conditionDict; }
        }

        public Dictionary<string, KnowledgeCardData> KnowLedgeCardDataDict
        {
            get { return knowLedgeCardDataDict; }
        }

        /// <summary>
        /// 实验操作总览
        /// </summary>
        public LabStepData OverViewLabStepData
        {
            get { return overViewLabStepData; }
        }
        #endregion Properties

        #region BaseInfo
        /// <summary>
        /// Returns the held instance itself, so edits to it show up in the next LabStepInfoToJson
        /// without a SetLabBaseInfo call.
        /// </summary>
        public LabBaseInfoModel GetLabBaseInfo()
        {
            return labBaseInfo;
        }

        /// <summary>
        /// A null argument resets to a fresh model rather than storing null.
        /// </summary>
        public void SetLabBaseInfo(LabBaseInfoModel baseInfo)
        {
            labBaseInfo = baseInfo ?? new LabBaseInfoModel();
        }

        /// <summary>
        /// Replaces the reference; null makes FindStep stop finding the overview and lets the
        /// emptiness check in SaveLabStepInfoToFile count it as absent.
        /// </summary>
        public void ModifyOverViewLabStepData(LabStepData overView)
        {
            overViewLabStepData = overView;
        }
        #endregion BaseInfo

        #region Ctrl
        /// <summary>
        /// 清除步骤规则数据(不含错误操作)
        /// </summary>
        public void Clear()
        {
            // Both faulty-operation dictionaries are left as they are; stepOrder is cleared with
            // stepDataDict so stale Ids do not carry over.
            stepDataDict.Clear();
            stepOrder.Clear();
            condtionGroupDict.Clear();
            conditionDict.Clear();
            knowLedgeCardDataDict.Clear();
            subStepConditionGroupDict.Clear();
            overViewLabStepData = null;
            labBaseInfo = new LabBaseInfoModel();
        }

        public void ClearSelectFaultyOperationDatas()
        {
            selectFaultyOperationDict.Clear();
        }

        /// <summary>
        /// 按 StepIndex(相同时按添加顺序)重新编排下标，从0开始
        /// </summary>
        public void ResetLabStepDataIndex()
        {
            // Example: steps added A (StepIndex 5), B (2), C (5) sort to B, A, C and get indices
            // 0, 1, 2; stepOrder is rewritten to B, A, C so later ties follow this order.
            List<LabStepData> orderedSteps = GetOrderedSteps();
            stepOrder.Clear();
            for (int i = 0; i < orderedSteps.Count; i++)
            {
                orderedSteps[i].StepIndex = i;
                stepOrder.Add(orderedSteps[i].Id);
            }
        }

        /// <summary>
        /// Steps are written in GetOrderedSteps order, knowledge cards by their index, and groups
        /// and conditions in dictionary enumeration order; the overview and base info go in as they
        /// are, a null overview included.
        /// </summary>
        public string LabStepInfoToJson()
        {
            LabStepInfoModel info = new LabStepInfoModel();
            info.BaseInfo = labBaseInfo;
            info.OverView = overViewLabStepData;
            info.Steps.AddRange(GetOrderedSteps());
            info.ConditionGroups.AddRange(condtionGroupDict.Values);
            info.Conditions.AddRange(conditionDict.Values);
            info.KnowledgeCards.AddRange(knowLedgeCardDataDict.Values.OrderBy(card => card.index));
            foreach (var item in subStepConditionGroupDict)
            {
                info.SubStepConditionGroups.Add(item.Key, item.Value);
            }
            return JsonConvert.SerializeObject(info, Formatting.Indented);
        }

        /// <summary>
        /// 用json替换当前的步骤规则数据
        /// </summary>
        public bool JsonToLabStepInfo(string json)
        {
            // Empty input, unparseable JSON and the JSON literal null all return false before
            // Clear, so the current data survives a failed load.
            if (string.IsNullOrEmpty(json))
            {
                return false;
            }

            LabStepInfoModel info;
            try
            {
                info = JsonConvert.DeserializeObject<LabStepInfoModel>(json);
            }
            catch (Exception ex)
            {
                // Parse errors are logged with the message only and reported as false.
                UnityEngine.Debug.LogErrorFormat("[BuildStepDataController] parse lab step info exception: {0}", ex.Message);
                return false;
            }
            if (info == null)
            {
                return false;
            }

            // Items are fed through the Add methods, so null items, empty Ids and repeated Ids are
            // skipped, and the first of a repeated Id wins.
            Clear();
            labBaseInfo = info.BaseInfo ?? new LabBaseInfoModel();
            overViewLabStepData = info.OverView;
            if (info.Steps != null)
            {
                foreach (var step in info.Steps)
                {
                    AddLabStepData(step);
                }
            }
            if (info.ConditionGroups != null)
            {
                foreach (var group in info.ConditionGroups)
                {
                    AddConditionGroupData(group);
                }
            }
            if (info.Conditions != null)
            {
                foreach (var condition in info.Conditions)
                {
                    AddCondition(condition);
                }
            }
            if (info.KnowledgeCards != null)
            {
                foreach (var card in info.KnowledgeCards)
                {
                    AddKnowledgeCardData(card);
                }
            }
            // Sub-step links are copied without EnsureConditionGroup, so a loaded link may name a
            // group that is not in condtionGroupDict.
            if (info.SubStepConditionGroups != null)
            {
                foreach (var item in info.SubStepConditionGroups)
                {
                    if (!string.IsNullOrEmpty(item.Key) && item.Value != null && !string.IsNullOrEmpty(item.Value.groupGuid))
                    {
                        subStepConditionGroupDict[item.Key] = item.Value;
                    }
                }
            }
            return true;
        }

        public string SelectGeneralFaultyInfoToJson()
        {
            // Operations come out in dictionary enumeration order; an empty selection serialises
            // as an empty array.
            List<FaultyOperationData> operations = new List<FaultyOperationData>(selectFaultyOperationDict.Values);
            return JsonConvert.SerializeObject(operations, Formatting.Indented);
        }

        /// <summary>
        /// 用json替换当前已选择的错误操作
        /// </summary>
        public bool JsonToSelectGeneralFaultyInfo(string json)
        {
            // A failed parse returns before the selection is cleared, so the previous selection
            // stays.
            List<FaultyOperationData> operations = ParseFaultyOperations(json);
            if (operations == null)
            {
                return false;
            }

            selectFaultyOperationDict.Clear();
            foreach (var operation in operations)
            {
                if (operation != null && !string.IsNullOrEmpty(operation.Id))
                {
                    selectFaultyOperationDict[operation.Id] = operation;
                }
            }
            return true;
        }

        /// <summary>
        /// 从课件解包目录加载步骤规则文件，文件不存在返回false
        /// </summary>
        public bool LoadLabStepInfoFromFile(string dir)
        {
            // A null or empty dir and a missing or unreadable file all return false with the
            // current data untouched.
            string json = ReadFile(dir, LabStepDataManager.LabStepInfoFileName);
            if (json == null)
            {
                return false;
            }
            return JsonToLabStepInfo(json);
        }

        /// <summary>
        /// 保存步骤规则文件到课件解包目录，没有规则数据时不留文件
        /// </summary>
        public bool SaveLabStepInfoToFile(string dir)
        {
            // Base info and sub-step links are not counted, so data holding only base info deletes
            // the file instead of writing it.
            bool isEmpty = overViewLabStepData == null && stepDataDict.Count == 0 && condtionGroupDict.Count == 0
                && conditionDict.Count == 0 && knowLedgeCardDataDict.Count == 0;
            return WriteFile(dir, LabStepDataManager.LabStepInfoFileName, isEmpty ? null : LabStepInfoToJson());
        }

        /// <summary>
        /// 从课件解包目录加载已选择的错误操作(全军覆没文件)
        /// </summary>
        public bool LoadSelectGeneralFaultyInfo(string dir)
        {
            // The selection is cleared before reading, so unlike LoadLabStepInfoFromFile a missing
            // file leaves an empty selection as well as returning false.
            selectFaultyOperationDict.Clear();
            string json = ReadFile(dir, LabStepDataManager.CommonStepFileName);
            if (json == null)
            {
                return false;
            }
            return JsonToSelectGeneralFaultyInfo(json);
        }

        /// <summary>
        /// 保存已选择的错误操作到课件解包目录，没有选择时不留文件
        /// </summary>
        public bool SaveSelectGeneralFaultyInfo(string dir)
        {
            return WriteFile(dir, LabStepDataManager.CommonStepFileName,
                selectFaultyOperationDict.Count == 0 ? null : SelectGeneralFaultyInfoToJson());
        }

        /// <summary>
        /// 加载配置目录(Configs/Common)下的全部通用错误操作
        /// </summary>
        public bool LoadAllGeneralFaultyInfo(string cfgDir)
        {
            // The catalog is cleared before reading, so any failure leaves it empty.
            faultyOperationDict.Clear();
            string json = ReadFile(cfgDir, LabStepDataManager.GeneralFaultyFileName);
            if (json == null)
            {
                UnityEngine.Debug.LogWarningFormat("[BuildStepDataController] general faulty operations file not found in {0}", cfgDir);
                return false;
            }

            List<FaultyOperationData> operations = ParseFaultyOperations(json);
            if (operations == null)
            {
                return false;
            }
            foreach (var operation in operations)
            {
                // ContainsKey keeps the first entry for a repeated Id, the opposite of
                // JsonToSelectGeneralFaultyInfo.
                if (operation != null && !string.IsNullOrEmpty(operation.Id) && !faultyOperationDict.ContainsKey(operation.Id))
                {
                    faultyOperationDict.Add(operation.Id, operation);
                }
            }
            return true;
        }
        #endregion Ctrl

        #region LabStep
        public LabStepData GetLabStepData(string stepId)
        {
            // Looks only in stepDataDict; the overview's Id is found through FindStep, not here.
            if (string.IsNullOrEmpty(stepId))
            {
                return null;
            }
            LabStepData step;
            stepDataDict.TryGetValue(stepId, out step);
            return step;
        }

        public bool AddLabStepData(LabStepData step)
        {
            // A repeated Id returns false without replacing the stored step; ModifyLabStepData
            // replaces one.
            if (step == null || string.IsNullOrEmpty(step.Id) || stepDataDict.ContainsKey(step.Id))
            {
                return false;
            }
            stepDataDict.Add(step.Id, step);
            stepOrder.Add(step.Id);
            return true;
        }

        /// <summary>
        /// The step's sub-step links go too, and each condition group left with no link is deleted;
        /// conditions stay. The overview cannot be deleted here since GetLabStepData does not see
        /// it.
        /// </summary>
        public bool DeleLabStepData(string stepId)
        {
            LabStepData step = GetLabStepData(stepId);
            if (step == null)
            {
                return false;
            }
            stepDataDict.Remove(stepId);
            stepOrder.Remove(stepId);
            if (step.SubSteps != null)
            {
                foreach (var subStep in step.SubSteps)
                {
                    if (subStep != null)
                    {
                        RemoveSubStepConditionGroup(subStep.SubID);
                    }
                }
            }
            return true;
        }

        public bool DeleLabStepData(LabStepData step)
        {
            if (step == null)
            {
                return false;
            }
            return DeleLabStepData(step.Id);
        }

        public bool ModifyLabStepData(LabStepData step)
        {
            if (step == null)
            {
                return false;
            }
            // Looked up with GetLabStepData, so the overview's Id returns false here; the replaced
            // step keeps its place in stepOrder.
            LabStepData oldStep = GetLabStepData(step.Id);
            if (oldStep == null)
            {
                return false;
            }
            stepDataDict[step.Id] = step;
            // 修改后不再存在的子步骤，去掉其条件组
            if (oldStep != step && oldStep.SubSteps != null)
            {
                // Runs only for a different instance; when the same one is passed back, its
                // SubSteps were edited in place and there is nothing to compare. Example: old S1,
                // S2 and new S2, S3 remove the link of S1 only, and S3 starts with none.
                foreach (var oldSubStep in oldStep.SubSteps)
                {
                    if (oldSubStep != null && FindSubStepIndex(step, oldSubStep.SubID) < 0)
                    {
                        RemoveSubStepConditionGroup(oldSubStep.SubID);
                    }
                }
            }
            return true;
        }
        #endregion LabStep

        #region SubStep
        public bool AddSubStepData(LabStepData step, SubStepData subStep)
        {
            if (step == null)
            {
                return false;
            }
            return AddSubStepData(step.Id, subStep);
        }

        /// <summary>
        /// FindStep lets the overview take sub-steps; the SubSteps list is created on first use,
        /// and a SubID already in the step returns false.
        /// </summary>
        public bool AddSubStepData(string stepId, SubStepData subStep)
        {
            LabStepData step = FindStep(stepId);
            if (step == null || subStep == null || string.IsNullOrEmpty(subStep.SubID))
            {
                return false;
            }
            if (step.SubSteps == null)
            {
                step.SubSteps = new List<SubStepData>();
            }
            if (FindSubStepIndex(step, subStep.SubID) >= 0)
            {
                return false;
            }
            step.SubSteps.Add(subStep);
            return true;
        }

        public bool DeleteSubStepData(LabStepData step, SubStepData subStep)
        {
            if (step == null || subStep == null)
            {
                return false;
            }
            return DeleteSubStepData(step.Id, subStep.SubID);
        }

        public bool DeleteSubStepData(LabStepData step, string subStepId)
        {
            if (step == null)
            {
                return false;
            }
            return DeleteSubStepData(step.Id, subStepId);
        }

        public bool DeleteSubStepData(string stepId, SubStepData subStep)
        {
            if (subStep == null)
            {
                return false;
            }
            return DeleteSubStepData(stepId, subStep.SubID);
        }

        public bool DeleteSubStepData(string stepId, string subStepId)
        {
            LabStepData step = FindStep(stepId);
            // A step that is not found gives index -1 through FindSubStepIndex, so SubSteps is
            // only touched once the step and sub-step both exist.
            int index = FindSubStepIndex(step, subStepId);
            if (index < 0)
            {
                return false;
            }
            step.SubSteps.RemoveAt(index);
            // Only the first sub-step with this SubID is removed; its link and any group it alone
            // used go too.
            RemoveSubStepConditionGroup(subStepId);
            return true;
        }

        public bool ModifySubStepData(LabStepData step, SubStepData subStep)
        {
            if (step == null)
            {
                return false;
            }
            return ModifySubStepData(step.Id, subStep);
        }

        public bool ModifySubStepData(string stepId, SubStepData subStep)
        {
            if (subStep == null)
            {
                return false;
            }
            LabStepData step = FindStep(stepId);
            int index = FindSubStepIndex(step, subStep.SubID);
            if (index < 0)
            {
                return false;
            }
            // Replaces at the same position; the condition group link is keyed by SubID, so it
            // stays with the replacement.
            step.SubSteps[index] = subStep;
            return true;
        }
        #endregion SubStep

        #region ConditionGroup
        public ConditionGroupData GetCondtionGroupDataByID(string groupId)
        {
            if (string.IsNullOrEmpty(groupId))
            {
                return null;
            }
            ConditionGroupData group;
            condtionGroupDict.TryGetValue(groupId, out group);
            return group;
        }

        /// <summary>
        /// A null group, empty Id or repeated Id returns false; the stored group is not replaced.
        /// </summary>
        public bool AddConditionGroupData(ConditionGroupData group)
        {
            if (group == null || string.IsNullOrEmpty(group.Id) || condtionGroupDict.ContainsKey(group.Id))
            {
                return false;
            }
            condtionGroupDict.Add(group.Id, group);
            return true;
        }

        /// <summary>
        /// 删除条件组，关联它的子步骤不再有条件组(条件本身不删)
        /// </summary>
        public bool DeleConditionGroupData(ConditionGroupData group)
        {
            if (group == null || string.IsNullOrEmpty(group.Id) || !condtionGroupDict.Remove(group.Id))
            {
                return false;
            }
            // Keys are collected with ToList first because removing from a dictionary while
            // enumerating it throws.
            var subStepIds = subStepConditionGroupDict.Where(item => item.Value.groupGuid == group.Id).Select(item => item.Key).ToList();
            foreach (var subStepId in subStepIds)
            {
                subStepConditionGroupDict.Remove(subStepId);
            }
            return true;
        }

        /// <summary>
        /// Replacing a group keeps every link to it, since links name the group by Id.
        /// </summary>
        public bool ModifyConditionGroupData(ConditionGroupData group)
        {
            if (group == null || GetCondtionGroupDataByID(group.Id) == null)
            {
                return false;
            }
            condtionGroupDict[group.Id] = group;
            return true;
        }

        /// <summary>
        /// 给子步骤添加条件组，条件组不存在时创建
        /// </summary>
        public bool AddSubStepConditionGroup(SubStepData subStep, ConditionGroupDesc groupDesc)
        {
            // A sub-step holds at most one link: an existing one returns false, and
            // ModifySubStepConditionGroup changes it. Whether the sub-step belongs to any step is
            // not checked.
            if (subStep == null || string.IsNullOrEmpty(subStep.SubID) || groupDesc == null || string.IsNullOrEmpty(groupDesc.groupGuid))
            {
                return false;
            }
            if (subStepConditionGroupDict.ContainsKey(subStep.SubID))
            {
                return false;
            }
            subStepConditionGroupDict.Add(subStep.SubID, groupDesc);
            // Reuses a group with this Id if present, else adds an empty one.
            EnsureConditionGroup(groupDesc.groupGuid);
            return true;
        }

        /// <summary>
        /// 去掉子步骤的条件组，没有其它子步骤使用时删除该条件组
        /// </summary>
        public bool DeleteSubStepConditionGroup(SubStepData subStep)
        {
            if (subStep == null)
            {
                return false;
            }
            return RemoveSubStepConditionGroup(subStep.SubID);
        }

        public bool ModifySubStepConditionGroup(SubStepData subStep, ConditionGroupDesc groupDesc)
        {
            if (subStep == null || string.IsNullOrEmpty(subStep.SubID) || groupDesc == null || string.IsNullOrEmpty(groupDesc.groupGuid))
            {
                return false;
            }
            ConditionGroupDesc oldDesc;
            if (!subStepConditionGroupDict.TryGetValue(subStep.SubID, out oldDesc))
            {
                return false;
            }
            string oldGroupId = oldDesc.groupGuid;
            // The map is updated before RemoveUnusedConditionGroup so the old link no longer
            // counts. Example: S1 and S2 both use G1; moving S1 to G2 creates G2 if missing and
            // keeps G1 because S2 still names it.
            subStepConditionGroupDict[subStep.SubID] = groupDesc;
            EnsureConditionGroup(groupDesc.groupGuid);
            if (oldGroupId != groupDesc.groupGuid)
            {
                RemoveUnusedConditionGroup(oldGroupId);
            }
            return true;
        }

        /// <summary>
        /// Returns the link held for the sub-step's SubID, or null when it has none.
        /// </summary>
        public ConditionGroupDesc GetSubStepConditionGroupDesc(SubStepData subStep)
        {
            if (subStep == null || string.IsNullOrEmpty(subStep.SubID))
            {
                return null;
            }
            ConditionGroupDesc groupDesc;
            subStepConditionGroupDict.TryGetValue(subStep.SubID, out groupDesc);
            return groupDesc;
        }
        #endregion ConditionGroup

        #region Condition
        public ConditionData GetConditionDataByID(string conditionId)
        {
            if (string.IsNullOrEmpty(conditionId))
            {
                return null;
            }
            ConditionData condition;
            conditionDict.TryGetValue(conditionId, out condition);
            return condition;
        }

        public bool AddCondition(ConditionData condition)
        {
            if (condition == null || string.IsNullOrEmpty(condition.Id) || conditionDict.ContainsKey(condition.Id))
            {
                return false;
            }
            conditionDict.Add(condition.Id, condition);
            return true;
        }

        public bool DeleCondition(ConditionData condition)
        {
            if (condition == null || string.IsNullOrEmpty(condition.Id))
            {
                return false;
            }
            // Only the condition is removed; no condition group is changed.
            return conditionDict.Remove(condition.Id);
        }

        public bool ModifyCondition(ConditionData condition)
        {
            if (condition == null || GetConditionDataByID(condition.Id) == null)
            {
                return false;
            }
            conditionDict[condition.Id] = condition;
            return true;
        }
        #endregion Condition

        #region KnowledgeCard
        public KnowledgeCardData GetKnowledgeCardData(string cardId)
        {
            if (string.IsNullOrEmpty(cardId))
            {
                return null;
            }
            KnowledgeCardData card;
            knowLedgeCardDataDict.TryGetValue(cardId, out card);
            return card;
        }

        /// <summary>
        /// Card Ids are unique; the card's index only affects the order used when serialising.
        /// </summary>
        public bool AddKnowledgeCardData(KnowledgeCardData card)
        {
            if (card == null || string.IsNullOrEmpty(card.Id) || knowLedgeCardDataDict.ContainsKey(card.Id))
            {
                return false;
            }
            knowLedgeCardDataDict.Add(card.Id, card);
            return true;
        }

        /// <summary>
        /// Removing a card leaves the other cards' index values as they are.
        /// </summary>
        public bool DeleKnowledgeCardData(string cardId)
        {
            if (string.IsNullOrEmpty(cardId))
            {
                return false;
            }
            return knowLedgeCardDataDict.Remove(cardId);
        }

        public bool DeleKnowledgeCardData(KnowledgeCardData card)
        {
            if (card == null)
            {
                return false;
            }
            return DeleKnowledgeCardData(card.Id);
        }

        public bool ModifyKnowledgeCardData(KnowledgeCardData card)
        {
            if (card == null || GetKnowledgeCardData(card.Id) == null)
            {
                return false;
            }
            knowLedgeCardDataDict[card.Id] = card;
            return true;
        }
        #endregion KnowledgeCard

        #region Help
        /// <summary>
        /// Drops Ids no longer in stepDataDict and appends Ids added there directly, in dictionary
        /// enumeration order, then sorts by StepIndex. Example: stepOrder A, B, C with B removed
        /// and D added directly gives A, C, D; with StepIndex 1, 0, 1 the result is C, A, D.
        /// </summary>
        private List<LabStepData> GetOrderedSteps()
        {
            // StepDataDict 可被直接修改，先与添加顺序同步
            stepOrder.RemoveAll(id => !stepDataDict.ContainsKey(id));
            foreach (var id in stepDataDict.Keys)
            {
                if (!stepOrder.Contains(id))
                {
                    stepOrder.Add(id);
                }
            }
            // OrderBy 是稳定排序，StepIndex 相同的保持添加顺序
            return stepOrder.Select(id => stepDataDict[id]).OrderBy(step => step.StepIndex).ToList();
        }

        /// <summary>
        /// 查找步骤，包括实验操作总览
        /// </summary>
        private LabStepData FindStep(string stepId)
        {
            // The overview is returned only when stepDataDict has no step with this Id; a stored
            // step with the same Id takes precedence.
            LabStepData step = GetLabStepData(stepId);
            if (step == null && overViewLabStepData != null && !string.IsNullOrEmpty(stepId) && overViewLabStepData.Id == stepId)
            {
                step = overViewLabStepData;
            }
            return step;
        }

        /// <summary>
        /// -1 for a null step, a null SubSteps list or an empty SubID; otherwise the index of the
        /// first match, null entries skipped.
        /// </summary>
        private static int FindSubStepIndex(LabStepData step, string subStepId)
        {
            if (step == null || step.SubSteps == null || string.IsNullOrEmpty(subStepId))
            {
                return -1;
            }
            return step.SubSteps.FindIndex(subStep => subStep != null && subStep.SubID == subStepId);
        }

        private void EnsureConditionGroup(string groupId)
        {
            if (!condtionGroupDict.ContainsKey(groupId))
            {
                // Created with an empty Conditions string, so after this call the link always
                // names a stored group.
                condtionGroupDict.Add(groupId, new ConditionGroupData { Id = groupId, Conditions = string.Empty });
            }
        }

        /// <summary>
        /// False when there is no link for the SubID; otherwise the link goes and its group is
        /// deleted if no other link names it.
        /// </summary>
        private bool RemoveSubStepConditionGroup(string subStepId)
        {
            ConditionGroupDesc groupDesc;
            if (string.IsNullOrEmpty(subStepId) || !subStepConditionGroupDict.TryGetValue(subStepId, out groupDesc))
            {
                return false;
            }
            subStepConditionGroupDict.Remove(subStepId);
            RemoveUnusedConditionGroup(groupDesc.groupGuid);
            return true;
        }

        /// <summary>
        /// A linear scan over all links; the group stays while any link still names it. Groups
        /// added through AddConditionGroupData fall under this too: once their last link is removed
        /// they are deleted.
        /// </summary>
        private void RemoveUnusedConditionGroup(string groupId)
        {
            if (string.IsNullOrEmpty(groupId))
            {
                return;
            }
            foreach (var groupDesc in subStepConditionGroupDict.Values)
            {
                if (groupDesc.groupGuid == groupId)
                {
                    return;
                }
            }
            condtionGroupDict.Remove(groupId);
        }

        /// <summary>
        /// Null for empty input, for JSON that fails to parse (logged), and for the literal null;
        /// callers treat all of these as failure.
        /// </summary>
        private static List<FaultyOperationData> ParseFaultyOperations(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            try
            {
                return JsonConvert.DeserializeObject<List<FaultyOperationData>>(json);
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogErrorFormat("[BuildStepDataController] parse faulty operations exception: {0}", ex.Message);
                return null;
            }
        }

        /// <summary>
        /// 读取目录下的文件，不存在或读取失败返回null
        /// </summary>
        private static string ReadFile(string dir, string fileName)
        {
            // An empty dir is treated like a missing file; read errors are logged and also give
            // null, so callers cannot tell the cases apart.
            if (string.IsNullOrEmpty(dir))
            {
                return null;
            }
            string path = Path.Combine(dir, fileName);
            if (!File.Exists(path))
            {
                return null;
            }
            try
            {
                return File.ReadAllText(path);
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogErrorFormat("[BuildStepDataController] read {0} exception: {1}", path, ex.Message);
                return null;
            }
        }

        /// <summary>
        /// 写入目录下的文件，json为null时删除该文件
        /// </summary>
        private static bool WriteFile(string dir, string fileName, string json)
        {
            if (string.IsNullOrEmpty(dir))
            {
                return false;
            }
            string path = Path.Combine(dir, fileName);
            try
            {
                // A null json means there is nothing to save: the file is deleted if present, and
                // true is returned either way.
                if (json == null)
                {
                    if (File.Exists(path))
                    {
                        File.Delete(path);
                    }
                    return true;
                }
                // Creates the directory, and any missing parents, before writing; IO errors from
                // either step are logged and return false.
                Directory.CreateDirectory(dir);
                File.WriteAllText(path, json);
                return true;
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogErrorFormat("[BuildStepDataController] write {0} exception: {1}", path, ex.Message);
                return false;
            }
        }
        #endregion Help
    }
}

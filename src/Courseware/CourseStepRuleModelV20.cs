/*
 * Manages the rule data of a lab courseware, such as steps, sub steps, condition groups,
 * conditions, knowledge cards and selected faulty operations, using two BuildStepDataController
 * stores: the shared singleton that Load fills and Pack saves, and the private working copy
 * m_tempData that every edit method changes. CopySrcToTemp and CopyTempToSrc move data between the
 * two as JSON text, so edits reach disk only after CopyTempToSrc runs before Pack. Loading
 * rewrites resource file names into full paths under the course's resource folder. Packing copies
 * those files into the target's resource folder, saves bare file names, and then points memory at
 * the packed folder. Every successful edit raises the dirty callback registered through
 * IRedStateNode.
 */
using LabStepComponent.Controller;
using LabStepComponent.Model;
using UnityEngine;
using BuildLabStepData.Controller;
using BuildLabStepData.Model;
using LabStepComponent;
using LitJson;
using RalvoRo.PlayerCore.RedSys;
using RalvoRo.PlayerCore.Player;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalvoRo.PlayerCore.Courseware
{ 
    /// <summary>
    /// 实验课件规则模型2.0
    /// </summary>
    internal class CourseStepRuleModelV20 : CourseStepRuleModel, IRedStateNode
    {
        #region RedState
        /// <summary>
        /// Multicast callback that listeners join through RegisterStateChange; it stays null until
        /// the first registration, so InvokeStateChange must use a null-conditional call.
        /// </summary>
        private System.Action<bool> stateChangeAction;
        #endregion RedState
        #region BuildStepData
        /// <summary>
        /// 构建课件数据对象
        /// </summary>
        protected BuildStepDataController m_tempData = new BuildStepDataController();
        #endregion BuildStepData

        #region Path
        /// <summary>
        /// Folder passed to the last successful Load call; it stays empty until then, and
        /// IsSelectFaultyFileExist builds its path from it.
        /// </summary>
        protected string m_srcPath = string.Empty;
        #endregion Path
        /// <summary>
        /// 课件是否有化学步骤
        /// </summary>
        private bool isCfgExist = false;
        //实验课件插件2.0初始化时加载共通配置
        public CourseStepRuleModelV20()
        {
            // Every construction loads the shared general faulty-operation configuration into the
            // singleton, from the Configs/Common folder under the player's configs path.
            string commonCfgPath = System.IO.Path.Combine(PlayerCoreEntry.CoursePlayer.ConfigsPath, "Configs/Common");
            LabStepSingleton<BuildStepDataController>.Instance.LoadAllGeneralFaultyInfo(commonCfgPath);
        }
        #region Properties
        //没加载所以false
        public override bool IsCfgExist
        {
            get
            {
                // Set only by Load, from the result of reading the rule file, and reset to false
                // by Clear.
                return isCfgExist;
            }
        }
        /// <summary>
        /// 课件配置文件基础信息
        /// </summary>
        public override LabBaseInfoModel BasicInfo
        {
            get
            {
                // Reads from the working copy, not from the singleton, so it reflects unsaved
                // edits.
                return m_tempData.GetLabBaseInfo();
            }
            set
            {
                var tempData = m_tempData.GetLabBaseInfo();
                // The == check skips both the write and the dirty notification when the same value
                // is assigned again; for a class type this compares references unless
                // LabBaseInfoModel overloads the operator.
                if (tempData == value)
                    return;

                // Only the working copy changes; the singleton gets the new info at the next
                // CopyTempToSrc.
                m_tempData.SetLabBaseInfo(value);
                InvokeStateChange();
            }
        }
        /// <summary>
        /// 实验操作总览
        /// </summary>
        public override LabStepData Overview
        {
            get { return m_tempData.OverViewLabStepData; }
            set
            {
                // Same guard as BasicInfo: assigning the current overview again neither writes nor
                // marks the model dirty, which is what lets Clear assign null without raising a
                // second event when the overview is already null.
                var curOverview = m_tempData.OverViewLabStepData;
                if (curOverview == value)
                    return;

                m_tempData.ModifyOverViewLabStepData(value);
                InvokeStateChange();
            }
        }
        #endregion Properties
        #region Ctrl
        /// <summary>
        /// 将缓存数据库的最新的实验数据加载到临时管理数据对象
        /// 要把注解、结果、错误文件一起处理
        /// </summary>
        public override void CopySrcToTemp()
        {
            //先清除临时数据,不然会有残留
            m_tempData.Clear();
            // Selected faulty operations live apart from the step data, so Clear alone would leave
            // earlier selections behind.
            m_tempData.ClearSelectFaultyOperationDatas();
            // One buffer is reused for both JSON hand-offs below: first the step info, then the
            // selected faulty operations.
            string tempResult = string.Empty;
            //复制的时候发现没有跟着拷贝全军覆没的内容，所以补充一下
            //复制注解操作，主要是把实时数据源的数据往临时数据上面复制。
            tempResult = LabStepSingleton<BuildStepDataController>.Instance.LabStepInfoToJson();
            // The working copy rebuilds its steps, conditions, cards and overview from the
            // singleton's serialized step info.
            m_tempData.JsonToLabStepInfo(tempResult);
            //复制
            tempResult = LabStepSingleton<BuildStepDataController>.Instance.SelectGeneralFaultyInfoToJson();
            // Selected faulty operations travel separately, so without this line the working copy
            // would start with no selections after a reload.
            m_tempData.JsonToSelectGeneralFaultyInfo(tempResult);
            //重新排下标
            m_tempData.ResetLabStepDataIndex();
            // Both stores are re-indexed so their step indices agree after the copy.
            LabStepSingleton<BuildStepDataController>.Instance.ResetLabStepDataIndex();
        }
        /// <summary>
        /// 将临时管理数据对象的数据复制到缓存数据库
        /// 要把注解、结果、错误文件一起处理
        /// </summary>
        public override void CopyTempToSrc()
        {
            //先清除缓存数据
            LabStepSingleton<BuildStepDataController>.Instance.Clear();
            // Mirror of CopySrcToTemp in the other direction: the singleton is wiped, including
            // its selections, before it receives the working copy's JSON.
            LabStepSingleton<BuildStepDataController>.Instance.ClearSelectFaultyOperationDatas();
            string tempResult = m_tempData.LabStepInfoToJson();
            // The parse result is kept in a local, but the method returns nothing and carries on
            // either way.
            bool bResult = LabStepSingleton<BuildStepDataController>.Instance.JsonToLabStepInfo(tempResult);
            tempResult = m_tempData.SelectGeneralFaultyInfoToJson();
            LabStepSingleton<BuildStepDataController>.Instance.JsonToSelectGeneralFaultyInfo(tempResult);
            // Re-indexing both sides keeps the step order the same in the editor view and in the
            // data that Pack will save.
            m_tempData.ResetLabStepDataIndex();
            LabStepSingleton<BuildStepDataController>.Instance.ResetLabStepDataIndex();
        }
        /// <summary>
        /// 加载实验课件规则数据
        /// 里面也包含了拷贝操作。
        /// </summary>
        /// <param name="srcDir"></param>
        /// <returns></returns>
        public override bool Load(string srcDir)
        {
            //从文件加载对应的数据加载到缓存数据库里面去
            LabStepSingleton<BuildStepDataController>.Instance.Clear();
            // Clear may not drop the overview step, so it is reset here to keep a previous
            // course's overview out of a course file that has none.
            LabStepSingleton<BuildStepDataController>.Instance.ModifyOverViewLabStepData(null);
            //把注释也加载出来。
            isCfgExist = LabStepSingleton<BuildStepDataController>.Instance.LoadLabStepInfoFromFile(srcDir);
            // Resource names read from the file become full paths under srcDir/resource/, or empty
            // when the file is missing; this runs on the singleton before the copy so the working
            // copy gets the resolved paths.
            LoadPic(isCfgExist, srcDir);
            //错误操作注解
            LabStepSingleton<BuildStepDataController>.Instance.LoadSelectGeneralFaultyInfo(srcDir);
            // The copy runs after all loading so the working copy sees the finished singleton
            // state, paths included.
            CopySrcToTemp();
            // Recorded only after the load steps, so a load that throws leaves the previous path
            // in place.
            m_srcPath = srcDir;
            // Returns whether the rule file was read; selections and pictures are still processed
            // when it was not, though LoadPic then does nothing.
            return isCfgExist;
        }
        /// <summary>
        /// 将缓存数据库的数据重新打包成实验课件规则数据
        /// </summary>
        /// <param name="dstDir"></param>
        /// <returns></returns>
        public override bool Pack(string dstDir)
        {
            // 将资源文件拷贝复制到相应目录，设置对象相对文件名称，便于迁移
            try
            {
                // Copies each referenced resource into dstDir/resource/ and replaces its path with
                // the bare file name, so the files saved next hold names relative to that folder;
                // any exception from this stage is swallowed and saving still runs.
                PackPicModel(dstDir);
            }
            catch
            {

            }
            //保存到本地操作
            //json格式数据
            bool saveResult = LabStepSingleton<BuildStepDataController>.Instance.SaveLabStepInfoToFile(dstDir);
            // Saves the singleton, not the working copy, so edits must have been pushed with
            // CopyTempToSrc first.
            LabStepSingleton<BuildStepDataController>.Instance.SaveSelectGeneralFaultyInfo(dstDir);
            // After saving, the in-memory bare names are turned back into full paths under
            // dstDir/resource/, so the singleton keeps pointing at usable files; m_tempData is not
            // touched.
            TempPicPath(dstDir);

            // Only the result of saving the step info is reported; the faulty-selection save and
            // path rewrites do not affect it.
            return saveResult;
        }

        /// <summary>
        /// 清除实验课件规则数据
        /// </summary>
        public override void Clear()
        {
            //先清总览避免事件重复执行
            Overview = null;
            // Both stores are emptied, though Clear is not shown to remove selected faulty
            // operations; ClearFaultyOperations handles those.
            LabStepSingleton<BuildStepDataController>.Instance.Clear();
            m_tempData.Clear();

            // Reset so IsCfgExist reports false until the next Load.
            isCfgExist = false;
            // Raised without a check, so listeners see the model as dirty after Clear even when it
            // was already empty.
            InvokeStateChange();
        }
        #endregion Ctrl

        #region FaultyOperation
        /// <summary>
        /// 错误操作注解
        /// </summary>
        public override System.Collections.Generic.ICollection<FaultyOperationData> FaultyOperations
        {
            get
            {
                // A new list is built on every read, so callers may change it without touching the
                // singleton's dictionary.
                System.Collections.Generic.List<FaultyOperationData> faultyOpList = new System.Collections.Generic.List<FaultyOperationData>();
                // Reads the singleton, unlike SelectFaultyOperations' editing counterparts, so it
                // lists every faulty operation known to the shared store.
                foreach (KeyValuePair<string, FaultyOperationData> info in LabStepSingleton<BuildStepDataController>.Instance.FaultyOperationDict)
                {
                    faultyOpList.Add(info.Value);
                }

                return faultyOpList;
            }
        }
        /// <summary>
        /// 已选择的错误操作步骤
        /// </summary>
        public override System.Collections.Generic.ICollection<FaultyOperationData> SelectFaultyOperations
        {
            get
            {
                // Also read from the singleton, whereas Add, Remove, IsSelectFaultyOperation and
                // the score read m_tempData, so this list shows the working copy's selections only
                // after CopyTempToSrc.
                System.Collections.Generic.List<FaultyOperationData> selectFaultyOpList = new System.Collections.Generic.List<FaultyOperationData>();
                foreach (KeyValuePair<string, FaultyOperationData> info in LabStepSingleton<BuildStepDataController>.Instance.SelectFaultyOperationDict)
                {
                    selectFaultyOpList.Add(info.Value);
                }

                return selectFaultyOpList;
            }
        }

        /// <summary>
        /// 获取选择错误操作的得分
        /// </summary>
        /// <returns></returns>
        public override int GetSelectFaultyOperationScore()
        {
            // 场景内只有一个错误操作信息,因此不需要遍历,configs的common中的错误操作是一个错误操作，但也不在这里面
            if (m_tempData.SelectFaultyOperationDict != null && m_tempData.SelectFaultyOperationDict.Count > 0)
                return m_tempData.SelectFaultyOperationDict.FirstOrDefault().Value.Score;

            // -1 means nothing is selected or the selection dictionary is null; otherwise the
            // score of whichever entry the dictionary enumerates first is returned.
            return -1;
        }
        /// <summary>
        /// 添加已选择的错误操作步骤
        /// </summary>
        /// <param name="operation"></param>
        public override void AddSelectFaultyOperation(FaultyOperationData operation)
        {
            // Duplicates are detected by Id over the values, and the dictionary key is that same
            // Id, so adding a second object with an existing Id is a silent no-op rather than an
            // exception.
            foreach (KeyValuePair<string, FaultyOperationData> info in m_tempData.SelectFaultyOperationDict)
            {
                if (info.Value.Id == operation.Id)
                    return;
            }

            // The operation's Id becomes the key, so Remove and this lookup stay consistent.
            m_tempData.SelectFaultyOperationDict.Add(operation.Id, operation);
            
            // Raised only when an entry was really added.
            InvokeStateChange();
        }
        /// <summary>
        /// 是否已经选择指定的错误操作步骤
        /// </summary>
        /// <param name="operation"></param>
        /// <returns></returns>
        public override bool IsSelectFaultyOperation(FaultyOperationData operation)
        {
            // Matches by Id, not by reference, so a different object with the same Id counts as
            // selected.
            foreach (KeyValuePair<string, FaultyOperationData> info in m_tempData.SelectFaultyOperationDict)
            {
                if (info.Value.Id == operation.Id)
                    return true;
            }

            return false;
        }
        /// <summary>
        /// 判断全军覆没文件是否存在
        /// </summary>
        /// <returns></returns>
        public override bool IsSelectFaultyFileExist()
        {
            // Plain string concatenation, so the result names the file only when m_srcPath ends in
            // a separator or the file name starts with one; before any Load, m_srcPath is empty
            // and the name is used alone.
            string path = m_srcPath + LabStepDataManager.CommonStepFileName;
            // Backslashes become forward slashes to match the other path handling here.
            path = path.Replace("\\", "/");
            return System.IO.File.Exists(path);
        }

        /// <summary>
        /// 移除错误操作步骤
        /// </summary>
        /// <param name="operation"></param>
        public override void RemoveSelectFaultyOperation(FaultyOperationData operation)
        {
            // Matches by Id and removes the matching key; a missing operation leaves the
            // dictionary unchanged and raises no event.
            foreach (KeyValuePair<string, FaultyOperationData> info in m_tempData.SelectFaultyOperationDict)
            {
                if (info.Value.Id == operation.Id)
                {
                    // Removing from a dictionary during its own foreach is allowed only because
                    // the loop is left right after; continuing would throw on the next iteration.
                    m_tempData.SelectFaultyOperationDict.Remove(info.Key);
                    InvokeStateChange();
                    return;
                }
            }
        }

        /// <summary>
        /// 清空所有错误操作选择
        /// </summary>
        public override void ClearFaultyOperations()
        {
            // Clears the selections in both stores at once, so no CopyTempToSrc is needed for the
            // removal to reach the singleton.
            m_tempData.ClearSelectFaultyOperationDatas();
            LabStepSingleton<BuildStepDataController>.Instance.ClearSelectFaultyOperationDatas();
            InvokeStateChange();
        }
        #endregion FaultyOperation
        #region LabStep
        /// <summary>
        /// 实验操作步骤
        /// </summary>
        public override System.Collections.Generic.ICollection<LabStepData> Steps
        {
            get
            {
                // Built fresh from the working copy on each read, and costs a full sort each time;
                // GetSubStep reads it inside its search.
                System.Collections.Generic.List<LabStepData> labStepDataList = new List<LabStepData>();
                foreach (KeyValuePair<string, LabStepData> info in m_tempData.StepDataDict)
                {
                    labStepDataList.Add(info.Value);
                }
                //从小到大递增排序
                labStepDataList.Sort(delegate (LabStepData item1, LabStepData item2) { return item1.StepIndex - item2.StepIndex; });
                // Ordered by StepIndex ascending; for indices 3, 1, 2 the list comes back as 1, 2,
                // 3. The comparer subtracts indices, so it relies on them staying small.
                return labStepDataList;
            }
        }
        /// <summary>
        /// 根据步骤数据唯一Guid获取实验步骤
        /// </summary>
        /// <param name="stepGuid"></param>
        /// <returns></returns>
        public override LabStepData GetStep(string stepGuid)
        {
            // Reads the working copy; results depend on how m_tempData looks up the guid.
            return m_tempData.GetLabStepData(stepGuid);
        }
        /// <summary>
        /// 添加实验步骤，实验操作步骤数据唯一Guid由本方法生成
        /// </summary>
        /// <param name="step"></param>
        /// <returns></returns>
        public override bool AddStep(LabStepData step)
        {
            // A null step is logged and rejected before any state change.
            if (step == null)
            {
                UnityEngine.Debug.LogErrorFormat("[CourseStepRuleModelV20] AddStep: step is null!");
                return false;
            }
            // A missing Id is filled with a new GUID on the caller's own object, so the caller
            // sees the assigned Id after the call; an existing Id is kept.
            if(string.IsNullOrEmpty(step.Id))
            {
                step.Id = Guid.NewGuid().ToString();
            }
            
            // The dirty event fires only when the working copy accepts the step.
            bool insertResult = m_tempData.AddLabStepData(step);
            if (insertResult)
            {
                InvokeStateChange();
            }
            return insertResult;
        }
        /// <summary>
        /// 根据步骤Guid删除实验操作步骤
        /// </summary>
        /// <param name="stepGuid"></param>
        /// <returns></returns>
        public override bool DeleteStep(string stepGuid)
        {
            // Both DeleteStep overloads change the working copy only and notify only on success.
            bool deletResult = m_tempData.DeleLabStepData(stepGuid);
            if (deletResult)
            {
                InvokeStateChange();
            }

            return deletResult;
        }
        /// <summary>
        /// 删除实验操作步骤
        /// </summary>
        /// <param name="step"></param>
        /// <returns></returns>
        public override bool DeleteStep(LabStepData step)
        {
            // Same contract as the guid overload; which one removes which entry depends on
            // m_tempData.
            bool deletResult = m_tempData.DeleLabStepData(step);
            if (deletResult)
            {
                InvokeStateChange();
            }

            return deletResult;
        }
        /// <summary>
        /// 变更实验操作步骤
        /// </summary>
        /// <param name="step"></param>
        /// <returns></returns>
        public override bool ModifyStep(LabStepData step)
        {
            // Changes the working copy and marks dirty only when the update succeeds.
            bool updateResult = m_tempData.ModifyLabStepData(step);
            if (updateResult)
            {
                InvokeStateChange();
            }

            return updateResult;
        }
        #endregion LabStep
        #region SubStep
        /// <summary>
        /// 添加实验操作子步骤，实验操作子步骤数据唯一Guid由本方法生成
        /// </summary>
        /// <param name="step"></param>
        /// <param name="subStep"></param>
        /// <returns></returns>
        public override bool AddSubStep(LabStepData step, SubStepData subStep)
        {
            // Only the sub step is null-checked; the step argument is passed on unchecked.
            if (subStep == null)
            {
                UnityEngine.Debug.LogErrorFormat("[CourseStepRuleModelV20] AddSubStep: sub step is null!");
                return false;
            }
            // 添加guid
            GenerateSubStepGuid(subStep);
            // GenerateSubStepGuid has already given the sub step an id, so m_tempData always
            // receives a non-empty SubID.
            bool insertResult = m_tempData.AddSubStepData(step, subStep);
            if (insertResult)
            {
                InvokeStateChange();
            }

            return insertResult;
        }
        /// <summary>
        /// 添加实验操作子步骤，实验操作子步骤数据唯一Guid由本方法生成
        /// </summary>
        /// <param name="stepGuid"></param>
        /// <param name="subStep"></param>
        /// <returns></returns>
        public override bool AddSubStep(string stepGuid, SubStepData subStep)
        {
            if (subStep == null)
            {
                UnityEngine.Debug.LogErrorFormat("[CourseStepRuleModelV20] AddSubStep: sub step is null!");
                return false;
            }
            // 添加guid
            GenerateSubStepGuid(subStep);
            // Same as the overload above, with the parent step named by guid.
            bool insertResult = m_tempData.AddSubStepData(stepGuid, subStep);
            if (insertResult)
            {
                InvokeStateChange();
            }

            return insertResult;
        }
        /// <summary>
        /// 根据子步骤数据唯一Guid获取实验子步骤
        /// </summary>
        /// <param name="subStepGuid"></param>
        /// <returns></returns>
        public override SubStepData GetSubStep(string subStepGuid)
        {
            SubStepData subStepData = null;
            // Empty or null guids return null at once; otherwise sub steps are searched in
            // StepIndex order and the first SubID match wins.
            if (!string.IsNullOrEmpty(subStepGuid) && this.Steps != null)
            {
                foreach (var step in this.Steps)
                {
                    if (null != step.SubSteps && step.SubSteps.Count > 0)
                    {
                        // Index loop over a step's own SubSteps list, so the returned object is
                        // the live one held by the working copy.
                        for (int i = 0; i < step.SubSteps.Count; ++i)
                        {
                            if (step.SubSteps[i].SubID == subStepGuid)
                                return step.SubSteps[i];
                        }
                    }
                }
            }

            // Still null here, meaning no sub step matched.
            return subStepData;
        }
        /// <summary>
        /// 根据步骤数据和子步骤数据，删除实验步骤下的子步骤数据
        /// </summary>
        /// <param name="step"></param>
        /// <param name="subStep"></param>
        /// <returns></returns>
        public override bool DeleteSubStep(LabStepData step, SubStepData subStep)
        {
            // All four DeleteSubStep overloads forward to the working copy and raise the dirty
            // event only on success.
            bool deletResult = m_tempData.DeleteSubStepData(step, subStep);
            if (deletResult)
            {
                InvokeStateChange();
            }

            return deletResult;
        }
        /// <summary>
        /// 根据步骤数据和子步骤数据Guid，删除实验步骤下的子步骤数据
        /// </summary>
        /// <param name="step"></param>
        /// <param name="subStepGuid"></param>
        /// <returns></returns>
        public override bool DeleteSubStep(LabStepData step, string subStepGuid)
        {
            // Parent given as data, sub step given by guid.
            bool deletResult = m_tempData.DeleteSubStepData(step, subStepGuid);
            if (deletResult)
            {
                InvokeStateChange();
            }

            return deletResult;
        }
        /// <summary>
        /// 根据步骤Guid和子步骤数据，删除实验步骤下的子步骤数据
        /// </summary>
        /// <param name="stepGuid"></param>
        /// <param name="subStep"></param>
        /// <returns></returns>
        public override bool DeleteSubStep(string stepGuid, SubStepData subStep)
        {
            // Parent given by guid, sub step given as data.
            bool deletResult = m_tempData.DeleteSubStepData(stepGuid, subStep);
            if (deletResult)
            {
                InvokeStateChange();
            }

            return deletResult;
        }
        /// <summary>
        /// 根据步骤Guid和子步骤数据Guid，删除实验步骤下的子步骤数据
        /// </summary>
        /// <param name="stepGuid"></param>
        /// <param name="subStepGuid"></param>
        /// <returns></returns>
        public override bool DeleteSubStep(string stepGuid, string subStepGuid)
        {
            // Both parent and sub step given by guid.
            bool deletResult = m_tempData.DeleteSubStepData(stepGuid, subStepGuid);
            if (deletResult)
            {
                InvokeStateChange();
            }
            return deletResult;
        }
        /// <summary>
        /// 修改实验操作子步骤
        /// </summary>
        /// <param name="step"></param>
        /// <param name="subStep"></param>
        /// <returns></returns>
        public override bool ModifySubStep(LabStepData step, SubStepData subStep)
        {
            // Changes the sub step in the working copy and marks dirty on success.
            bool updateResult = m_tempData.ModifySubStepData(step, subStep);
            if (updateResult)
            {
                InvokeStateChange();
            }

            return updateResult;
        }
        /// <summary>
        /// 修改实验操作子步骤
        /// </summary>
        /// <param name="stepGuid"></param>
        /// <param name="subStep"></param>
        /// <returns></returns>
        public override bool ModifySubStep(string stepGuid, SubStepData subStep)
        {
            // Same, with the parent step named by guid.
            bool updateResult = m_tempData.ModifySubStepData(stepGuid, subStep);
            if (updateResult)
            {
                InvokeStateChange();
            }

            return updateResult;
        }
        /// <summary>
        /// 生成实验操作子步骤唯一Guid
        /// </summary>
        /// <param name="subStepData"></param>
        /// <returns></returns>
        private void GenerateSubStepGuid(SubStepData subStepData)
        {
            // Leaves an existing SubID alone and ignores null, so adding an object that already
            // has an id keeps that id.
            if (null != subStepData && string.IsNullOrEmpty(subStepData.SubID))
            {
                subStepData.SubID = Guid.NewGuid().ToString();
            }
        }
        #endregion SubStep
        #region ConditionGroup
        /// <summary>
        /// 条件组数据字典
        /// </summary>
        public override System.Collections.Generic.ICollection<ConditionGroupData> ConditionGroups
        {
            get
            {
                System.Collections.Generic.List<ConditionGroupData> configGroupDataList = new List<ConditionGroupData>();
                // Unsorted copy of the working copy's condition groups, in dictionary order.
                foreach (KeyValuePair<string, ConditionGroupData> info in m_tempData.CondtionGroupDict)
                {
                    configGroupDataList.Add(info.Value);
                }

                return configGroupDataList;
            }
        }
        /// <summary>
        /// 添加条件组
        /// </summary>
        /// <param name="conditionGroup"></param>
        /// <returns></returns>
        public override bool AddConditionGroup(ConditionGroupData conditionGroup)
        {
            // A null group is logged and rejected.
            if (conditionGroup == null)
            {
                UnityEngine.Debug.LogErrorFormat("[CourseStepRuleModelV20] AddConditionGroup: condition group is null!");
                return false;
            }
            // An empty Id is replaced with a new GUID on the caller's object before insertion.
            if(string.IsNullOrEmpty(conditionGroup.Id))
            {
                conditionGroup.Id = Guid.NewGuid().ToString();
            }
            // Dirty is raised only when the working copy accepts the group.
            bool insertResult = m_tempData.AddConditionGroupData(conditionGroup);
            if (insertResult)
            {
                InvokeStateChange();
            }
            return insertResult;
        }
        /// <summary>
        /// 删除条件组
        /// </summary>
        /// <param name="conditionGroup"></param>
        /// <returns></returns>
        public override bool DeleteConditionGroup(ConditionGroupData conditionGroup)
        {
            // Deleting a group does not delete the conditions its Conditions string refers to;
            // DeleteConditionsByGroup does that.
            bool deletResult = m_tempData.DeleConditionGroupData(conditionGroup);
            if (deletResult)
            {
                InvokeStateChange();
            }

            return deletResult;
        }
        /// <summary>
        /// 修改条件组
        /// </summary>
        /// <param name="conditionGroup"></param>
        /// <returns></returns>
        public override bool ModifyConditionGroup(ConditionGroupData conditionGroup)
        {
            // Forwards to the working copy and marks dirty on success.
            bool updateResult = m_tempData.ModifyConditionGroupData(conditionGroup);
            if (updateResult)
            {
                InvokeStateChange();
            }

            return updateResult;
        }
        /// <summary>
        /// 根据条件组数据唯一Guid获取条件组
        /// </summary>
        /// <param name="groupId"></param>
        /// <returns></returns>
        public override ConditionGroupData GetConditionGroup(string groupId)
        {
            // Result depends on m_tempData; callers such as GetConditionsByGroup check for null.
            return m_tempData.GetCondtionGroupDataByID(groupId);
        }
        /// <summary>
        /// 添加实验子步骤条件组
        /// </summary>
        /// <param name="subStep"></param>
        /// <param name="groupDesc"></param>
        /// <returns></returns>
        public override bool AddSubStepConditionGroup(SubStepData subStep, ConditionGroupDesc groupDesc)
        {
            // Only the group description is null-checked; the sub step is passed on as is.
            if (groupDesc == null)
            {
                UnityEngine.Debug.LogErrorFormat("[CourseStepRuleModelV20] AddSubStepConditionGroup: sub step data is null!");
                return false;
            }
            // A missing groupGuid gets a new GUID on the caller's object.
            if(string.IsNullOrEmpty(groupDesc.groupGuid))
            {
                groupDesc.groupGuid = Guid.NewGuid().ToString();
            }
            // Dirty is raised only when the working copy links the group to the sub step.
            bool insertResult = m_tempData.AddSubStepConditionGroup(subStep, groupDesc);
            if (insertResult)
            {
                InvokeStateChange();
            }
            return insertResult;
        }
        /// <summary>
        /// 删除子步骤条件组
        /// </summary>
        /// <param name="subStep"></param>
        /// <returns></returns>
        public override bool DeleteSubStepConditionGroup(SubStepData subStep)
        {
            // Removes the sub step's group link in the working copy and marks dirty on success.
            bool deletResult = m_tempData.DeleteSubStepConditionGroup(subStep);
            if (deletResult)
            {
                InvokeStateChange();
            }

            return deletResult;
        }
        /// <summary>
        /// 修改子步骤条件组
        /// </summary>
        /// <param name="subStep"></param>
        /// <param name="groupDesc"></param>
        /// <returns></returns>
        public override bool ModifySubStepConditionGroup(SubStepData subStep, ConditionGroupDesc groupDesc)
        {
            // Forwards to the working copy and marks dirty on success.
            bool updateResult = m_tempData.ModifySubStepConditionGroup(subStep, groupDesc);
            if (updateResult)
            {
                InvokeStateChange();
            }

            return updateResult;
        }
        /// <summary>
        /// 根据子步骤获取步骤条件组
        /// </summary>
        /// <param name="subStep"></param>
        /// <returns></returns>
        public override ConditionGroupDesc GetSubStepConditionGroup(SubStepData subStep)
        {
            // Read-only lookup in the working copy; raises no event.
            return m_tempData.GetSubStepConditionGroupDesc(subStep);
        }
        #endregion ConditionGroup
        #region ConditionData
        /// <summary>
        /// 条件数据字典
        /// </summary>
        public override System.Collections.Generic.ICollection<ConditionData> Conditions
        {
            get
            {
                System.Collections.Generic.List<ConditionData> condtionDataList = new List<ConditionData>();
                // Every condition in the working copy, in dictionary order, in a new list.
                foreach (KeyValuePair<string, ConditionData> info in m_tempData.ConditionDict)
                {
                    condtionDataList.Add(info.Value);
                }
                return condtionDataList;
            }
        }
        /// <summary>
        /// 根据条件组获取条件列表
        /// </summary>
        /// <param name="groupGuid"></param>
        /// <returns></returns>
        public override System.Collections.Generic.ICollection<ConditionData> GetConditionsByGroup(string groupGuid)
        {
            // Always returns a list, empty when the group is missing or has no Conditions.
            System.Collections.Generic.List<ConditionData> conditionList = new List<ConditionData>();
            var condtionGroupData = this.GetConditionGroup(groupGuid);
            if (condtionGroupData != null)
            {
                if (!string.IsNullOrEmpty(condtionGroupData.Conditions))
                {
                    // The Conditions string joins condition ids with '+' and '*'; both are used as
                    // separators, so "a+b*c" yields ids a, b and c.
                    string[] datas = condtionGroupData.Conditions.Split(new char[] { '+', '*' });
                    for (int i = 0; i < datas.Length; i++)
                    {
                        // Ids with no matching condition, such as an empty piece from a doubled
                        // separator, are skipped.
                        ConditionData condition = GetCondition(datas[i]);
                        if (condition != null)
                        {
                            conditionList.Add(condition);
                        }
                    }
                }
            }

            return conditionList;
        }

        /// <summary>
        /// Resolves a '*'-joined id list into conditions; empty or null input gives an empty list.
        /// </summary>
        public override System.Collections.Generic.ICollection<ConditionData> GetConditionsByGuids(string guids)
        {
            System.Collections.Generic.List<ConditionData> conditionList = new List<ConditionData>();
            if(!string.IsNullOrEmpty(guids))
            {
                // Only '*' separates here, so a string like "a+b" is looked up as one id, unlike
                // GetConditionsByGroup.
                string[] datas = guids.Split(new char[] { '*' });
                for (int i = 0; i < datas.Length; i++)
                {
                    ConditionData condition = GetCondition(datas[i]);
                    if (condition != null)
                    {
                        conditionList.Add(condition);
                    }
                }
            }

            return conditionList;
        }

        /// <summary>
        /// 根据条件数据唯一Guid获取条件数据
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        public override ConditionData GetCondition(string guid)
        {
            // Lookup in the working copy's condition dictionary.
            return m_tempData.GetConditionDataByID(guid);
        }
        /// <summary>
        /// 添加条件
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        public override bool AddCondition(ConditionData condition)
        {
            if (condition == null)
            {
                UnityEngine.Debug.LogErrorFormat("[CourseStepRuleModelV20] AddConditionData: condition is null!");
                return false;
            }
            // A missing Id is filled in before insertion, so callers can read condition.Id
            // afterwards, as SetConitions does.
            if(string.IsNullOrEmpty(condition.Id))
            {
                condition.Id = Guid.NewGuid().ToString();
            }
            // Dirty is raised only when the working copy accepts the condition.
            bool insertResult = m_tempData.AddCondition(condition);
            if (insertResult)
            {
                InvokeStateChange();
            }
            return insertResult;
        }
        /// <summary>
        /// 设置条件数据
        /// </summary>
        /// <param name="groupGuid"></param>
        /// <param name="conditions"></param>
        public override void SetConitions(string groupGuid, System.Collections.Generic.ICollection<ConditionData> conditions)
        {
            //删除老数据
            System.Collections.Generic.ICollection<ConditionData> oldConditions = this.GetConditionsByGroup(groupGuid);
            // Each DeleteCondition call raises its own dirty event, so listeners may be called
            // many times before the final one.
            foreach (var condtion in oldConditions)
            {
                this.DeleteCondition(condtion);
            }
            // The group is used without a null check, so groupGuid must name an existing group in
            // the working copy.
            var targetGroup = this.GetConditionGroup(groupGuid);
            // When the old Conditions string contains this fixed id literal, the string keeps only
            // that literal; otherwise it is emptied before the new ids are added.
            if (!string.IsNullOrEmpty(targetGroup.Conditions) && targetGroup.Conditions.IndexOf("e4b7c731-82d9-4b6c-8316-123456789000") > -1)
            {
                targetGroup.Conditions = "e4b7c731-82d9-4b6c-8316-123456789000";
            }
            else
            {
                targetGroup.Conditions = string.Empty;
            }
            // Each condition is added and its id appended with '*'; starting from an empty string,
            // adding c2 then c3 gives "c2*c3", and starting from the kept literal L gives
            // "L*c2*c3".
            foreach (var condition in conditions)
            {
                // Called before the id is read so that a GUID created by AddCondition is what gets
                // appended; the id is appended whether or not the insert succeeds.
                this.AddCondition(condition);
                if (string.IsNullOrEmpty(targetGroup.Conditions))
                {
                    targetGroup.Conditions = condition.Id;
                }
                else
                {
                    // Only '*' is used when composing, so groups rebuilt here never contain '+'.
                    targetGroup.Conditions = string.Format("{0}*{1}", targetGroup.Conditions, condition.Id);
                }
            }

            // 设置后直接Dirty为true
            InvokeStateChange();
        }

        /// <summary>
        /// Variant that stores a caller-built Conditions expression, which may mix '+' and '*',
        /// instead of composing one.
        /// </summary>
        public override void SetConitions(string groupGuid, System.Collections.Generic.ICollection<ConditionData> conditions, string conditionsDesc)
        {
            // A null or empty description falls back to the composing overload.
            if (string.IsNullOrEmpty(conditionsDesc))
            {
                this.SetConitions(groupGuid, conditions);
            }
            else
            {
                //删除老数据
                System.Collections.Generic.ICollection<ConditionData> oldConditions = this.GetConditionsByGroup(groupGuid);
                foreach (var condtion in oldConditions)
                {
                    this.DeleteCondition(condtion);
                }
                var targetGroup = this.GetConditionGroup(groupGuid);
                if (!string.IsNullOrEmpty(targetGroup.Conditions) && targetGroup.Conditions.IndexOf("e4b7c731-82d9-4b6c-8316-123456789000") > -1)
                {
                    targetGroup.Conditions = "e4b7c731-82d9-4b6c-8316-123456789000";
                }
                else
                {
                    targetGroup.Conditions = string.Empty;
                }

                // Whatever the branch above left, Conditions ends up as the caller's description
                // verbatim, so its ids must match the conditions added next.
                targetGroup.Conditions = conditionsDesc;

                // Conditions are added without touching the group string; AddCondition may create
                // ids that the description does not contain.
                foreach (var condition in conditions)
                {                    
                    this.AddCondition(condition);
                }

                // 设置后直接Dirty为true
                InvokeStateChange();
            }
        }
        /// <summary>
        /// 删除条件
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        public override bool DeleteCondition(ConditionData condition)
        {
            // Forwards to the working copy and marks dirty on success.
            bool deletResult = m_tempData.DeleCondition(condition);
            if (deletResult)
            {
                InvokeStateChange();
            }

            return deletResult;
        }
        /// <summary>
        /// 删除条件根据Conditions
        /// </summary>
        /// <param name="guids"></param>
        public override void DeleteConitions(string guids)
        {
            // Null or empty input returns early and raises no event.
            if(string.IsNullOrEmpty(guids))
            {
                return;
            }
            // Splits on '*' only, as GetConditionsByGuids does, and silently skips ids that
            // resolve to nothing.
            var conditions = this.GetConditionsByGuids(guids);
            foreach(var condition in conditions)
            {
                this.DeleteCondition(condition);
            }
            // Raised once at the end even when nothing was deleted.
            InvokeStateChange();
        }

        /// <summary>
        /// Deletes the group's conditions but leaves the group's Conditions string as it was.
        /// </summary>
        public override void DeleteConditionsByGroup(string groupGuid)
        {
            // Uses GetConditionsByGroup, so both '+' and '*' act as separators here.
            System.Collections.Generic.ICollection<ConditionData> oldConditions = this.GetConditionsByGroup(groupGuid);
            foreach (var condtion in oldConditions)
            {
                this.DeleteCondition(condtion);
            }
            // Raised unconditionally after the loop, in addition to one event per successful
            // deletion.
            InvokeStateChange();
        }
        /// <summary>
        /// 修改条件
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        public override bool ModifyCondition(ConditionData condition)
        {
            // Forwards to the working copy and marks dirty on success.
            bool updateResult = m_tempData.ModifyCondition(condition);
            if (updateResult)
            {
                InvokeStateChange();
            }

            return updateResult;
        }
        #endregion ConditionData
        #region KnowledgeCard
        /// <summary>
        /// Knowledge cards from the working copy, in a new list sorted by ascending index.
        /// </summary>
        public override System.Collections.Generic.ICollection<KnowledgeCardData> KnowledgeCards
        {
            get
            {
                System.Collections.Generic.List<KnowledgeCardData> knowledgeCardList = new List<KnowledgeCardData>();
                foreach (KeyValuePair<string, KnowledgeCardData> info in m_tempData.KnowLedgeCardDataDict)
                {
                    knowledgeCardList.Add(info.Value);
                }
                //从小到大递增排序
                knowledgeCardList.Sort(delegate (KnowledgeCardData item1, KnowledgeCardData item2) { return item1.index - item2.index; });
                // Sorted by subtracting index values, the same way Steps is ordered; indices 2, 0,
                // 1 come back as 0, 1, 2.
                return knowledgeCardList;
            }
        }
        /// <summary>
        /// 根据知识条目Guid获取知识条目
        /// </summary>
        /// <param name="cardGuid"></param>
        /// <returns></returns>
        public override KnowledgeCardData GetKnowledgeCard(string cardGuid)
        {
            // Lookup in the working copy.
            return m_tempData.GetKnowledgeCardData(cardGuid);
        }
        /// <summary>
        /// 添加知识条目
        /// </summary>
        /// <param name="card"></param>
        /// <returns></returns>
        public override bool AddKnowledgeCard(KnowledgeCardData card)
        {
            if (card == null)
            {
                UnityEngine.Debug.LogErrorFormat("[CourseStepRuleModelV20] AddKnowledgeCardData: card is null!");
                return false;
            }
            if(string.IsNullOrEmpty(card.Id))
            {
                card.Id = Guid.NewGuid().ToString();
            }
            // Dirty is raised only when the working copy accepts the card; a missing Id was
            // replaced with a new GUID just above.
            bool insertResult = m_tempData.AddKnowledgeCardData(card);
            if (insertResult)
            {
                InvokeStateChange();
            }
            return insertResult;
        }
        /// <summary>
        /// 删除知识条目
        /// </summary>
        /// <param name="cardGuid"></param>
        /// <returns></returns>
        public override bool DeleteKnowledgeCard(string cardGuid)
        {
            // Removes by guid from the working copy and marks dirty on success.
            bool deletResult = m_tempData.DeleKnowledgeCardData(cardGuid);
            if (deletResult)
            {
                InvokeStateChange();
            }

            return deletResult;
        }
        /// <summary>
        /// 删除知识条目
        /// </summary>
        /// <param name="card"></param>
        /// <returns></returns>
        public override bool DeleteKnowledgeCard(KnowledgeCardData card)
        {
            // Removes by object from the working copy and marks dirty on success.
            bool deletResult = m_tempData.DeleKnowledgeCardData(card);
            if (deletResult)
            {
                InvokeStateChange();
            }

            return deletResult;
        }
        /// <summary>
        /// 修改知识条目
        /// </summary>
        /// <param name="card"></param>
        /// <returns></returns>
        public override bool ModifyKnowledgeCard(KnowledgeCardData card)
        {
            // Forwards to the working copy and marks dirty on success.
            bool updateResult = m_tempData.ModifyKnowledgeCardData(card);
            if (updateResult)
            {
                InvokeStateChange();
            }

            return updateResult;
        }
        #endregion KnowledgeCard
        #region Help
        /// <summary>
        /// 判断文件是否存在
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private string IsHaveFile(string filePath)
        {
            // Null and empty input come back unchanged.
            if (string.IsNullOrEmpty(filePath))
                return filePath;
            // Normalizes to forward slashes before the existence check, so a found file is
            // returned in that form; a missing one becomes an empty string.
            filePath = filePath.Replace("\\", "/");
            if (!System.IO.File.Exists(filePath))
            {
                filePath = string.Empty;
            }

            return filePath;
        }
        /// <summary>
        /// Load图片，每个步骤都有多个图片，还有引导或知识的图片。
        /// 组织好路径放到内存
        /// </summary>
        /// <param name="picSrcDir"></param>
        /// <param name="stepData"></param>
        private void LoadPicLabStepData(string picSrcDir, LabStepData stepData)
        {
            // A null overview or step is skipped, since LoadPic passes the singleton's overview
            // without checking it.
            if (stepData == null)
            {
                return;
            }
            //步骤提示图片
            if (stepData.SketchMaps != null)
            {
                // Each sketch map keeps only its file name, rebased onto picSrcDir; with picSrcDir
                // "C:/course/resource/", "D:/old/x.png" becomes "C:/course/resource/x.png" if that
                // file exists, else "".
                for (int i = 0; i < stepData.SketchMaps.Count; i++)
                {
                    string oldPath = stepData.SketchMaps[i];

                    //去掉完整路径，跟docment文件夹结合，只剩名称
                    string targetPath = picSrcDir + System.IO.Path.GetFileName(oldPath);

                    // Missing files turn into empty entries, but the list keeps its length and
                    // order.
                    targetPath = IsHaveFile(targetPath);

                    stepData.SketchMaps[i] = targetPath;
                }
            }
            //模型文件是否存在
            if (!string.IsNullOrEmpty(stepData.LabModelABName))
            {
                // An old-style model name is rebased and checked the same way before it is moved
                // to StepPrefabName.
                string targetPath = picSrcDir + System.IO.Path.GetFileName(stepData.LabModelABName);

                targetPath = IsHaveFile(targetPath);

                // Moved into StepPrefabName and then cleared, so after loading only StepPrefabName
                // carries the model path.
                stepData.LabModelABName = targetPath;
                //为了与新模型兼容，兼容性写法
                stepData.StepPrefabName = stepData.LabModelABName;
                //转换完成后清空掉原来旧配置的东西
                stepData.LabModelABName = string.Empty;
            }
            //加载预制件模型资源
            if (!string.IsNullOrEmpty(stepData.StepPrefabName))
            {
                // Also reprocesses a value moved just above; it is already rebased or empty, and
                // IsHaveFile returns empty input unchanged, so the result is the same.
                string targetPath = picSrcDir + System.IO.Path.GetFileName(stepData.StepPrefabName);
                targetPath = IsHaveFile(targetPath);
                stepData.StepPrefabName = targetPath;
            }
            //步骤中关联的操作中的指示资源，图片，模型等。
            if (stepData.SubSteps != null && stepData.SubSteps.Count > 0)
            {
                // The live sub step objects are edited in place, so the step's list holds the
                // rewritten paths.
                for (int i = 0; i < stepData.SubSteps.Count; i++)
                {
                    //子步骤调整到，SubSteps里面去拿对象，这个影响才是真正有修改用的。
                    var subStepData = stepData.SubSteps[i];
                    // SourcePath is rebased and emptied if the file is missing.
                    if (!string.IsNullOrEmpty(subStepData.SourcePath))
                    {
                        //去掉完整路径，跟docment文件夹结合，只剩名称
                        string targetPath = picSrcDir + System.IO.Path.GetFileName(subStepData.SourcePath);
                        targetPath = IsHaveFile(targetPath);
                        subStepData.SourcePath = targetPath;
                    }
                    // RightSourcePath gets the same treatment as SourcePath.
                    if (!string.IsNullOrEmpty(subStepData.RightSourcePath))
                    {
                        //去掉完整路径，跟docment文件夹结合，只剩名称
                        string targetPath = picSrcDir + System.IO.Path.GetFileName(subStepData.RightSourcePath);
                        targetPath = IsHaveFile(targetPath);
                        subStepData.RightSourcePath = targetPath;
                    }
                }
            }

        }
        /// <summary>
        /// 加载所有图片
        /// </summary>
        /// <param name="cfgExist"></param>
        /// <param name="srcDir"></param>
        private void LoadPic(bool cfgExist, string srcDir)
        {
            //数据都相对Temp文件夹下的资源目录
            string picSrcDir = System.IO.Path.Combine(srcDir, "resource/");
            // Path.Combine adds a separator when srcDir lacks one, and the slashes are then
            // normalized, so rebased paths below always join a folder ending in "/".
            picSrcDir = picSrcDir.Replace("\\", "/");
            // Nothing is rewritten when the rule file could not be loaded.
            if (cfgExist)
            {
                //Load图片
                LoadPicLabStepData(picSrcDir, LabStepSingleton<BuildStepDataController>.Instance.OverViewLabStepData);
                // Runs on the singleton's data, before Load copies it into the working copy.
                var stepDataDict = LabStepSingleton<BuildStepDataController>.Instance.StepDataDict;
                if (stepDataDict != null)
                {
                    foreach (var step in stepDataDict.Values)
                    {
                        LoadPicLabStepData(picSrcDir, step);
                    }
                    //知识卡片资源
                    foreach (var card in LabStepSingleton<BuildStepDataController>.Instance.KnowLedgeCardDataDict.Values)
                    {
                        // Knowledge card pictures are rebased only when the step dictionary is
                        // non-null, since this loop sits inside that check.
                        if (!string.IsNullOrEmpty(card.SketchMap))
                        {
                            //去掉完整路径，跟docment文件夹结合，只剩名称
                            string targetPath = picSrcDir + System.IO.Path.GetFileName(card.SketchMap);
                            targetPath = IsHaveFile(targetPath);
                            card.SketchMap = targetPath;
                        }
                    }
                }

                // Conditions are processed independently of the step dictionary check.
                if (LabStepSingleton<BuildStepDataController>.Instance.ConditionDict != null)
                {
                    foreach (var condition in LabStepSingleton<BuildStepDataController>.Instance.ConditionDict.Values)
                    {
                        // Only electric-circuit conditions are changed; see
                        // LoadPicPathByConditionData.
                        LoadPicPathByConditionData(picSrcDir, condition);
                    }
                }
            }
        }
        /// <summary>
        /// 将数据对象的路径转化为相对
        /// </summary>
        /// <param name="picSrcDir"></param>
        /// <param name="stepData"></param>
        private void PackPicModelByLabStepData(string picSrcDir, LabStepData stepData)
        {
            // Inverse of LoadPicLabStepData for packing: referenced files are copied into
            // picSrcDir and fields are left holding bare file names.
            if (stepData == null)
            {
                return;
            }
            if (stepData.SketchMaps != null)
            {
                for (int i = 0; i < stepData.SketchMaps.Count; i++)
                {
                    string oldStepMapPath = stepData.SketchMaps[i];
                    try
                    {
                        // A sketch map that exists is copied; one that does not, or whose check
                        // throws, still becomes its bare file name, so no entry is ever dropped
                        // here.
                        if (System.IO.File.Exists(oldStepMapPath))
                        {
                            string targetPath = picSrcDir + System.IO.Path.GetFileName(oldStepMapPath);
                            // The field is rewritten before the copy, using the path saved in
                            // oldStepMapPath as the source.
                            stepData.SketchMaps[i] = System.IO.Path.GetFileName(oldStepMapPath);
                            CopyFile(targetPath, oldStepMapPath);
                        }
                        else
                        {
                            stepData.SketchMaps[i] = System.IO.Path.GetFileName(oldStepMapPath);
                        }
                    }
                    catch
                    {
                        stepData.SketchMaps[i] = System.IO.Path.GetFileName(oldStepMapPath);
                    }
                }
            }
            //检测模型文件是否存在
            if (!string.IsNullOrEmpty(stepData.LabModelABName))
            {
                //为了与新模型兼容，兼容性写法
                stepData.StepPrefabName = stepData.LabModelABName;
                // An old-style model name is moved into StepPrefabName without an existence check,
                // and the block below then copies it like any prefab.
                stepData.LabModelABName = string.Empty;
            }
            //加载预制件模型资源
            if (!string.IsNullOrEmpty(stepData.StepPrefabName))
            {
                try
                {
                    // The prefab is copied only if it exists; in every branch StepPrefabName ends
                    // up as its bare file name.
                    if (System.IO.File.Exists(stepData.StepPrefabName))
                    {
                        string targetRootDir = picSrcDir + System.IO.Path.GetFileName(stepData.StepPrefabName);
                        string oldABPath = stepData.StepPrefabName;
                        // The full path is kept in oldABPath first because this line replaces it.
                        stepData.StepPrefabName = System.IO.Path.GetFileName(stepData.StepPrefabName);

                        CopyFile(targetRootDir, oldABPath);
                    }
                    else
                    {
                        stepData.StepPrefabName = System.IO.Path.GetFileName(stepData.StepPrefabName);
                    }
                }
                catch
                {
                    stepData.StepPrefabName = System.IO.Path.GetFileName(stepData.StepPrefabName);
                }
            }
            //步骤中关联的操作中的指示资源，图片，模型等。
            if (stepData.SubSteps != null && stepData.SubSteps.Count > 0)
            {
                for (int i = 0; i < stepData.SubSteps.Count; i++)
                {
                    SubStepData subStepData = stepData.SubSteps[i];
                    // SourcePath also decides Type: a file that exists makes it Picture, a missing
                    // file or an exception clears the path and makes it BigText, and an empty path
                    // makes it BigText.
                    if (!string.IsNullOrEmpty(subStepData.SourcePath))
                    {
                        try
                        {
                            string oldMapPath = subStepData.SourcePath;
                            //type之前没有默认值，理论上应该没有默认配置的，有些图片又没有配置文件夹，就直接恢复无资源。
                            if (System.IO.File.Exists(oldMapPath))
                            {
                                string targetPath = picSrcDir + System.IO.Path.GetFileName(subStepData.SourcePath);
                                string oldPath = subStepData.SourcePath;
                                subStepData.SourcePath = System.IO.Path.GetFileName(subStepData.SourcePath);
                                // Type is set to Picture before the copy, so the sub step keeps
                                // this Type even if the copy itself fails.
                                subStepData.Type = AttentionType.Picture;
                                CopyFile(targetPath, oldPath);
                            }
                            else
                            {
                                // A missing file drops the reference entirely, unlike sketch maps,
                                // which keep their bare name.
                                subStepData.SourcePath = string.Empty;
                                subStepData.Type = AttentionType.BigText;
                            }
                        }
                        catch
                        {
                            subStepData.SourcePath = string.Empty;
                            subStepData.Type = AttentionType.BigText;
                        }
                    }
                    else
                    {
                        subStepData.Type = AttentionType.BigText;
                    }

                    // A right-side resource that exists also sets Type to Picture, overriding
                    // BigText from an empty or missing SourcePath.
                    if (!string.IsNullOrEmpty(subStepData.RightSourcePath))
                    {
                        try
                        {
                            string oldMapPath = subStepData.RightSourcePath;
                            if (System.IO.File.Exists(oldMapPath))
                            {
                                string targetPath = picSrcDir + System.IO.Path.GetFileName(subStepData.RightSourcePath);
                                string oldPath = subStepData.RightSourcePath;
                                subStepData.RightSourcePath = System.IO.Path.GetFileName(subStepData.RightSourcePath);
                                subStepData.Type = AttentionType.Picture;
                                CopyFile(targetPath, oldPath);
                            }
                            else
                            {
                                // A missing right-side file clears the path but leaves Type as
                                // SourcePath set it.
                                subStepData.RightSourcePath = string.Empty;
                            }
                        }
                        catch
                        {
                        }
                    }

                    // 导览和知识点的描述通过标识来区分
                    if (Overview != null && stepData.Id == Overview.Id)
                    {
                        // Overview here reads the working copy while stepData comes from the
                        // singleton, so the match is by Id; sub steps of the overview step end up
                        // Nothing whatever their resources.
                        subStepData.Type = AttentionType.Nothing;
                    }
                }
            }
        }
        /// <summary>
        /// 打包资源模型，将里面的文件路径给转换成相对路径，转换本地化。
        /// </summary>
        /// <param name="dstDir"></param>
        private void PackPicModel(string dstDir)
        {
            //数据都包装到temp文件里面去
            string picSrcDir = System.IO.Path.Combine(dstDir, "resource/");
            // Same folder rule as LoadPic, but rooted at dstDir.
            picSrcDir = picSrcDir.Replace("\\", "/");

            // The folder is created first so the copies below have somewhere to land.
            if (!System.IO.Directory.Exists(picSrcDir))
            {
                System.IO.Directory.CreateDirectory(picSrcDir);
            }

            // The overview is optional and handled only when present.
            if (LabStepSingleton<BuildStepDataController>.Instance.OverViewLabStepData != null)
            {
                PackPicModelByLabStepData(picSrcDir, LabStepSingleton<BuildStepDataController>.Instance.OverViewLabStepData);
            }
            foreach (var step in LabStepSingleton<BuildStepDataController>.Instance.StepDataDict.Values)
            {
                PackPicModelByLabStepData(picSrcDir, step);
            }

            // Conditions and cards are processed after the steps; only electric-circuit conditions
            // change.
            foreach (var condition in LabStepSingleton<BuildStepDataController>.Instance.ConditionDict.Values)
            {
                PackPicModelByConditionData(picSrcDir, condition);
            }

            foreach (var card in LabStepSingleton<BuildStepDataController>.Instance.KnowLedgeCardDataDict.Values)
            {
                // A card picture that exists is copied and shortened to its file name; one that
                // does not is cleared.
                if (!string.IsNullOrEmpty(card.SketchMap))
                {
                    //检测文件是否存在
                    if (System.IO.File.Exists(card.SketchMap))
                    {
                        string targetPath = picSrcDir + System.IO.Path.GetFileName(card.SketchMap);
                        string oldPath = card.SketchMap;
                        card.SketchMap = System.IO.Path.GetFileName(card.SketchMap);
                        CopyFile(targetPath, oldPath);
                    }
                    else
                    {
                        // Unlike step sketch maps, a missing card picture is dropped rather than
                        // kept as a bare name.
                        card.SketchMap = string.Empty;
                    }
                }
            }

            // Selected faulty-operation pictures are copied last, into the same resource folder.
            PackFaultyOperationDatas(picSrcDir);
        }
        /// <summary>
        /// 打包时，将错误操作对应的相关出现图片路径出来到course Resource目录
        /// </summary>
        /// <param name="picSrcDir"></param>
        protected void PackFaultyOperationDatas(string picSrcDir)
        {
            // 只选择存储选中的错误操作步骤
            foreach (var operation in LabStepSingleton<BuildStepDataController>.Instance.SelectFaultyOperationDict.Values)
            {
                // Only selections in the singleton are copied; SkatchMap is read as a file name
                // under the configs ErrorPic folder and is not rewritten.
                if (!string.IsNullOrEmpty(operation.SkatchMap))
                {
                    // 为了兼容aot加载资源需要全路径，所以需要先拆分为完整的路径
                    string oldPath = PlayerCoreEntry.CoursePlayer.ConfigsPath + @"/ErrorPic/" + operation.SkatchMap;
                    // Backslashes are normalized before the existence check, as elsewhere.
                    oldPath = oldPath.Replace("\\", "/");
                    if (System.IO.File.Exists(oldPath))
                    {
                        // The copy keeps the file name, so the packed picture sits in the resource
                        // folder under the name SkatchMap already holds.
                        string targetPath = picSrcDir + System.IO.Path.GetFileName(operation.SkatchMap);
                        CopyFile(targetPath, oldPath);
                    }
                }
            }
        }
        /// <summary>
        /// 通过数据载入模型
        /// </summary>
        /// <param name="picSrcDir"></param>
        /// <param name="data"></param>
        protected void LoadPicPathByConditionData(string picSrcDir, ConditionData data)
        {
            // Null conditions are skipped.
            if (data == null)
            {
                return;
            }
            // 只有电路接线判断需要处理路径问题
            if (data.ConditionType == ConditionType.ElectCircuitStatus)
            {
                // The rule lives as JSON text in Content, so it is parsed, changed and written
                // back rather than edited in place.
                ElectCircuitRule electCircuitRule = JsonMapper.ToObject<ElectCircuitRule>(data.Content);
                if (electCircuitRule != null)
                {
                    // Only a non-empty screenshot path is rebased; the parsed rule is otherwise
                    // left alone and Content is not rewritten.
                    if (!string.IsNullOrEmpty(electCircuitRule.ElectScreenShot) == true)
                    {
                        string targetPath = picSrcDir + System.IO.Path.GetFileName(electCircuitRule.ElectScreenShot);
                        targetPath = IsHaveFile(targetPath);
                        electCircuitRule.ElectScreenShot = targetPath;
                        // Content is re-serialized from the parsed object, so its JSON text may
                        // differ in layout from what was loaded.
                        data.Content = JsonMapper.ToJson(electCircuitRule);
                    }
                }
            }
        }
        /// <summary>
        /// 临时目录的数据给变成本地路径
        /// </summary>
        /// <param name="picSrcDir"></param>
        /// <param name="data"></param>
        protected void TempPicPathByConditionData(string picSrcDir, ConditionData data)
        {
            // Null conditions are skipped.
            if (data == null)
            {
                return;
            }
            // 只有电路接线判断需要处理路径问题
            if (data.ConditionType == ConditionType.ElectCircuitStatus)
            {
                ElectCircuitRule electCircuitRule = JsonMapper.ToObject<ElectCircuitRule>(data.Content);
                if (electCircuitRule != null)
                {
                    if (!string.IsNullOrEmpty(electCircuitRule.ElectScreenShot) == true)
                    {
                        // Rebased onto the packed folder without checking that the file exists,
                        // matching TempPicPathByLabStepData.
                        electCircuitRule.ElectScreenShot = picSrcDir + System.IO.Path.GetFileName(electCircuitRule.ElectScreenShot);
                        data.Content = JsonMapper.ToJson(electCircuitRule);
                    }
                }
            }
        }
        /// <summary>
        /// 需要额外处理条件的图片路径
        /// </summary>
        /// <param name="picSrcDir"></param>
        /// <param name="condition"></param>
        protected void PackPicModelByConditionData(string picSrcDir, ConditionData condition)
        {
            // Null conditions are skipped.
            if (condition == null)
            {
                return;
            }
            // 只有电路接线判断需要处理路径问题
            if (condition.ConditionType == ConditionType.ElectCircuitStatus)
            {
                ElectCircuitRule electCircuitRule = JsonMapper.ToObject<ElectCircuitRule>(condition.Content);
                if (electCircuitRule != null)
                {
                    if (!string.IsNullOrEmpty(electCircuitRule.ElectScreenShot) == true)
                    {
                        string oldScreenShotPath = electCircuitRule.ElectScreenShot;
                        string targetPath = picSrcDir + System.IO.Path.GetFileName(oldScreenShotPath);
                        // Content is rewritten with the bare file name before the copy, using
                        // oldScreenShotPath as the copy source.
                        electCircuitRule.ElectScreenShot = System.IO.Path.GetFileName(electCircuitRule.ElectScreenShot);
                        condition.Content = JsonMapper.ToJson(electCircuitRule);
                        // CopyFile takes the destination first; a missing source leaves the bare
                        // name in Content without copying.
                        CopyFile(targetPath, oldScreenShotPath);
                    }
                }
            }
        }
        /// <summary>
        /// 变化为临时目录
        /// </summary>
        /// <param name="picSrcDir"></param>
        /// <param name="stepData"></param>
        private void TempPicPathByLabStepData(string picSrcDir, LabStepData stepData)
        {
            // Null steps are skipped, since TempPicPath checks only the overview.
            if (stepData == null)
            {
                return;
            }
            if (stepData.SketchMaps != null)
            {
                for (int i = 0; i < stepData.SketchMaps.Count; i++)
                {
                    //身上恢复了完整的路径。
                    if (!string.IsNullOrEmpty(stepData.SketchMaps[i]))
                    {
                        // Every non-empty sketch map is rebased onto the packed folder without an
                        // existence check; empty entries stay empty.
                        stepData.SketchMaps[i] = picSrcDir + System.IO.Path.GetFileName(stepData.SketchMaps[i]);
                    }
                }
            }
            //模型信息，把路径给转换成temp路径，将SD卡的路径与temp的文件名称拼接起来的形成新的路径放到内存中
            if (!string.IsNullOrEmpty(stepData.LabModelABName))
            {
                if (!string.IsNullOrEmpty(stepData.LabModelABName))
                {
                    // Old-style model names are rebased, but not moved into StepPrefabName, here.
                    stepData.LabModelABName = picSrcDir + System.IO.Path.GetFileName(stepData.LabModelABName);
                }
            }
            //模型信息，新的AB包直接放预制件的对象名称。
            if (!string.IsNullOrEmpty(stepData.StepPrefabName))
            {
                if (!string.IsNullOrEmpty(stepData.StepPrefabName))
                {
                    // The prefab path is rebased onto the packed folder.
                    stepData.StepPrefabName = picSrcDir + System.IO.Path.GetFileName(stepData.StepPrefabName);
                }
            }

            // Sub step resources are rebased the same way; Type is left unchanged.
            if (stepData.SubSteps != null && stepData.SubSteps.Count > 0)
            {
                for (int i = 0; i < stepData.SubSteps.Count; i++)
                {
                    var subStepData = stepData.SubSteps[i];
                    if (!string.IsNullOrEmpty(subStepData.SourcePath))
                    {
                        // With picSrcDir "E:/out/resource/", a bare "a.png" becomes
                        // "E:/out/resource/a.png".
                        subStepData.SourcePath = picSrcDir + System.IO.Path.GetFileName(subStepData.SourcePath);
                    }
                    if (!string.IsNullOrEmpty(subStepData.RightSourcePath))
                    {
                        subStepData.RightSourcePath = picSrcDir + System.IO.Path.GetFileName(subStepData.RightSourcePath);
                    }
                }
            }
        }
        /// <summary>
        /// 操作步骤中提示图片、在步骤中选择模型、指示模型出来，所有的中间数据也加载到temp对象目标目录里面去
        /// 没有真正将文件拷贝一份出来到文档目录里面
        /// </summary>
        /// <param name="dstDir"></param>
        private void TempPicPath(string dstDir)
        {
            //重新查找图片资源替换缓存文件里面的路径，目的是为了把缓存里面的资源路径给变为temp路径。
            string picSrcDir = System.IO.Path.Combine(dstDir, "resource/");
            // The same resource folder that PackPicModel copied into, so the rewritten paths point
            // at the packed files.
            picSrcDir = picSrcDir.Replace("\\", "/");
            // Runs after the files are saved, so the bare names written to disk are not affected.
            if (LabStepSingleton<BuildStepDataController>.Instance.OverViewLabStepData != null)
            {
                TempPicPathByLabStepData(picSrcDir, LabStepSingleton<BuildStepDataController>.Instance.OverViewLabStepData);
            }
            foreach (var step in LabStepSingleton<BuildStepDataController>.Instance.StepDataDict.Values)
            {
                TempPicPathByLabStepData(picSrcDir, step);
            }

            // Only electric-circuit conditions are changed.
            foreach (var condition in LabStepSingleton<BuildStepDataController>.Instance.ConditionDict.Values)
            {
                TempPicPathByConditionData(picSrcDir, condition);
            }

            // Non-empty card pictures are rebased; cards cleared during packing stay empty.
            foreach (var card in LabStepSingleton<BuildStepDataController>.Instance.KnowLedgeCardDataDict.Values)
            {
                if (!string.IsNullOrEmpty(card.SketchMap))
                {
                    card.SketchMap = picSrcDir + System.IO.Path.GetFileName(card.SketchMap);
                }
            }
        }
        /// <summary>
        /// 文件拷贝操作
        /// </summary>
        /// <param name="desPath"></param>
        /// <param name="srcPath"></param>
        /// <returns></returns>
        private bool CopyFile(string desPath, string srcPath)
        {
            // Arguments are destination first, then source; any exception turns into a false
            // result.
            try
            {
                // The paths are compared only when both files already exist, after normalizing
                // slashes, so copying a file onto itself is skipped.
                if (System.IO.File.Exists(srcPath) && System.IO.File.Exists(desPath))
                {
                    srcPath = srcPath.Replace("\\", "/");
                    desPath = desPath.Replace("\\", "/");
                    //如果两个路径一样，那么就不再拷贝了。
                    if (srcPath == desPath)
                    {
                        // False here means no copy was made because source and destination are the
                        // same file.
                        return false;
                    }
                }
                // A missing source returns false without touching the destination.
                if (System.IO.File.Exists(srcPath))
                {
                    // Overwrites any existing destination file.
                    System.IO.File.Copy(srcPath, desPath, true);
                    return true;
                }
            }
            catch
            {
                return false;
            }
            // Reached only when the source does not exist.
            return false;
        }
        #endregion Help

        #region RedState
        /// <summary>
        /// Delegates combine, so registering the same callback twice makes it run twice per change.
        /// </summary>
        public void RegisterStateChange(Action<bool> action)
        {
            stateChangeAction += action;
        }

        /// <summary>
        /// Removes one registration of the callback; one never registered is ignored.
        /// </summary>
        public void UnRegisterStateChange(Action<bool> action)
        {
            stateChangeAction -= action;
        }
        /// <summary>
        /// 方法无实现
        /// </summary>
        /// <param name="isRed"></param>
        public void NotifyStateChanged(bool isRed)
        {
        }
        /// <summary>
        /// Every call in this class uses the default, so listeners always receive true, meaning
        /// unsaved changes exist.
        /// </summary>
        protected void InvokeStateChange(bool isDirty = true)
        {
            // Runs the registered callbacks in registration order; with none registered, nothing
            // happens.
            stateChangeAction?.Invoke(isDirty);
        }
        #endregion RedState
    }
}

/*
 * Adapts an ExperDataModel to the CourseExperData API. Getters read the model directly. Setters
 * write into it and then raise the registered state-change callbacks with true. Serialize turns
 * the whole model into indented JSON. Callbacks are attached through RegisterStateChange and fire
 * synchronously inside each setter and inside Clear, so a listener sees the model already updated.
 * Clear replaces the model rather than emptying it, so lists obtained before Clear stop tracking
 * this object.
 */
using RalvoRo.PlayerCore.RedSys;
using LabModel_2_0_0;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace RalvoRo.PlayerCore.Courseware
{
    class CourseExperDataV20 : CourseExperData, IRedStateNode
    {

        /// <summary>
        /// Set by the constructor and replaced wholesale by Clear.
        /// </summary>
        private ExperDataModel dataModel;

        /// <summary>
        /// Multicast callback list; it is null until the first RegisterStateChange, and
        /// InvokeStateChange checks for that before calling.
        /// </summary>
        private Action<bool> stateChangeAction;

        public CourseExperDataV20(ExperDataModel dataModel)
        {
            this.dataModel = dataModel;
        }

        #region property
        public override IEnumerable<string> PageTableIds
        {
            get
            {
                // Returns the model's own list, or null, not a copy, so later setter calls change
                // what an earlier caller enumerates.
                return dataModel.PageTableIds;
            }
            set
            {
                // Copying first matters when the caller passes the model's own list back in:
                // without it, the Clear below would empty the source before the loop reads it.
                value = value != null ? new List<string>(value) : null;
                if (this.dataModel.PageTableIds == null)
                {
                    this.dataModel.PageTableIds = new List<string>();
                }
                this.dataModel.PageTableIds.Clear();
                if (value != null)
                {
                    foreach (string pageId in value)
                    {
                        this.dataModel.PageTableIds.Add(pageId);
                    }
                }
                // Raised even when the new contents equal the old ones; a null value leaves an
                // empty list rather than null.
                InvokeStateChange(true);
            }
        }

        public override int PageTableIdsCount
        {
            get
            {
                // Yields 0 both for a null list and for an empty one.
                if(dataModel.PageTableIds != null)
                { 
                    return dataModel.PageTableIds.Count; 
                }
                return 0;
            }
        }

        public override IEnumerable<string> TableDatas
        {
            get
            {
                return dataModel.TableJsonDatas;
            }
            set
            {
                // Same copy-before-Clear guard as PageTableIds, for the same self-assignment case.
                value = value != null ? new List<string>(value) : null;
                if (this.dataModel.TableJsonDatas == null)
                {
                    this.dataModel.TableJsonDatas = new List<string>();
                }
                this.dataModel.TableJsonDatas.Clear();
                if (value != null)
                {
                    foreach (string jsonData in value)
                    {
                        this.dataModel.TableJsonDatas.Add(jsonData);
                    }
                }
                InvokeStateChange(true);
            }
        }

        public override int TableDatasCount
        {
            get
            {
                if (dataModel.TableJsonDatas != null)
                {
                    return dataModel.TableJsonDatas.Count;
                }
                return 0;
            }
        }

        public override string ChartData
        {
            get
            {
                return dataModel.ChartJsonData;
            }
            set
            {
                // Unlike the list setters, an unchanged value (string equality, including null to
                // null) raises no state change.
                if (dataModel.ChartJsonData == value)
                {
                    return;
                }
                this.dataModel.ChartJsonData = value;
                InvokeStateChange(true);
            }
        }
        #endregion

        #region interface
        public override string Serialize()
        {
            try
            {
                JsonSerializerSettings jsonSetting = new JsonSerializerSettings()
                {
                    Formatting = Formatting.Indented
                };
                return JsonConvert.SerializeObject(this.dataModel, jsonSetting);
            }
            catch (Exception ex)
            {
                // Failures surface only in the log; the empty string returned is the caller's only
                // signal.
                UnityEngine.Debug.LogErrorFormat("[CourseExperDataV20] serialize experiment data exception: {0}", ex.Message);
                return string.Empty;
            }
        }
        #endregion

        internal override void Clear()
        {
            // Swaps in a fresh model instead of clearing the lists, so PageTableIds and TableDatas
            // read back as whatever a new ExperDataModel holds.
            this.dataModel = new ExperDataModel();
            InvokeStateChange(true);
        }

        #region IRedStateManager
        public void RegisterStateChange(Action<bool> action)
        {
            this.stateChangeAction += action;
        }

        public void UnRegisterStateChange(Action<bool> action)
        {
            this.stateChangeAction -= action;
        }

        /// <summary>
        /// Incoming notifications are ignored; this node only emits changes.
        /// </summary>
        public void NotifyStateChanged(bool isRed)
        {
            // do nothing here
        }

        protected void InvokeStateChange(bool isDirty = true)
        {
            // The null check covers both no listeners and all listeners unregistered.
            if (this.stateChangeAction != null)
            {
                this.stateChangeAction.Invoke(isDirty);
            }
        }
        #endregion
    }
}

/*
 * Builds a scene's wrappers from a SceneModel. SetData resets OldLabDataAccessor, creates the
 * camera setting, picks the step and teaching-info models by the course's major version, and loads
 * the template and object lists. GetSceneEquipments collects one entry per equipment code from
 * templates, placed objects and their direct slaves. NextGroupId returns the smallest positive
 * group id that neither list uses. Pack writes induce data into the record before packing the
 * lists and teaching info, while PackCombination packs only the two lists.
 */
using System;
using System.Collections.Generic;
using LabModel_2_0_0;
using LabStepComponent.Model;
using RalvoRo.PlayerCore.Player;
using VLabPlatform;

namespace RalvoRo.PlayerCore.Courseware
{
    internal class CourseSceneV20 : CourseScene, RalvoRo.PlayerCore.RedSys.IRedStateNode
    {
        protected SceneModel srcData;
        /// <summary>
        /// Created once and reloaded by SetData rather than replaced, so references handed out
        /// through EquipTemplateList stay valid.
        /// </summary>
        private CourseEquipTemplateListV20 equipTemplateList = new CourseEquipTemplateListV20();
        private CourseEquipObjectListV20 equipObjectList = new CourseEquipObjectListV20();
        /// <summary>
        /// Stays null until SetData runs.
        /// </summary>
        private CourseCameraSettingV20 cameraSetting = null;
        private CourseStepModelV20 stepModel = null;
        private CourseTeachInfoModel teachInfoModel = null;
        
        private System.Action<bool> stateChangeAction = null;
        public CourseSceneV20()
        {
        }

        public void SetData(SceneModel sceneModel)
        {
            // Reset comes first; for major versions below 2, the teaching info is then built from
            // the accessor's introduce data.
            OldLabDataAccessor.Reset();
            srcData = sceneModel;

            cameraSetting = new CourseCameraSettingV20(sceneModel.cameraModel);
            // Version 2 and up take steps from the course-level StepRule when its config exists,
            // and from the scene's stepsDataModel otherwise. Below 2, stepModel is not assigned
            // here and keeps its earlier value, which starts as null.
            if (PlayerCoreEntry.CourseModel.MajorVersion >= 2)
            {
                var coursewareMgr = Autofac.ResolutionExtensions.Resolve<ICoursewareManager>(Autofac.DependencyInjection.Container);
                var courseModel = coursewareMgr.CourseModel;
                if (courseModel.StepRule != null && courseModel.StepRule.IsCfgExist)
                {
                    stepModel = new CourseStepModelV20(courseModel.StepRule.Steps);
                }
                else
                {
                    UnityEngine.Debug.LogWarning("[CourseSceneV20] v2.0 step datas");
                    stepModel = new CourseStepModelV20(sceneModel.stepsDataModel);
                }

                teachInfoModel = new ConcreteTeachInfoModelV20(sceneModel.teachInfoModel);
            }
            else
            {
                teachInfoModel = new ConcreteTeachInfoModelV10(sceneModel.teachInfoModel, OldLabDataAccessor.GetAllInroduceDatas());
            }

            

            // Lists are loaded last, after the camera, step and teaching models are in place.
            equipTemplateList.SetData(sceneModel.equipmentTemplateModel);
            equipObjectList.SetData(sceneModel.equipObjectModel);
        }

        public override int ID
        {
            get { return this.srcData.ID; }
        }

        public override CourseEquipTemplateList EquipTemplateList
        {
            get { return this.equipTemplateList; }
        }

        public override CourseEquipObjectList EquipObjectList
        {
            get { return this.equipObjectList; }
        }

        public override CourseCameraSetting CameraSetting
        {
            get { return this.cameraSetting; }
        }

        public override CourseStepModel StepModel
        {
            get { return this.stepModel; }
        }

        public override CourseTeachInfoModel TeachInfoModel
        {
            get { return this.teachInfoModel; }
        }

        public override ICollection<EquipmentBasicInfo> GetSceneEquipments()
        {
            var equipments = new List<EquipmentBasicInfo>();

            // Templates are scanned before placed objects, and the first entry for a code wins. A
            // template "X" of type 3 and an object "X" of type 5 give one entry of type 3.
            foreach (var data in this.EquipTemplateList.GetAllEquipTemplates())
            {
                var equipCode = data.EquipCode;
                var equipTypeID = data.EquipTypeID;
                this.AddEquipmentsToList(equipments, equipTypeID, equipCode);

                if (data.EquipData != null)
                {
                    // Only direct slaves are added, through the Slaves property; deeper
                    // descendants are not visited.
                    this.AddSlaveEquipmentsToList(equipments, data.EquipData);
                }
            }
            foreach (var data in this.EquipObjectList.GetAllEquipObjects())
            {
                var equipCode = data.EquipCode;
                var equipTypeID = data.EquipTypeId;
                this.AddEquipmentsToList(equipments, equipTypeID, equipCode);

                if (data.EquipData != null)
                {
                    this.AddSlaveEquipmentsToList(equipments, data.EquipData);
                }
            }

            return equipments;
        }
        
        public override ICollection<string> GetSlaveIds(string masterGuid)
        {
            return this.EquipObjectList.GetSlaveIds(masterGuid);
        }

        internal override int NextGroupId()
        {
            // Linear search from 1 that checks both lists each time; ids 1, 2 and 4 in use give 3.
            int groupId = 1;
            while (this.ContainsGroupId(groupId))
            {
                groupId++;
            }

            return groupId;
        }

        internal override void Refresh()
        {
            this.EquipTemplateList.Refresh();
            this.EquipObjectList.Refresh();
            this.TeachInfoModel.Refresh();
        }

        internal override void Pack()
        {
            // Induce data is written into the record before the child packs run.
            this.srcData.induceData = OldLabDataAccessor.GetJson();


            this.EquipTemplateList.Pack();
            this.EquipObjectList.Pack();
            this.TeachInfoModel.Pack();
        }
        
        internal override void PackCombination()
        {
            this.EquipTemplateList.Pack();
            this.EquipObjectList.Pack();
        }

        public void Clear()
        {
            // Drops only the step model and notifies listeners; the lists, camera and teaching
            // info stay as they are.
            stepModel = null;
            InvokeStateChange(true);
        }
        
        internal SceneModel SrcData
        {
            get { return this.srcData; }
        }

        private bool ContainsGroupId(int groupId)
        {
            if (this.EquipTemplateList.ContainsGroup(groupId))
            {
                return true;
            }                    
            if (this.EquipObjectList.ContainsGroup(groupId))
            {
                return true;
            }

            return false;
        }
        
        private void AddSlaveEquipmentsToList(List<EquipmentBasicInfo> equipments, CourseEquipData equipData)
        {
            if (equipData == null || equipData.Slaves == null)
            {
                return;
            }

            foreach (var slave in equipData.Slaves)
            {
                var equipCode = slave.EquipCode;
                var equipTypeID = slave.EquipTypeId;
                this.AddEquipmentsToList(equipments, equipTypeID, equipCode);
            }
        }
        
        private void AddEquipmentsToList(List<EquipmentBasicInfo> equipments, int equipTypeID, string equipCode)
        {
            if (equipments == null || string.IsNullOrEmpty(equipCode))
            {
                return;
            }
            // A linear search per add deduplicates by code, keeping the type ID of the first entry
            // added.
            var ret = equipments.Find((EquipmentBasicInfo equipment)=> 
                        {
                            return equipment.EquipCode == equipCode;
                        });
            
            if (ret == null)
            {
                equipments.Add(new EquipmentBasicInfo(equipTypeID, equipCode));
            }
        }

        public void RegisterStateChange(Action<bool> action)
        {
            stateChangeAction += action;
        }

        public void UnRegisterStateChange(Action<bool> action)
        {
            stateChangeAction -= action;
        }

        /// <summary>
        /// Left empty, so incoming red-state notifications are ignored.
        /// </summary>
        public void NotifyStateChanged(bool isRed)
        {
            
        }

        protected void InvokeStateChange(bool isDirty = true)
        {
            if (null != stateChangeAction)
            {
                stateChangeAction(isDirty);
            }
        }
    }
}

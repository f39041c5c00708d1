/*
 * Wraps one serialized 2.0 equipment object. srcData holds the model, and a CourseEquipDataV20
 * filled from its equipData answers most property reads and all slave operations. Editing methods
 * and several setters call NotifyDataDirty, which forwards to the owning list so its subscribers
 * learn of the change; edits made before Owner is set raise nothing. Refresh copies live scene
 * transforms of the object and its slaves back into the model, and Pack asks the equipment data to
 * write itself back.
 */
namespace RalvoRo.PlayerCore.Courseware
{
    using System;
    using System.Collections.Generic;

    using UnityEngine;
    using LitJson;
    using VLabPlatform;
    using RalvoRo.PlayerCore.Player;
    using LabModel_2_0_0;
    using Autofac;

    [Serializable]
    class CourseEquipObjectV20 : CourseEquipObject
    {
        LabModel_2_0_0.EquipObjectData srcData; // 原始数据
        /// <summary>
        /// Created once per instance; SetData refills this wrapper instead of replacing it, so
        /// references handed out earlier stay valid.
        /// </summary>
        CourseEquipDataV20 equipData = new CourseEquipDataV20();
        EquipObjectType equipObjectType;
        CourseEquipTemplate equipTemplate;

        public CourseEquipObjectV20(LabModel_2_0_0.EquipObjectData srcData)
        {
            SetData(srcData);
        }

        public CourseEquipObjectV20()
        {
            SetData(new EquipObjectData());
        }

        // MARK: - 属性

        public void SetData(LabModel_2_0_0.EquipObjectData srcData)
        {
            // IsFixed and TemplateGUID read srcData directly, while GUID, names, codes, position
            // and group come from equipData.
            this.srcData = srcData;
            equipData.SetData(srcData.equipData);
        }

        public override CourseEquipData EquipData
        {
            get
            {
                return equipData;
            }
        }

        public override string GUID
        {
            get
            {
                return equipData.GUID;
            }
        }

        public override int EquipTypeId
        {
            get
            {
                return equipData.EquipTypeId;
            }
        }

        public override string EquipName
        {
            get
            {
                return equipData.EquipName;
            }
        }

        public override string EquipCode
        {
            get
            {
                return equipData.EquipCode;
            }
        }

        public override EquipObjectType EquipObjectType
        {
            get
            {
                return equipObjectType;
            }

            set
            {
                // Only a real change marks the owner dirty. The IsFixed setter, by contrast,
                // notifies on every assignment, even when the value is unchanged.
                if (equipObjectType != value)
                {
                    equipObjectType = value;

                    NotifyDataDirty();
                }
            }
        }

        public override JsonData BaseJsonData
        {
            get
            {
                return equipData.BaseJsonData;
            }
        }

        public override Vector3 Position
        {
            get
            {
                return equipData.Position;
            }
        }

        public override Quaternion LocalRotation
        {
            get
            {
                return equipData.LocalRotation;
            }
        }

        public override int GroupID
        {
            get
            {
                return equipData.GroupID;
            }
        }

        public override bool IsFixed
        {
            get
            {
                return srcData.isFixed;
            }

            set
            {
                srcData.isFixed = value;

                NotifyDataDirty();
            }
        }

        public override AbstractDrugCfg DrugCfg
        {
            get
            {
                // Each link in the chain is checked, so missing item or JSON data gives null
                // instead of an exception. A new config is parsed on every read.
                if (null == srcData || null == srcData.equipData || null == srcData.equipData.itemData || null == srcData.equipData.itemData.commonJsonData || null == srcData.equipData.itemData.commonJsonData.jsonData)
                {
                    return null;
                }

                return AbstractDrugCfg.ParseFromLuaData(srcData.equipData.itemData.commonJsonData.jsonData);
            }
        }

        public override ICollection<IntroduceMetaData> EquipIntrocements
        {
            get
            {
                // Looked up by equipment code in the resource center on every read; an unknown
                // code gives null. EquipPictures below follows the same path for illustrations.
                var equipData = VLabResource.VLabResourceCenter.Instance.GetEquipmentByCode(EquipCode);
                if (null == equipData)
                {
                    return null;
                }

                return equipData.Introduces;
            }
        }

        public override ICollection<IllustrationMetaData> EquipPictures
        {
            get
            {
                var equipData = VLabResource.VLabResourceCenter.Instance.GetEquipmentByCode(EquipCode);
                if (null == equipData)
                {
                    return null;
                }

                return equipData.Illustrations;
            }
        }

        /// <summary>
        /// 器材模版
        /// </summary>
        public override CourseEquipTemplate EquipTemplate
        {
            get
            {
                return equipTemplate;
            }

            set
            {
                // Only a different template marks the owner dirty; assigning the same instance is
                // silent.
                if (equipTemplate != value)
                {
                    equipTemplate = value;

                    NotifyDataDirty();
                }
            }
        }

        public override string TemplateGUID
        {
            get
            {
                return srcData.equipTemplateGUID;
            }
        }

        // MARK: - 方法

        public override void AddSlave(string masterGUID, string slaveGUID, int slaveTypeId, EquipGroupCfg egCfg, CourseEquipData slaveEquipData)
        {
            equipData.AddSlave(masterGUID, slaveGUID, slaveTypeId, egCfg, slaveEquipData);

            NotifyDataDirty();
        }

        public override ICollection<CourseEquipData> GetAllSlaves()
        {
            return equipData.GetAllSlaves();
        }

        public override ICollection<CourseEquipData> GetIndeptSlaves()
        {
            return equipData.GetIndeptSlaves();
        }

        public override CourseEquipData GetSlave(string guid)
        {
            return equipData.GetSlave(guid);
        }

        public override ICollection<string> GetSlaveIds()
        {
            return equipData.GetSlaveIds();
        }

        public override bool HaveSlave()
        {
            // Reads Slaves.Count directly, so no slaves means false.
            return equipData.Slaves.Count > 0;
        }

        public override void RemoveSlave(string guid)
        {
            equipData.RemoveSlave(guid);

            NotifyDataDirty();
        }

        internal override void Refresh()
        {
            // The scene object is found by GUID. When there is none, the stored transform is left
            // unchanged.
            var obj = LabObjectManager.Instance.GetLabObjGoByID(GUID);
            if (null != obj)
            {
                PackTransformInfo(srcData.equipData.transformInfo, obj.transform);
            }

            // Each slave is packed on every refresh, but its transform is written only when its
            // scene object exists and its data is CourseEquipDataV20.
            foreach (var slave in equipData.Slaves)
            {
                slave.Pack();
                var slaveObj = LabObjectManager.Instance.GetLabObjGoByID(slave.GUID);
                if (null != slaveObj)
                {
                    if (slave is CourseEquipDataV20 courseEquipDataV20)
                    {
                        PackTransformInfo(courseEquipDataV20.SrcData.transformInfo, slaveObj.transform);
                    }
                }
            }
        }

        internal override void Pack()
        {
            equipData.Pack();
        }

        internal LabModel_2_0_0.EquipObjectData SrcData
        {
            get
            {
                return srcData;
            }
        }

        internal override CourseEquipObjectList Owner
        {
            get;
            set;
        }

        private void PackTransformInfo(TransformInfo transformInfo, Transform tran)
        {
            // Position and rotation are world-space values, while scale is local. posY is stored
            // relative to the table height whenever an ISceneManager resolves. For example, a
            // world y of 1.8 with a TableHeight of 0.8 stores a posY of 1.0.
            transformInfo.releativeHeight = 1;
            transformInfo.posX = tran.position.x;
            var sceneMgr = DependencyInjection.Container.Resolve<ISceneManager>();
            transformInfo.posY = tran.position.y;
            if (null != sceneMgr)
            {
                transformInfo.posY -= sceneMgr.TableHeight;
            }
            transformInfo.posZ = tran.position.z;
            // The quaternion's four components are stored as they are, not converted to Euler
            // angles.
            transformInfo.rotateX = tran.rotation.x;
            transformInfo.rotateY = tran.rotation.y;
            transformInfo.rotateZ = tran.rotation.z;
            transformInfo.rotateW = tran.rotation.w;
            transformInfo.scaleX = tran.localScale.x;
            transformInfo.scaleY = tran.localScale.y;
            transformInfo.scaleZ = tran.localScale.z;
        }
        public override void ClearEquipIntrocements()
        {
            // Clears the Introduces collection on the equipment entry the resource center returns
            // for this code. The method returns quietly when there is no entry or no collection.
            // ClearEquipPictures below does the same with Illustrations.
            var equipData = VLabResource.VLabResourceCenter.Instance.GetEquipmentByCode(EquipCode);
            if (null == equipData)
            {
                return;
            }

            if (null == equipData.Introduces)
            {
                return;
            }
            equipData.Introduces.Clear();
        }
        public override void ClearEquipPictures()
        {
            var equipData = VLabResource.VLabResourceCenter.Instance.GetEquipmentByCode(EquipCode);
            if (null == equipData)
            {
                return;
            }

            if (null == equipData.Illustrations)
            {
                return;
            }
            equipData.Illustrations.Clear();
        }
        private void NotifyDataDirty()
        {
            // Without an owner, for example before a list adopts this object, the change is not
            // reported anywhere.
            if(Owner == null)
            {
                return;
            }
            Owner.NotifyDataDirty();
        }
    }
}

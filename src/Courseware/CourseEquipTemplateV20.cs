using RalvoRo.PlayerCore.Player;
using System.Collections.Generic;
using UnityEngine;
using VLabPlatform;
using VLabResource;
#if UNITY_EDITOR
using UnityEditor;
#endif

namespace RalvoRo.PlayerCore.Courseware
{
    [System.Serializable]
    internal class CourseEquipTemplateV20 : CourseEquipTemplate
    {
        #region 属性
        LabModel_2_0_0.EquipTemplateData srcData;
        private CourseEquipDataV20 equipData = new CourseEquipDataV20();
        #endregion
        #region 方法
        public CourseEquipTemplateV20(LabModel_2_0_0.EquipTemplateData srcData)
        {
            this.SetData(srcData);
        }

        public CourseEquipTemplateV20()
        {
            this.SetData(new LabModel_2_0_0.EquipTemplateData());
        }

        public void SetData(LabModel_2_0_0.EquipTemplateData srcData)
        {
            this.srcData = srcData;
            this.equipData.SetData(srcData.equipData);
        }

        public override CourseEquipData EquipData { get { return equipData; } }

        public override string GUID 
        { 
            get => equipData.GUID;
            set
            {
                if (equipData.GUID == value)
                    return;
                equipData.GUID = value;
                NotifyDataDirty();
            }
        }

        public override int EquipTypeID { get => equipData.EquipTypeId; }
        public override string EquipName { get => equipData.EquipName; }
        public override string EquipCode { get => equipData.EquipCode; }

        public override int NumCount
        {
            get => srcData.numCount;
            set
            {
                if (srcData.numCount == value)
                    return;
                srcData.numCount = value;
                NotifyDataDirty();
            }
        }

        public override bool IsNotLimit
        {
            get => srcData.isNotLimit;
            set
            {
                if (srcData.isNotLimit == value)
                    return;
                srcData.isNotLimit = value;
                NotifyDataDirty();
            }
        }

        public override int GroupID { get => equipData.GroupID; }

        public override bool IsFixed
        {
            get => srcData.isFixed;
            set
            {
                if (srcData.isFixed == value)
                    return;
                srcData.isFixed = value;
                NotifyDataDirty();
            }
        }

        public override AbstractDrugCfg DrugCfg
        {
            get
            {
                if (srcData != null && srcData.equipData != null
                    && srcData.equipData.itemData != null
                    && srcData.equipData.itemData.commonJsonData != null
                    && srcData.equipData.itemData.commonJsonData.jsonData != null)
                {
                    return AbstractDrugCfg.ParseFromLuaData(srcData.equipData.itemData.commonJsonData.jsonData);
                }
                return null;
            }
        }

        public override ICollection<IntroduceMetaData> EquipIntrocements
        {
            get
            {
                var moduleEquipmentData = VLabResourceCenter.Instance.GetEquipmentByCode(this.EquipCode);
                if (moduleEquipmentData == null)
                    return null;
                return moduleEquipmentData.Introduces;
            }
        }

        public override ICollection<IllustrationMetaData> EquipPictures
        {
            get
            {
                var moduleEquipmentData = VLabResourceCenter.Instance.GetEquipmentByCode(EquipCode);
                if (moduleEquipmentData == null)
                    return null;
                return moduleEquipmentData.Illustrations;
            }
        }

        public override void ClearEquipIntrocements()
        {
            var moduleEquipmentData = VLabResourceCenter.Instance.GetEquipmentByCode(EquipCode);
            if (moduleEquipmentData == null || moduleEquipmentData.Introduces == null)
                return;
            moduleEquipmentData.Introduces.Clear();
        }

        public override void ClearEquipPictures()
        {
            var moduleEquipmentData = VLabResourceCenter.Instance.GetEquipmentByCode(EquipCode);
            if (moduleEquipmentData == null || moduleEquipmentData.Illustrations == null)
                return;
            moduleEquipmentData.Illustrations.Clear();
        }

        public override void AddSlave(string masterGUID, string slaveGUID, int slaveTypeId, EquipGroupCfg egCfg, CourseEquipData slaveEquipData)
        {
            equipData.AddSlave(masterGUID, slaveGUID, slaveTypeId, egCfg, slaveEquipData);
            NotifyDataDirty();
        }

        public override void RemoveSlave(string guid)
        {
            equipData.RemoveSlave(guid);
            NotifyDataDirty();
        }

        public override ICollection<CourseEquipData> GetAllSlaves()
        {
            return equipData.GetAllSlaves();
        }
        #endregion

        #region 内部使用功能
        internal LabModel_2_0_0.EquipTemplateData SrcData { get => srcData; }
        internal override CourseEquipTemplateList Owner { get; set; }
        #endregion

        #region 内部方法
        internal override void Pack()
        {
            equipData.Pack();
        }

        private void NotifyDataDirty()
        {
            if(Owner != null)
                Owner.NotifyDataDirty();
        }
        #endregion
    }
}

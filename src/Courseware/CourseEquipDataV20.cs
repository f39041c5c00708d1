/*
 * Adapts a LabModel_2_0_0.EquipData record to CourseEquipData by reading and writing the record in
 * place. It mirrors the GUID and group id into an EquipCommonJsonDataV20 wrapper over the item's
 * JSON. SetData builds that wrapper and rebuilds the slave list from groupData.listSlaveItem,
 * giving each slave a MasterGuid that points back to this item. AddSlave links another item into
 * this group and takes a fresh group id from the current scene when none is set. Lookups and
 * deletion queries recurse down the slave tree, and GetDeleteGroupObjects uses the group deletion
 * strategy to choose which GUIDs go with a deletion.
 */
using System;
using System.Collections.Generic;
using LabModel_2_0_0;
using LitJson;
using UnityEngine;
using VLabPlatform;
using EquipGroupType = VLabPlatform.EquipGroupType;
using EquipType = VLabPlatform.EquipType;

namespace RalvoRo.PlayerCore.Courseware
{
    // 设备数据类
    [Serializable]
    internal class CourseEquipDataV20 : CourseEquipData
    {
        /// <summary>
        /// Backing record: every getter and setter works on it directly, so edits appear in ToJson
        /// output.
        /// </summary>
        private LabModel_2_0_0.EquipData srcData = null;
        /// <summary>
        /// Recreated on each SetData over the record's itemData.commonJsonData, so writes through
        /// it land in the same record.
        /// </summary>
        private EquipCommonJsonData commonJsonData = null;
        /// <summary>
        /// Wrappers for groupData.listSlaveItem; AddSlave and RemoveSlave change this list and the
        /// record list together.
        /// </summary>
        private readonly List<CourseEquipDataV20> slaves = new List<CourseEquipDataV20>();

        public CourseEquipDataV20(LabModel_2_0_0.EquipData srcData)
        {
            this.SetData(srcData);
        }
        
        /// <summary>
        /// Starts from a new empty record and goes through the same SetData path as the other
        /// constructor.
        /// </summary>
        public CourseEquipDataV20()
        {
            this.SetData(new LabModel_2_0_0.EquipData());
        }

        public void SetData(LabModel_2_0_0.EquipData srcData)
        {
            this.srcData = srcData;
            this.commonJsonData = new EquipCommonJsonDataV20(srcData.itemData.commonJsonData, srcData.itemData.classAndABName);
            
            // Cleared before rebuilding, so calling SetData again does not duplicate slaves; a
            // null groupData leaves no slaves.
            this.slaves.Clear();
            if (null != srcData.groupData)
            {
                foreach (var data in srcData.groupData.listSlaveItem)
                {
                    // Each slave takes this item's GUID as it is now; a later GUID change here is
                    // not pushed into existing slaves.
                    this.AddSlaveInstance(data);
                }
            }
        }

        public override string GUID
        {
            get { return this.srcData.GUID; }
            set
            {
                // Written to both the record and the JSON copy so the two GUIDs stay equal.
                this.srcData.GUID = value;
                this.commonJsonData.GUID = value;
            }
        }

        public override string EquipName
        {
            // Reads the ObjName key from base JSON, which is parsed again from its string on every
            // access.
            get { return this.BaseJsonData["ObjName"].ToString(); }
        }

        public override string EquipCombinaName
        {
            get { return this.srcData.EquipCombinaName; }
            set { this.srcData.EquipCombinaName = value; }
        }

        public override int EquipTypeId
        {
            get { return this.srcData.itemData.labObjType; }
        }

        public override string EquipCode
        {
            get { return this.srcData.itemData.classAndABName; }
        }

        public override string EquipPkgName
        {
            get
            {
                // On Windows the package name gets a suffix: a code of "Beaker" becomes
                // "Beaker_PC", and stays "Beaker" on other platforms.
                if (Application.platform == RuntimePlatform.WindowsEditor ||
                    Application.platform == RuntimePlatform.WindowsPlayer)
                {
                    return EquipCode + "_PC";
                }
                return EquipCode;
            }
        }

        public override bool IsSlave { get; internal set; }

        public override string MasterGuid { get; internal set; }

        public override Vector3 Position
        {
            get
            {
                if (null != this.srcData.transformInfo)
                {
                    float posY = this.srcData.transformInfo.posY;
                    // A releativeHeight of 1 makes the stored y relative to the table: posY 0.1
                    // with TableHeight 0.8 yields 0.9. The scene manager is resolved on every
                    // read.
                    if (this.srcData.transformInfo.releativeHeight == 1)
                    {
                        var sceneManager = Autofac.ResolutionExtensions.Resolve<Player.ISceneManager>(Autofac.DependencyInjection.Container);
                        if (null != sceneManager)
                        {
                            posY += sceneManager.TableHeight;
                        }
                    }

                    return new Vector3(this.srcData.transformInfo.posX, posY, this.srcData.transformInfo.posZ);
                }

                // Items without transform info sit at the origin.
                return Vector3.zero;
            }
        }

        public override Quaternion LocalRotation
        {
            get
            {
                if (null != this.srcData.transformInfo)
                {
                    // Components are passed in x, y, z, w order to the Quaternion constructor.
                    return new Quaternion(this.srcData.transformInfo.rotateX, this.srcData.transformInfo.rotateY,
                        this.srcData.transformInfo.rotateZ, this.srcData.transformInfo.rotateW);
                }
                return Quaternion.identity;
            }
        }

        public override EquipCommonJsonData CommonJsonData
        {
            get { return this.commonJsonData; }
        }

        public override JsonData BaseJsonData
        {
            get { return this.commonJsonData.BaseJsonData; }
        }

        public override ICollection<CourseEquipData> Slaves
        {
            get
            {
                // Returns a new list of direct slaves only, so callers that change it do not alter
                // the internal list.
                var temp = new List<CourseEquipData>();

                foreach (var slave in this.slaves)
                {
                    temp.Add(slave);
                }

                return temp;
            }
        }

        public override int GroupID
        {
            get
            {
                if (null != this.srcData.groupData)
                {
                    return this.srcData.groupData.groupID;
                }
                    
                // A GroupID of 0 means no group, and AddSlave treats it as unassigned.
                return 0;
            }

            set
            {
                // Writes are dropped when there is no groupData; otherwise the id is also copied
                // into the JSON CompositeId.
                if (null != this.srcData.groupData)
                {
                    this.srcData.groupData.groupID = value;
                    this.commonJsonData.CompositeID = value; 
                }
            }
        }

        public override EquipGroupDelStrategy GroupDelStrategy
        {
            get
            {
                if (null != this.srcData.groupData)
                {
                    return this.srcData.groupData.delStrategy;
                }
                    
                // Items without groupData report Related as their delete strategy.
                return EquipGroupDelStrategy.Related;
            }
            set
            {
                if (null != this.srcData.groupData)
                {
                    this.srcData.groupData.delStrategy = value;
                }
            }
        }

        public override SlaveEquipType SlaveType
        {
            get
            {
                if (null != this.srcData.groupData)
                {
                    return this.srcData.groupData.slaveType;
                }
                    
                // Items without groupData report Clump as their slave type.
                return SlaveEquipType.Clump;
            }
            set
            {
                if (null != this.srcData.groupData)
                {
                    this.srcData.groupData.slaveType = value;
                }
            }
        }

        public override SlaveEquipDelStrategy SlaveDelStrategy
        {
            get
            {
                if (null != this.srcData.groupData)
                {
                    return this.srcData.groupData.slaveDelStrategy;
                }
                    
                // Items without groupData report None as their slave delete strategy.
                return SlaveEquipDelStrategy.None;
            }
            set
            {
                if (null != this.srcData.groupData)
                {
                    this.srcData.groupData.slaveDelStrategy = value;
                }
            }
        }

        public override AbstractDrugCfg DrugCfg
        {
            get
            {
                if (null == srcData
                    || null == srcData.itemData
                    || null == srcData.itemData.commonJsonData
                    || null == srcData.itemData.commonJsonData.jsonData)
                {
                    return null;
                }
                
                // Parsed again from the JSON on every read; no result is cached.
                return AbstractDrugCfg.ParseFromLuaData(this.srcData.itemData.commonJsonData.jsonData);
            }
        }

        public override void AddSlave(string masterGUID, string slaveGUID, int slaveTypeId,
                                      Player.EquipGroupCfg egCfg, CourseEquipData slaveEquipData)
        {
            // Only the master named by masterGUID acts; any other item returns without doing
            // anything.
            if (this.srcData.GUID != masterGUID)
            {
                return;
            }

            if (null == this.srcData.groupData)
            {
                this.srcData.groupData = new GroupData();
            }

            // An unassigned group takes the scene's smallest unused positive id, so ids 1, 2 and 4
            // in use give 3.
            if (0 == this.GroupID)
            {
                this.GroupID = Player.PlayerCoreEntry.CourseMgr.CourseModel.CurScene.NextGroupId();
            }

            // The group delete strategy is overwritten from egCfg on every call.
            this.srcData.groupData.delStrategy = (EquipGroupDelStrategy)egCfg.GroupDelStrategy;
            // A slave without groupData gets one sharing the master's group id. Without this, the
            // SlaveType and SlaveDelStrategy setters below would drop their writes.
            if (slaveEquipData is CourseEquipDataV20 slaveV20 && null == slaveV20.srcData.groupData)
            {
                slaveV20.srcData.groupData = new GroupData { groupID = this.GroupID };
            }
            slaveEquipData.SlaveType = (SlaveEquipType)egCfg.SlaveType;
            slaveEquipData.SlaveDelStrategy = (SlaveEquipDelStrategy)egCfg.SlaveDelStrategy;

            if (slaveEquipData is CourseEquipDataV20)
            {
                var slaveDataV20 = (slaveEquipData as CourseEquipDataV20);
                // The reference check stops a record from being linked twice, while a repeated
                // call still updates the strategies.
                if (!this.srcData.groupData.listSlaveItem.Contains(slaveDataV20.SrcData))
                {
                    this.srcData.groupData.listSlaveItem.Add(slaveDataV20.SrcData);
                    this.AddSlaveInstance(slaveDataV20.SrcData);
                }
            }
        }

        /// <summary>
        /// Depth-first pre-order: for A with slaves B (which has slave C) and D, the result is B,
        /// C, D.
        /// </summary>
        public override ICollection<CourseEquipData> GetAllSlaves()
        {
            var result = new List<CourseEquipData>();

            foreach (var slave in this.slaves)
            {
                result.Add(slave);

                var slaveSlaves = slave.GetAllSlaves();
                result.AddRange(slaveSlaves);
            }

            return result;
        }
        
        public override ICollection<CourseEquipData> GetIndeptSlaves()
        {
            var result = new List<CourseEquipData>();

            foreach (var slave in this.slaves)
            {
                // A slave without groupData is skipped together with its whole subtree.
                if (null == slave.srcData.groupData)
                {
                    continue;
                }
                    
                // Indept slaves are collected, and recursion into their children continues
                // whatever the strategy.
                if (SlaveEquipDelStrategy.Indept == slave.srcData.groupData.slaveDelStrategy)
                {
                    result.Add(slave);
                }
                
                var slaveSlaves = slave.GetIndeptSlaves();
                if (null != slaveSlaves && slaveSlaves.Count > 0)
                {
                    result.AddRange(slaveSlaves);
                }
            }

            return result;
        }

         /// <summary>
         /// Returns the first depth-first match; a null or empty guid returns null at once.
         /// </summary>
         public override CourseEquipData GetSlave(string guid)
        {
            if (string.IsNullOrEmpty(guid))
            {
                return null;
            }

            foreach (var slave in this.slaves)
            {
                if (slave.GUID == guid)
                {
                    return slave;
                }

                var slaveSlave = slave.GetSlave(guid);
                if (null != slaveSlave)
                {
                    return slaveSlave;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the GUIDs of all descendants, leaving out the master itself.
        /// </summary>
        public override ICollection<string> GetSlaveIds()
        {
            return this.GetAllGUID(false);
        }

        /// <summary>
        /// Only direct slaves are searched. The method returns right after Remove, so the foreach
        /// never advances over the changed list.
        /// </summary>
        public override void RemoveSlave(string guid)
        {
            foreach (var slave in this.slaves)
            {
                if (slave.GUID == guid)
                {
                    this.slaves.Remove(slave);
                    this.srcData.groupData.listSlaveItem.Remove(slave.srcData);
                    
                    return;
                }
            }
        }

        /// <summary>
        /// Serialises the raw record; call Pack first so the latest Lua data is written into it.
        /// </summary>
        public override string ToJson()
        {
            return JsonMapper.ToJson(this.srcData);
        }

        /// <summary>
        /// Refreshes LuaData through the JSON wrapper; an empty classAndABName is only logged and
        /// does not stop the call.
        /// </summary>
        internal override void Pack()
        {
            this.commonJsonData.Pack();

            if (string.IsNullOrEmpty(srcData.itemData.classAndABName))
            {
                Debug.LogErrorFormat("[CourseEquipDataV20] Pack: data.itemData.classAndABName is empty or null.");
            }
        }
        
        internal LabModel_2_0_0.EquipData SrcData
        {
            get { return this.srcData; }
        }

        /// <summary>
        /// Related: deleting the master gives its None and Common descendants, and deleting a slave
        /// adds the master too, unless that slave is Indept. Independent gives null.
        /// SlaveIndependent gives every descendant when the master itself is deleted, and null
        /// otherwise.
        /// </summary>
        internal override ICollection<string> GetDeleteGroupObjects(string guid)
        {
            switch (this.GroupDelStrategy)
            {
                case EquipGroupDelStrategy.Related:
                {
                    return this.GetRelatedGuids(this.GUID, guid, true);
                }
                case EquipGroupDelStrategy.Independent:
                {
                    break;
                }
                case EquipGroupDelStrategy.SlaveIndependent:
                {
                    var masterGuid = this.GUID;
                    if (masterGuid == guid)
                    {
                        return this.GetSlaveIds();
                    }

                    break;
                }
            }
                
            return null;
        }
        
        /* Private Functions */
        private void AddSlaveInstance(LabModel_2_0_0.EquipData equipData)
        {
            // Wraps the record without copying it; the new wrapper's SetData builds that slave's
            // own nested slaves.
            CourseEquipDataV20 slave = new CourseEquipDataV20(equipData);
            slave.IsSlave = true;
            slave.MasterGuid = this.GUID;
            this.slaves.Add(slave);
        }
        
        private List<string> GetAllGUID(bool includeMasterGUID)
        {
            var result = new List<string>();
            
            // Callers choose whether the master's own GUID leads the list.
            if (includeMasterGUID)
            {
                result.Add(this.GUID);
            }

            var slaves = this.GetAllSlaves();
            if (null != slaves)
            {
                foreach (var slaveData in slaves)
                {
                    result.Add(slaveData.GUID);
                }
            }

            return result;
        }
        
        private List<string> GetRelatedGuids(string masterGuid, string delGuid, bool includeMaster)
        {
            var result = new List<string>();
            
            // When the master itself is deleted, only its related descendants are listed and the
            // master GUID is not added.
            if (delGuid == masterGuid)
            {
                this.GetRelatedSlaves(result);
            }
            else
            {
                var delData = this.GetSlave(delGuid);
                if (delData is CourseEquipDataV20)
                {
                    var delV20Data = delData as CourseEquipDataV20;
                    // A slave marked Indept that is deleted on its own pulls nothing else with it,
                    // giving an empty list.
                    if (null != delV20Data && null != delV20Data.srcData.groupData
                        && SlaveEquipDelStrategy.Indept == delV20Data.srcData.groupData.slaveDelStrategy)
                    {
                        return result;
                    }

                    // When delGuid matches no slave, delData is null, so the master is not added
                    // but the related slaves still are.
                    if (includeMaster)
                    {
                        result.Add(masterGuid);
                    }
                }

                this.GetRelatedSlaves(result);
            }

            return result;
        }

        private void GetRelatedSlaves(List<string> guidList)
        {
            var allSlaves = this.GetAllSlaves();

            if (null == allSlaves)
            {
                return;
            }
            
            foreach (var slave in allSlaves)
            {
                if (!(slave is CourseEquipDataV20))
                {
                    continue;
                }
                
                var slaveV20 = slave as CourseEquipDataV20;
                if (null == slaveV20.srcData.groupData)
                {
                    continue;
                }

                // Only None and Common slaves go with the group; any other strategy, such as
                // Indept, is left out.
                if (SlaveEquipDelStrategy.None == slaveV20.srcData.groupData.slaveDelStrategy
                    || SlaveEquipDelStrategy.Common == slaveV20.srcData.groupData.slaveDelStrategy)
                {
                    guidList.Add(slave.GUID);
                }
            }
        }
    }
}

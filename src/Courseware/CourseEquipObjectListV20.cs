/*
 * Keeps the equipment objects of a 2.0 courseware scene as a GUID-keyed dictionary of
 * CourseEquipObjectV20 wrappers, alongside srcData.listEquipObjectData, the serialized model those
 * wrappers come from. SetData rebuilds the dictionary from that list. The add, remove and update
 * paths edit both collections together, and Pack reconciles the list against the dictionary before
 * the model is written out. Slave equipment lives inside a master's EquipData rather than in the
 * dictionary, so GUID lookups fall back to scanning every master's slaves. Changes reach
 * subscribers registered through the IRedStateNode methods as a stateChangeAction call with true.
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
    using RalvoRo.PlayerCore.RedSys;
    using VLabResource;
    using RalvoRo.LabEvent;
    using Autofac;

    /// <summary>
    /// 2.0课件器材列表
    /// </summary>
    [Serializable]
    class CourseEquipObjectListV20 : CourseEquipObjectList, IRedStateNode
    {
        /// <summary>
        /// Serialized model whose listEquipObjectData is kept in step with objectDict, so that Pack
        /// can bring the two back into agreement.
        /// </summary>
        LabModel_2_0_0.EquipObjectModel srcData;
        /// <summary>
        /// Holds only top-level objects (masters and standalone items) keyed by GUID; slaves are
        /// reached through their master's EquipData.
        /// </summary>
        Dictionary<string, CourseEquipObject> objectDict = new Dictionary<string, CourseEquipObject>();

        public CourseEquipObjectListV20(EquipObjectModel srcData)
        {
            SetData(srcData);
        }

        public CourseEquipObjectListV20()
        {
            SetData(new EquipObjectModel());
        }

        /// <summary>
        /// Replaces the backing model and rebuilds the dictionary from its list. An entry with an
        /// empty GUID is logged and skipped. A repeated GUID keeps only the first entry. Each
        /// accepted entry raises its own state change through AddEquipObject.
        /// </summary>
        public void SetData(EquipObjectModel srcData)
        {
            this.srcData = srcData;

            objectDict.Clear();
            foreach (var obj in srcData.listEquipObjectData)
            {
                AddEquipObject(obj);
            }
        }

        /// <summary>
        /// Counts top-level objects only; slaves held inside masters are not included.
        /// </summary>
        public override int EquipObjectsCount
        {
            get
            {
                return objectDict.Count;
            }
        }

        #region implement CourseEquipObjectList
        /// <summary>
        /// 获取器材
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        public override CourseEquipObject GetEquipObject(string guid)
        {
            // The guard matters because Dictionary.TryGetValue throws on a null key; null and
            // empty GUIDs both return null instead.
            if (!string.IsNullOrEmpty(guid))
            {
                CourseEquipObject courseEquipObject;
                if (objectDict.TryGetValue(guid, out courseEquipObject))
                {
                    return courseEquipObject;
                }
            }

            return null;
        }

        /// <summary>
        /// 根据索引获取器材
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public override CourseEquipObject GetEquipObjectByIndex(int index)
        {
            // Walks the dictionary in its enumeration order, so the index refers to that order.
            // For example, with three objects index 2 returns the third one enumerated, while
            // index 3 or any negative index returns null.
            int curIndex = 0;
            foreach (var kvp in objectDict)
            {
                if (curIndex == index)
                {
                    return kvp.Value;
                }
                curIndex ++;
            } 
            return null;
        }

        /// <summary>
        /// 根据类型ID获取器材
        /// </summary>
        /// <param name="equipTypeId"></param>
        /// <returns></returns>
        public override CourseEquipObject GetEquipObjectByTypeId(int equipTypeId)
        {
            // Returns the first match only; several top-level objects may share a type id, and
            // slaves are not searched.
            foreach (var obj in objectDict.Values)
            {
                if (obj.EquipTypeId == equipTypeId)
                {
                    return obj;
                }
            }

            return null;
        }

        /// <summary>
        /// 获取主器材
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        public override CourseEquipObject GetMasterEquipObject(string guid)
        {
            if (string.IsNullOrEmpty(guid))
            {
                return null;
            }

            // A GUID that is itself a top-level key returns null here, so this only resolves
            // slaves to their masters. Otherwise each master's slave collection is scanned and the
            // first master that holds the GUID wins.
            if (!objectDict.ContainsKey(guid))
            {
                foreach (var equipObject in objectDict.Values)
                {
                    var slaves = equipObject.GetAllSlaves();
                    if (null != slaves)
                    {
                        foreach (var s in slaves)
                        {
                            if (s.GUID == guid)
                            {
                                return equipObject;
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// 获取所有器材
        /// </summary>
        /// <returns></returns>
        public override ICollection<CourseEquipObject> GetAllEquipObjects()
        {
            // Returns a new list, so callers can iterate it while adding or removing objects, and
            // changes to the list do not alter this collection.
            List<CourseEquipObject> result = new List<CourseEquipObject>();
            result.AddRange(objectDict.Values);
            return result;
        }

        /// <summary>
        /// 删除器材
        /// </summary>
        /// <param name="guid"></param>
        public override void RemoveEquipObject(string guid)
        {
            if (!string.IsNullOrEmpty(guid))
            {
                var obj = GetEquipObject(guid);
                if (null != obj)
                {
                    // The master's group strategy decides what happens to its slaves. Related
                    // drops the master and turns only its independently deletable slaves into
                    // standalone dynamic objects. Independent turns every slave into a standalone
                    // object. Any other strategy removes the master alone, and its slaves go with
                    // it.
                    switch (obj.EquipData.GroupDelStrategy)
                    {
                        case EquipGroupDelStrategy.Related:
                            {
                                //将从器材中可以单独删除的器材还原出来
                                var indeptSlaves = obj.GetIndeptSlaves();
                                if (null != indeptSlaves)
                                {
                                    foreach (var indeptSlave in indeptSlaves)
                                    {
                                        // Each restored slave becomes its own top-level entry
                                        // wrapped in new EquipObjectData; a GUID that is already a
                                        // key is skipped.
                                        AddEquipObject(indeptSlave, EquipObjectType.EquipDynamic);
                                    }
                                }

                                // Removing from the dictionary and from the serialized list
                                // together keeps the two consistent, so Pack has nothing to
                                // reconcile for this object.
                                objectDict.Remove(guid);
                                if (obj is CourseEquipObjectV20 courseEquipObjV20)
                                {
                                    srcData.listEquipObjectData.Remove(courseEquipObjV20.SrcData);
                                }
                            }
                            break;
                        case EquipGroupDelStrategy.Independent:
                            {
                                objectDict.Remove(guid);
                                if (obj is CourseEquipObjectV20 courseEquipObjV20)
                                {
                                    srcData.listEquipObjectData.Remove(courseEquipObjV20.SrcData);
                                }

                                //将所有从器材拆出来成独立
                                ICollection<CourseEquipData> slaves = obj.GetAllSlaves();
                                // Unlike the Related branch, this branch enumerates GetAllSlaves
                                // without a null check.
                                foreach (var slave in slaves)
                                {
                                    AddEquipObject(slave, EquipObjectType.EquipDynamic);
                                }
                            }
                            break;
                        default:
                            {
                                objectDict.Remove(guid);
                                if (obj is CourseEquipObjectV20 courseEquipObjV20)
                                {
                                    srcData.listEquipObjectData.Remove(courseEquipObjV20.SrcData);
                                }
                            }
                            break;
                    }

                    // One notification covers the whole removal, because the overload of
                    // AddEquipObject that takes an object type does not notify on its own.
                    InvokeStateChange();
                }
                else
                {
                    // The GUID is not top-level, so it is treated as a slave and its master is
                    // located.
                    obj = GetMasterEquipObject(guid);
                    if (null != obj)
                    {
                        switch (obj.EquipData.GroupDelStrategy)
                        {
                            case EquipGroupDelStrategy.Related:
                                {
                                    var slave = obj.GetSlave(guid);
                                    // Under Related, deleting a slave removes the whole group
                                    // unless that slave is marked as independently deletable. For
                                    // example, a slave whose SlaveDelStrategy is Independent is
                                    // simply detached through RemoveSlave. Any other slave, or a
                                    // GUID the master cannot resolve, removes the master after
                                    // restoring its independent slaves.
                                    if (null == slave || SlaveEquipDelStrategy.Independent != slave.SlaveDelStrategy)
                                    {
                                        //将从器材中可以单独删除的器材还原出来
                                        var indeptSlaves = obj.GetIndeptSlaves();
                                        if (null != indeptSlaves)
                                        {
                                            foreach (var indeptSlave in indeptSlaves)
                                            {
                                                AddEquipObject(indeptSlave, EquipObjectType.EquipDynamic);
                                            }
                                        }

                                        objectDict.Remove(obj.GUID);
                                        if (obj is CourseEquipObjectV20 courseEquipObjV20)
                                        {
                                            srcData.listEquipObjectData.Remove(courseEquipObjV20.SrcData);
                                        }
                                    }
                                    else
                                    {
                                        obj.RemoveSlave(guid);
                                    }
                                }
                                break;
                            // Independent and SlaveIndependent detach only the requested slave
                            // from its master. For any other strategy nothing is removed, but the
                            // state change below still fires.
                            case EquipGroupDelStrategy.Independent:
                                {
                                    obj.RemoveSlave(guid);
                                }
                                break;
                            case EquipGroupDelStrategy.SlaveIndependent:
                                {
                                    obj.RemoveSlave(guid);
                                }
                                break;
                        }

                        InvokeStateChange();
                    }
                }
            }
        }

        /// <summary>
        /// 获取用来监控的器材
        /// </summary>
        public override ICollection<CourseEquipData> GetObserveList()
        {
            // Gathers each top-level object's data plus those of its slaves whose SlaveType is
            // Independent; other slaves are left out of the watched set.
            var result = new List<CourseEquipData>();
            foreach (var equipObj in objectDict.Values)
            {
                result.Add(equipObj.EquipData);
                if (null != equipObj.EquipData.Slaves)
                {
                    foreach (var slave in equipObj.EquipData.Slaves)
                    {
                        if (slave.SlaveType == SlaveEquipType.Independent)
                        {
                            result.Add(slave);
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// 获取从器材
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        public override CourseEquipData GetSlave(string guid)
        {
            if (string.IsNullOrEmpty(guid))
            {
                return null;
            }

            // Returns the first slave with that GUID across all masters; a GUID that is only a
            // top-level key returns null.
            foreach (var equipObject in objectDict.Values)
            {
                if (null != equipObject.EquipData.Slaves)
                {
                    foreach (var slave in equipObject.EquipData.Slaves)
                    {
                        if (slave.GUID == guid)
                        {
                            return slave;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// 获取需要删除的同组器材
        /// 要查明待删除器材是主器材还是从器材
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        public override ICollection<string> GetDeleteGroupObjects(string guid)
        {
            // First tries the GUID as a top-level object, then as a slave by finding its master.
            // That object's data then decides which GUIDs are deleted with it. Returns null when
            // neither lookup succeeds.
            var currentObj = GetEquipObject(guid);
            if (null == currentObj)
            {
                currentObj = GetMasterEquipObject(guid);
            }

            if (null != currentObj)
            {
                return currentObj.EquipData.GetDeleteGroupObjects(guid);
            }

            return null;
        }

        /// <summary>
        /// 是否主器材的从器材
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        public override bool IsSlaveOfGroup(string guid)
        {
            if (string.IsNullOrEmpty(guid))
            {
                return false;
            }

            // Both lookups must be made, because the answer is true only when the GUID is not
            // top-level and some master lists it as a slave.
            var courseEquipObj = GetEquipObject(guid);
            var courseMasterEquipObj = GetMasterEquipObject(guid);

            //找到了，而且在分组管理器中找不到为单一器材，找到了为从器材
            if (courseEquipObj == null && courseMasterEquipObj != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 获取从器材列表
        /// </summary>
        /// <param name="masterGUID"></param>
        /// <returns></returns>
        public override ICollection<string> GetSlaveIds(string masterGUID)
        {
            // Only a top-level GUID yields slave ids; passing a slave's GUID returns null.
            var courseEquipObj = GetEquipObject(masterGUID);
            if (null != courseEquipObj)
            {
                return courseEquipObj.GetSlaveIds();
            }

            return null;
        }

        /// <summary>
        /// 是否分组器材
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        public override bool IsGroupEquipObject(string guid)
        {
            // True for a top-level object with at least one slave, and for any slave of a master.
            // A top-level object without slaves falls through to GetMasterEquipObject, which
            // returns null for top-level keys, so the result is false.
            var equipObj = GetEquipObject(guid);
            if (null != equipObj && equipObj.HaveSlave())
            {
                return true;
            }
            else
            {
                var masterEquipObj = GetMasterEquipObject(guid);
                if (null != masterEquipObj)
                {
                    return true;
                }
            }

            return false;
        }

        public override void UpdateEquipObject(CourseEquipObject equipObject, string msgName, string equipGuid)
        {
            // An empty GUID is replaced by a fresh one so the outgoing message always carries an
            // id. For a deletion, that new id matches nothing, so nothing is removed.
            if (string.IsNullOrEmpty(equipGuid))
            {
                equipGuid = Guid.NewGuid().ToString();
            }

            switch (msgName)
            {
                // EquipToScene registers the object's serialized data only when it is a
                // CourseEquipObjectV20, and LabObjDelete goes through RemoveEquipObject. Any other
                // name changes nothing here but is still broadcast.
                case "EquipToScene":
                    {
                        if (equipObject is CourseEquipObjectV20 courseEquipObjV20)
                        {
                            AddEquipObject(courseEquipObjV20.SrcData);
                        }
                    }
                    break;
                case "LabObjDelete":
                    {
                        RemoveEquipObject(equipGuid);
                    }
                    break;
            }

            if (!string.IsNullOrEmpty(msgName))
            {
                // The broadcast on the Equip channel happens after the local update, for every
                // non-empty message name.
                VLabMsgUtil.SendMsgByChannel(MsgChannel.Equip, msgName, equipGuid);
            }
        }

        internal override void Refresh()
        {
            // Each top-level object copies its current scene transform, and those of its slaves,
            // into its serialized data.
            foreach (var courseEquipObj in objectDict.Values)
            {
                courseEquipObj.Refresh();
            }
        }

        /// <summary>
        /// Works in two passes. First it drops list entries that no dictionary object wraps. Then
        /// it appends the data of any wrapped object that is missing from the list and packs every
        /// object. Objects whose data is not CourseEquipObjectV20 are packed but never added to the
        /// list.
        /// </summary>
        internal override void Pack()
        {
            //将无效的进行删除
            List<EquipObjectData> deleteList = new List<EquipObjectData>();
            foreach (var src in srcData.listEquipObjectData)
            {
                if (!ContainsEquipObjectData(src))
                {
                    deleteList.Add(src);
                }
            }

            // Removal happens in a second loop because changing a List while a foreach enumerates
            // it throws an InvalidOperationException.
            foreach (var item in deleteList)
            {
                srcData.listEquipObjectData.Remove(item);
            }

            foreach (var item in objectDict.Values)
            {
                if (item is CourseEquipObjectV20 courseEquipObjectV20)
                {
                    if (!srcData.listEquipObjectData.Contains(courseEquipObjectV20.SrcData))
                    {
                        srcData.listEquipObjectData.Add(courseEquipObjectV20.SrcData);
                    }
                }
                item.Pack();
            }
        }

        /// <summary>
        /// 是否包含分组
        /// </summary>
        /// <param name="groupId"></param>
        /// <returns></returns>
        internal override bool ContainsGroup(int groupId)
        {
            // Only top-level objects are compared; a group id carried only by slaves is not found.
            var courseEquipObjects = GetAllEquipObjects();
            foreach (var equipObject in courseEquipObjects)
            {
                if (equipObject.GroupID == groupId)
                {
                    return true;
                }
            }

            return false;
        }
        #endregion

        internal LabModel_2_0_0.EquipObjectModel SrcData
        {
            get
            {
                return srcData;
            }
        }

        /// <summary>
        /// 外部接口获取2.0版本器材
        /// </summary>
        /// <param name="objectGuid"></param>
        /// <returns></returns>
        public LabModel_2_0_0.EquipObjectData GetOriginEquipObjectData(string objectGuid)
        {
            // Does not return the stored data. It looks up the object's template in the current
            // scene's template list and asks the course manager to create a new equipment object
            // with the same GUID from that template, then returns that new object's data. The
            // result is null when the GUID is unknown, the template is missing, or the created
            // object is not a CourseEquipObjectV20.
            CourseEquipObject eo = null;
            CourseEquipObject eobj = GetEquipObject(objectGuid);
            if (eobj == null)
            {
                Debug.LogWarning("Get equipobjectinstance is null !!!");
                return null;
            }
            CourseEquipTemplateList templatelist = PlayerCoreEntry.CourseScene.EquipTemplateList;
            CourseEquipTemplate cet = templatelist.GetEquipTemplate(eobj.TemplateGUID);
            if (cet != null)
            {
                eo = PlayerCoreEntry.CourseMgr.CreateEquipObject(objectGuid, cet, cet.EquipCode, cet.EquipTypeID);
            }
            else
            {
                Debug.LogWarning("***relative equiptemplateguid has problem **" + eobj.TemplateGUID);
            }

            if (eo is CourseEquipObjectV20 courseEquipObjectv20)
            {
                return courseEquipObjectv20.SrcData;
            }
            else
            {
                return null;
            }
        }

        public List<LabModel_2_0_0.EquipObjectData> GetAllOriginEquipObjectData()
        {
            // Adds one entry per top-level object in dictionary order, including null entries when
            // a lookup fails, so the count always equals EquipObjectsCount.
            List<LabModel_2_0_0.EquipObjectData> objectData = new List<LabModel_2_0_0.EquipObjectData>();
            foreach (var item in objectDict)
            {
                LabModel_2_0_0.EquipObjectData odata = GetOriginEquipObjectData(item.Value.GUID);
                objectData.Add(odata);
            }

            return objectData;
        }

        private bool ContainsEquipObjectData(LabModel_2_0_0.EquipObjectData data)
        {
            // Matches the given data with == against each wrapper's SrcData; wrappers of other
            // types never match.
            foreach (var item in objectDict.Values)
            {
                if (item is CourseEquipObjectV20 courseEquipObjectV20)
                {
                    if (courseEquipObjectV20.SrcData == data)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private void AddEquipObject(LabModel_2_0_0.EquipObjectData data)
        {
            // An empty GUID cannot serve as a dictionary key, so the entry is logged with its
            // object type and name and then dropped.
            if (string.IsNullOrEmpty(data.equipData.GUID))
            {
                Debug.LogErrorFormat("equip object guid is empty. labobjtype: {0}, name: {1}", data.equipData.itemData.labObjType, data.equipData.itemData.classAndABName);
                return;
            }

            // A GUID that is already present is ignored silently: neither collection changes and
            // no state change fires.
            if (!objectDict.ContainsKey(data.equipData.GUID))
            {
                // During SetData the data already sits in the list, so this check prevents a
                // duplicate entry.
                if (!srcData.listEquipObjectData.Contains(data))
                {
                    srcData.listEquipObjectData.Add(data);
                }
                CourseEquipObjectV20 obj = new CourseEquipObjectV20(data);
                obj.Owner = this;
                objectDict.Add(obj.GUID, obj);
                InvokeStateChange();
            }
        }

        private void AddEquipObject(CourseEquipData equipData, EquipObjectType equipObjectType)
        {
            // Promotes a slave's data to a standalone top-level object. Null input, an empty GUID
            // or a GUID that is already a key is ignored. This overload does not notify; its
            // callers raise the state change once they are done.
            if (null != equipData)
            {
                if (!string.IsNullOrEmpty(equipData.GUID) && !objectDict.ContainsKey(equipData.GUID))
                {
                    CourseEquipDataV20 courseEquipDataV20 = null;
                    if (equipData is CourseEquipDataV20)
                    {
                        courseEquipDataV20 = equipData as CourseEquipDataV20;
                    }

                    // For V20 data with group information, all three group fields are reset to
                    // their independent values so the promoted item is no longer handled as a
                    // grouped slave.
                    if(null != courseEquipDataV20 && null != courseEquipDataV20.SrcData && null != courseEquipDataV20.SrcData.groupData)
                    {
                        courseEquipDataV20.SrcData.groupData.delStrategy = (EquipGroupDelStrategy)DelStrategy.Independent;
                        courseEquipDataV20.SrcData.groupData.slaveType = (SlaveEquipType)SlaveType.IndependentSlave;
                        courseEquipDataV20.SrcData.groupData.slaveDelStrategy = (SlaveEquipDelStrategy)SlaveDelStrategy.Independent;
                    }

                    EquipObjectData newEquipObjectData = new EquipObjectData();
                    if (null != courseEquipDataV20)
                    {
                        newEquipObjectData.equipData = courseEquipDataV20.SrcData;
                    }
                    // Appended without a Contains check, because newEquipObjectData is a fresh
                    // instance that cannot already be in the list.
                    srcData.listEquipObjectData.Add(newEquipObjectData);
                    CourseEquipObjectV20 obj = new CourseEquipObjectV20(newEquipObjectData);
                    // The type is assigned before Owner, so the setter's NotifyDataDirty finds no
                    // owner and raises nothing.
                    obj.EquipObjectType = equipObjectType;
                    obj.Owner = this;
                    objectDict.Add(obj.GUID, obj);
                }
            }
        }

        // IRedStateNode

        Action<bool> stateChangeAction;

        /// <summary>
        /// Handlers are combined into a multicast delegate; a handler registered twice runs twice,
        /// and each unregister removes one registration.
        /// </summary>
        public void RegisterStateChange(Action<bool> action)
        {
            stateChangeAction += action;
        }

        public void UnRegisterStateChange(Action<bool> action)
        {
            stateChangeAction -= action;
        }

        public void NotifyStateChanged(bool isRed) { }

        /// <summary>
        /// Every caller in this class uses the default of true, and nothing happens when no handler
        /// is registered.
        /// </summary>
        protected void InvokeStateChange(bool isDirty = true)
        {
            stateChangeAction?.Invoke(isDirty);
        }

        internal override void NotifyDataDirty()
        {
            InvokeStateChange();
        }

    }
}

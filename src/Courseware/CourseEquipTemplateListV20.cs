/*
 * Keeps the equipment templates of a 2.0 courseware as a GUID-keyed dictionary of template
 * wrappers, alongside the serialized srcData.listEquipTemplateData. SetData rebuilds the
 * dictionary from the model. AddEquipTemplate and RemoveEquipTemplate edit both collections
 * together, and Pack reconciles them before saving. Slave templates are found by scanning each
 * master's slaves, and changes reach subscribers through the same IRedStateNode delegate scheme
 * the equipment object list uses.
 */
namespace RalvoRo.PlayerCore.Courseware
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using RalvoRo.PlayerCore.RedSys;
    using LabModel_2_0_0;
    using RalvoRo.LabEvent;

    [Serializable]
    class CourseEquipTemplateListV20 : CourseEquipTemplateList, IRedStateNode
    {
        LabModel_2_0_0.EquipmentTemplateModel srcData; // 原始数据
        /// <summary>
        /// Holds only top-level templates keyed by GUID; slave templates live inside their master's
        /// EquipData.
        /// </summary>
        private Dictionary<string, CourseEquipTemplate> templateDict = new Dictionary<string, CourseEquipTemplate>();
        /// <summary>
        /// 器材模版数量
        /// </summary>
        public override int EquipTemplatesCount
        {
            get
            {
                return templateDict.Count;
            }
        }

        // MARK: - 方法
		public CourseEquipTemplateListV20(EquipmentTemplateModel srcData)
        {
            SetData(srcData);
        }

        public CourseEquipTemplateListV20()
        {
            SetData(new EquipmentTemplateModel());
        }

        public void SetData(EquipmentTemplateModel srcData)
        {
            this.srcData = srcData;

            // Rebuilding raises no state change, because the private AddEquipTemplate overload
            // does not notify.
            templateDict.Clear();
            foreach (var template in srcData.listEquipTemplateData)
            {
                AddEquipTemplate(template);
            }
        }

        #region implement CourseEquipTemplateList
        /// <summary>
        /// 获取器材模版
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        public override CourseEquipTemplate GetEquipTemplate(string guid)
        {
            // The guard keeps a null key away from TryGetValue, which would throw; null and empty
            // GUIDs both return null.
            if (!string.IsNullOrEmpty(guid))
            {
                CourseEquipTemplate template;
                if (templateDict.TryGetValue(guid, out template))
                {
                    return template;
                }
            }

            return null;
        }

        /// <summary>
        /// 获取器材模版
        /// </summary>
        /// <param name="equipTypeId">Equip type identifier.</param>
        public override CourseEquipTemplate GetEquipTemplate(int equipTypeId)
        {
            // Returns the first template with that type id in enumeration order, or null when none
            // matches.
            foreach (var obj in templateDict.Values)
            {
                if (obj.EquipTypeID == equipTypeId)
                {
                    return obj;
                }
            }

            return null;
        }

        /// <summary>
        /// 获取所有器材模版
        /// </summary>
        /// <returns></returns>
        public override ICollection<CourseEquipTemplate> GetAllEquipTemplates()
        {
            // A new list is returned, so callers can modify it without affecting the dictionary.
            return new List<CourseEquipTemplate>(templateDict.Values);
        }

        public override ICollection<CourseEquipTemplate> GetAllEquipTemplatesByType(int equipTypeId)
        {
            // Collects every template of that type; the result is an empty list, never null, when
            // nothing matches.
            List<CourseEquipTemplate> result = new List<CourseEquipTemplate>();
            foreach (var obj in templateDict.Values)
            {
                if (obj.EquipTypeID == equipTypeId)
                {
                    result.Add(obj);
                }
            }

            return result;
        }

        public override CourseEquipTemplate GetEquipTemplateByIndex(int index)
        {
            // The index follows the dictionary's enumeration order; a negative or out-of-range
            // index returns null.
            int curIndex = 0;
            foreach (var kvp in templateDict)
            {
                if (curIndex == index)
                {
                    return kvp.Value;
                }
                curIndex++;
            }

            return null; 
        }

        /// <summary>
        /// 移除器材模版
        /// </summary>
        /// <param name="guid"></param>
        public override void RemoveEquipTemplate(string guid)
        {
            // A top-level GUID removes that template alone, slaves included. A slave GUID consults
            // its master. Related removes the whole master without restoring any slaves, while
            // Independent and SlaveIndependent detach only that slave. Any other strategy removes
            // nothing and raises no notification.
            if (!string.IsNullOrEmpty(guid))
            {
                var equipTemplate = GetEquipTemplate(guid);
                if (null != equipTemplate)
                {
                    templateDict.Remove(guid);
                    if (equipTemplate is CourseEquipTemplateV20 temp)
                    {
                        srcData.listEquipTemplateData.Remove(temp.SrcData);
                    }

                    InvokeStateChange();
                }
                else
                {
                    equipTemplate = GetMasterEquipTemplate(guid);
                    if (null != equipTemplate)
                    {
                        switch (equipTemplate.EquipData.GroupDelStrategy)
                        {
                            case EquipGroupDelStrategy.Related:
                                {
                                    templateDict.Remove(equipTemplate.GUID);
                                    if (equipTemplate is CourseEquipTemplateV20 temp)
                                    {
                                        srcData.listEquipTemplateData.Remove(temp.SrcData);
                                    }

                                    InvokeStateChange();
                                }
                                break;
                            case EquipGroupDelStrategy.Independent:
                                {
                                    equipTemplate.RemoveSlave(guid);
                                    InvokeStateChange();
                                }
                                break;
                            case EquipGroupDelStrategy.SlaveIndependent:
                                {
                                    equipTemplate.RemoveSlave(guid);
                                    InvokeStateChange();
                                }
                                break;
                        }
                    }
                }
            }
        }

        public override CourseEquipTemplate GetMasterEquipTemplate(string guid)
        {
            if (string.IsNullOrEmpty(guid))
            {
                return null;
            }

            // A GUID that is a top-level key returns null, so this only resolves slave GUIDs to
            // their masters.
            if (!templateDict.ContainsKey(guid))
            {
                foreach (var equipTemplate in templateDict.Values)
                {
                    var slaves = equipTemplate.GetAllSlaves();
                    if (null != slaves)
                    {
                        foreach (var s in slaves)
                        {
                            if (s.GUID == guid)
                            {
                                return equipTemplate;
                            }
                        }
                    }
                }
            }

            return null;
        }
        public override void UpdateEquipTemplate(CourseEquipTemplate equipTemplate, string msgName, string equipGuid)
        {
            if (string.IsNullOrEmpty(equipGuid))
            {
                // An empty GUID is replaced by a fresh one so the message always carries an id; a
                // removal with that id matches nothing.
                equipGuid = Guid.NewGuid().ToString();
            }

            switch (msgName)
            {
                // Both branches notify once more after the callee, which may already have notified
                // itself. Other message names change nothing here but are still broadcast.
                case "EquipToEditorParticleEquipCreate":
                    {
                        AddEquipTemplate(equipTemplate);
                        InvokeStateChange();
                    }
                    break;
                case "EditorEquipListDelete":
                    {
                        RemoveEquipTemplate(equipGuid);
                        InvokeStateChange();
                    }
                    break;
            }

            if (!string.IsNullOrEmpty(msgName))
            {
                // Broadcast on the Equip channel after the local change, for every non-empty
                // message name.
                VLabMsgUtil.SendMsgByChannel(MsgChannel.Equip, msgName, equipGuid);
            }
        }

        internal override void Refresh()
        {
        }

        internal override void Pack()
        {
            // Templates are packed first. The list is then reconciled: entries no wrapper holds
            // are dropped, and wrapped data missing from the list is appended. Removal uses a
            // separate loop so the list is not changed while it is being enumerated.
            foreach (var t in templateDict)
            {
                t.Value.Pack();
            }

            //将无效的进行删除
            List<EquipTemplateData> deleteList = new List<EquipTemplateData>();
            foreach (var src in srcData.listEquipTemplateData)
            {
                if (!ContainsEquipTemplateData(src))
                {
                    deleteList.Add(src);
                }
            }

            foreach (var item in deleteList)
            {
                srcData.listEquipTemplateData.Remove(item);
            }

            foreach (var item in templateDict.Values)
            {
                if (item is CourseEquipTemplateV20 courseEquipTemplateV20)
                {
                    if (!srcData.listEquipTemplateData.Contains(courseEquipTemplateV20.SrcData))
                    {
                        srcData.listEquipTemplateData.Add(courseEquipTemplateV20.SrcData);
                    }
                }
            }
        }

        /// <summary>
        /// 是否包含分组
        /// </summary>
        /// <param name="groupId"></param>
        /// <returns></returns>
        internal override bool ContainsGroup(int groupId)
        {
            // Checks top-level templates only; a group id carried only by slave templates is not
            // found.
            foreach (var template in templateDict.Values)
            {
                if (template.GroupID == groupId)
                {
                    return true;
                }
            }

            return false;
        }
        #endregion

        internal LabModel_2_0_0.EquipmentTemplateModel SrcData
        {
            get
            {
                return srcData;
            }
        }

        public override bool AddEquipTemplate(CourseEquipTemplate equipTemplate)
        {
            // Returns false for null, for a GUID that is already present, and for any template
            // that is not CourseEquipTemplateV20; in that last case nothing is stored. On success
            // the template is adopted as owned and subscribers are notified.
            if (null == equipTemplate)
            {
                return false;
            }

            if (!templateDict.ContainsKey(equipTemplate.GUID))
            {
                if (equipTemplate is CourseEquipTemplateV20 temp)
                {
                    if (!srcData.listEquipTemplateData.Contains(temp.SrcData))
                    {
                        srcData.listEquipTemplateData.Add(temp.SrcData);
                    }

                    equipTemplate.Owner = this;
                    templateDict.Add(equipTemplate.GUID, equipTemplate);
                    InvokeStateChange();
                    return true;
                }
            }
            return false;
        }

        private CourseEquipTemplate AddEquipTemplate(EquipTemplateData templateData)
        {
            // Used by SetData for raw data. It returns the new wrapper, or null for null input or
            // a duplicate GUID, and never notifies.
            if (null == templateData)
            {
                return null;
            }
            
            if (!templateDict.ContainsKey(templateData.equipData.GUID))
            {
                // During SetData the data is already in the list, so this check avoids adding it
                // twice.
                if (!srcData.listEquipTemplateData.Contains(templateData))
                {
                    srcData.listEquipTemplateData.Add(templateData);
                }

                CourseEquipTemplateV20 obj = new CourseEquipTemplateV20(templateData);
                obj.Owner = this;
                templateDict.Add(templateData.equipData.GUID, obj);

                return obj;
            }
            return null;
        }

        private bool ContainsEquipTemplateData(EquipTemplateData templateData)
        {
            // Compares the given data with == against the SrcData of each V20 wrapper; wrappers of
            // other types never match.
            foreach (var item in templateDict.Values)
            {
                if(item is CourseEquipTemplateV20)
                {
                    CourseEquipTemplateV20 templateV20 = item as CourseEquipTemplateV20;
                    if (templateV20.SrcData == templateData)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        #region Implementation of IRedStateNode

        Action<bool> stateChangeAction;

        /// <summary>
        /// Handlers are combined into a multicast delegate; registering the same handler twice
        /// makes it run twice.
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

        protected void InvokeStateChange(bool isDirty = true)
        {
            // Invoking the delegate does nothing when no handler is registered; every call in this
            // class passes true.
            stateChangeAction?.Invoke(isDirty);
        }

        internal override void NotifyDataDirty()
        {
            // Owned templates reach this through their Owner reference, so their edits are
            // reported to the list's subscribers.
            InvokeStateChange();
        }

        #endregion
    }
}

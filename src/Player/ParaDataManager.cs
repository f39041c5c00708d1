/*
 * Implements IVLabParameterMgr by forwarding calls to two container-resolved services: data
 * queries go to VLabObjectData and UI actions go to VLabUIAction. LabObjectIdManager translates
 * between entity ids and GUIDs where a wrapper needs the other form. Raw JSON results are wrapped
 * in LabObjectParameter or LabObjectLabelData, and parse errors are logged instead of thrown.
 */
using System;
using Autofac;
using LitJson;
using RalvoRo.LabFramework;
using UnityEngine;

namespace RalvoRo.PlayerCore.Player
{
    [RegisterAttribute(Singleton = true)]
    internal class ParaDataManager : IVLabParameterMgr
    {
        #region IVLabParameterMgr
        /// <summary>
        /// Both services are resolved in field initializers, once per instance. They must be
        /// registered in the container before this class is constructed.
        /// </summary>
        private VLabObjectData vLabObjectData = DependencyInjection.Container.Resolve<VLabObjectData>();
        private VLabUIAction vLabUIAction = DependencyInjection.Container.Resolve<VLabUIAction>();

        public void SetParams(string entityId, string key, string value)
        {
            vLabObjectData.SetParams(entityId, key, value);
        }

        /// <summary>
        /// Takes an entity id, reads its parameter JSON, and maps the id to a GUID for the wrapper.
        /// If SetJsonData throws, the error is logged and the partly filled object is still
        /// returned. The result is null for an empty id or when no parameters exist.
        /// </summary>
        public LabObjectParameter GetParams(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }

            var json = vLabObjectData.GetParams(id);
            string guid = MonoSingleton<LabObjectIdManager>.Instance.GetGuid(id);
            if (json != null)
            {
                LabObjectParameter labObjParam = new LabObjectParameter();
                try
                {
                    labObjParam.SetJsonData(guid, json);
                }
                catch (Exception ex)
                {
                    Debug.LogError("ParaDataManager GetParams exception: " + ex.Message);
                }

                return labObjParam;
            }
            return null;
        }

        /// <summary>
        /// The reverse of GetParams: the GUID is mapped to an entity id for the lookup, and the
        /// caller's GUID goes into the wrapper.
        /// </summary>
        public LabObjectParameter GetParamByGuid(string guid)
        {
            if (string.IsNullOrEmpty(guid))
            {
                return null;
            }

            string id = MonoSingleton<LabObjectIdManager>.Instance.GetEntityId(guid);
            var json = vLabObjectData.GetParams(id);

            if (json != null)
            {
                LabObjectParameter labObjParam = new LabObjectParameter();
                try
                {
                    labObjParam.SetJsonData(guid, json);
                }
                catch (Exception ex)
                {
                    Debug.LogError("ParaDataManager GetParams exception: " + ex.Message);
                }

                return labObjParam;
            }
            return null;
        }

        //设置参数面板
        public void SetParam(JsonData jsonData)
        {
            vLabUIAction.SetParam(jsonData);
        }

        public void SetParam(string[] strs)
        {
            // The strings are sent to the UI as a JSON array in their original order.
            vLabUIAction.SetParam(ConsturctParamJson(strs));
        }

        /// <summary>
        /// 镜头看向固定实验中的器材
        /// </summary>
        public void FixElement(string id)
        {
            vLabUIAction.FixElement(id);
        }

        public JsonData GetAllStageElementsData()
        {
            return vLabObjectData.GetElementDatas();
        }

        public LineNodeData[] GetLineLeaps(string id)
        {
            return vLabObjectData.GetLeaps(id);
        }

        public void BreakLineLinks(string id)
        {
            vLabUIAction.BreakLineLink(id);
        }

        public void BreakLineNodeLink(string id, string nodeId)
        {
            vLabUIAction.BreakLineNodeLink(id, nodeId);
        }

        public void HighlightLine(string id, bool isHighlight)
        {
            vLabUIAction.HighlightLine(id, isHighlight);
        }

        public string[] GetLinkLines(string id)
        {
            return vLabObjectData.GetLinkLines(id);
        }

        public void BreakLeapLinkLine(string leapId, string lineId)
        {
            vLabUIAction.BreakLeapLinkLine(leapId, lineId);
        }

        /// <summary>
        /// 相机闲置后，自动归位视角
        /// </summary>
        public void ResetCameraView()
        {
            vLabUIAction.ResetCameraView();
        }

        public void LabObjPosUpdated(string entityId, float[] pos)
        {
            vLabUIAction.LabObjPosUpdated(entityId, pos);
        }

        public void OnClickUI()
        {
            vLabUIAction.OnClickUI();
        }

        public void ShowOrHideLabObjects(bool isShow, string[] entityIds)
        {
            vLabUIAction.ShowOrHideLabObjects(isShow, entityIds);
        }

        public bool NeedCustomItem(string id)
        {
            // True when the element has non-empty custom content.
            return !string.IsNullOrEmpty(vLabObjectData.GetElementCustomContent(id));
        }

        public bool ShowCustomItem(string id)
        {
            return vLabObjectData.IsElementShowCustomItem(id);
        }

        public bool NeedReadingItem(string id)
        {
            // A reading or a serial number on its own is enough to need the reading item.
            return !string.IsNullOrEmpty(vLabObjectData.GetElementReading(id)) || !string.IsNullOrEmpty(vLabObjectData.GetElementSerialNum(id));
        }

        public bool ShowReadingItem(string id)
        {
            return vLabObjectData.IsElementShowReadingItem(id);
        }

        public bool GetElementState(string id)
        {
            return vLabObjectData.GetElementState(id);
        }

        /// <summary>
        /// Only for the Proto application type and an empty serial number, the number falls back to
        /// LabObjectManager's serial for the mapped GUID. When no GUID maps, "1" is returned. In
        /// all other cases the stored value is returned as-is, which may be empty or null.
        /// </summary>
        public string GetElementSerialNum(string id)
        {
            var num = vLabObjectData.GetElementSerialNum(id);
            var coreIns = DependencyInjection.Container.Resolve<IVLabCommon>();
            if (coreIns.ApplicationType == ApplicationType.Proto && string.IsNullOrEmpty(num))
            {
                string guid = MonoSingleton<LabObjectIdManager>.Instance.GetGuid(id);
                if (!string.IsNullOrEmpty(guid))
                {
                    num = Singleton<LabObjectManager>.Instance.GetEquipSerailNum(guid).ToString();
                }
                else
                {
                    // proto 有旧课程需要补丁的地方，该 id 不一定符合新课程的要求，保留 “1”
                    return "1";
                }
            }
            return num;
        }

        public string GetElementReading(string id)
        {
            return vLabObjectData.GetElementReading(id);
        }

        public string GetElementCustomContent(string id)
        {
            return vLabObjectData.GetElementCustomContent(id);
        }

        public string GetElementBrokenReason(string objId)
        {
            return vLabObjectData.GetBrokenReason(objId);
        }

        public bool GetElementIsLock(string id)
        {
            return vLabObjectData.GetElementIsLock(id);
        }

        public bool GetElementParamsUIInteractable(string id)
        {
            return vLabObjectData.GetElementParamsUIInteractable(id);
        }

        public bool GetReadingItemIsAlwaysShow(string id)
        {
            return vLabObjectData.GetReadingItemIsAlwaysShow(id);
        }

        /// <summary>
        /// Returns null only when no label JSON exists. If deserialization throws, the
        /// default-constructed LabObjectLabelData is returned instead.
        /// </summary>
        public LabObjectLabelData GetElementLabelData(string id)
        {
            var jsonData = vLabObjectData.GetElementLabelData(id);
            if (jsonData != null)
            {
                LabObjectLabelData labelData = new LabObjectLabelData();
                try
                {
                    labelData = JsonMapper.ToObject<LabObjectLabelData>(jsonData.ToJson());
                }
                catch (Exception ex)
                {
                    Debug.LogError("ParaDataManager GetElementLabelData exception: " + ex.Message);
                }
                return labelData;
            }
            return null;
        }
        #endregion

        /// <summary>
        /// 构建JsonData
        /// </summary>
        /// <param name="strs"></param>
        /// <returns></returns>
        private JsonData ConsturctParamJson(string[] strs)
        {
            // Each string is appended as an array element, so {"a","b"} becomes ["a","b"]. A null
            // input returns a new JsonData with nothing added.
            JsonData result = new JsonData();
            if (strs == null)
            {
                return result;
            }

            foreach (string str in strs)
            {
                result.Add(str);
            }

            return result;
        }

        /// <summary>
        /// Packs the three values into an array in the order guid, paramKey, paramValue before
        /// sending it to the UI.
        /// </summary>
        public void OnEquipInteractted(string guid, string paramKey, string paramValue)
        {
            OnEquipInteractted(new[] { guid, paramKey, paramValue });
        }

        public void OnEquipInteractted(string[] strs)
        {
            vLabUIAction.OnEquipInteractted(ConsturctParamJson(strs));
        }
    }
}

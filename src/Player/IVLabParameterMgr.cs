/*
 * Reads and writes element parameters, and drives link lines, the camera, visibility and
 * per-element status queries.
 */
using LitJson;

namespace RalvoRo.PlayerCore.Player
{
    public interface IVLabParameterMgr
    {
        LabObjectParameter GetParams(string id);

        LabObjectParameter GetParamByGuid(string guid);

        /// <summary>
        /// There are three ways to set parameters: an entity, key and value triple; a JsonData
        /// object; or a string array.
        /// </summary>
        void SetParams(string entityId, string key, string value);
        
        void SetParam(JsonData jsonData);
        
        void SetParam(string[] strs);

        /// <summary>
        /// Interactions come in as a GUID, key and value triple, or as a string array.
        /// </summary>
        void OnEquipInteractted(string guid, string paramKey, string paramValue);

        void OnEquipInteractted(string[] strs);

        void FixElement(string id);

        JsonData GetAllStageElementsData();

        /// <summary>
        /// Line and leap queries return LineNodeData or string arrays. The Break methods remove a
        /// line's links, a single node link, or a leap-to-line link.
        /// </summary>
        LineNodeData[] GetLineLeaps(string id);

        void BreakLineLinks(string id);

        void BreakLineNodeLink(string id, string nodeId);

        void HighlightLine(string id, bool isHighlight);

        string[] GetLinkLines(string id);

        void BreakLeapLinkLine(string leapId, string lineId);

        void ResetCameraView();

        /// <summary>
        /// Position is passed as a float array for the entity.
        /// </summary>
        void LabObjPosUpdated(string entityId, float[] pos);

        void OnClickUI();

        void ShowOrHideLabObjects(bool isShow, string[] entityIds);

        /// <summary>
        /// Each Need/Show pair asks two separate questions per ID: whether the item is needed, and
        /// whether it is shown.
        /// </summary>
        bool NeedCustomItem(string id);

        bool ShowCustomItem(string id);

        bool NeedReadingItem(string id);

        bool ShowReadingItem(string id);

        bool GetElementState(string id);

        string GetElementSerialNum(string id);

        string GetElementReading(string id);

        string GetElementCustomContent(string id);

        string GetElementBrokenReason(string objId);

        bool GetElementIsLock(string id);

        bool GetElementParamsUIInteractable(string id);

        bool GetReadingItemIsAlwaysShow(string id);

        LabObjectLabelData GetElementLabelData(string id);
    }
}

/*
 * UI action registry. Most of these are listeners whose parameter lists match the
 * IVLabParameterMgr methods of the same name, such as FixElement, HighlightLine, LabObjPosUpdated
 * and ShowOrHideLabObjects. The trigger methods at the end cover double click, observe, best view
 * and lock. Only the double-click and lock-button listeners have Remove methods.
 */
using System;
using LitJson;

namespace RalvoRo.PlayerCore.Player
{
    public interface IVLabUIAction
    {
        /// <summary>
        /// Operate and interaction listeners receive the payload as JsonData.
        /// </summary>
        void AddListenerOnOperateElement(Action<JsonData> callback);

        void AddListenerOnEquipInteractted(Action<JsonData> callback);

        void AddListenerOnFixElement(Action<string> callback);

        void AddListenerOnBreakLineLink(Action<string> callback);

        /// <summary>
        /// Both two-string listeners take a pair of IDs, matching the two-ID break methods in
        /// IVLabParameterMgr.
        /// </summary>
        void AddListenerOnBreakLineNodeLink(Action<string, string> callback);

        void AddListenerOnBreakLeapLinkLineNode(Action<string, string> callback);

        void AddListenerOnHighlightLine(Action<string, bool> callback);

        void AddListenerOnResetCameraView(Action callBack);

        void AddListenerOnLabObjPosUpdated(Action<string, float[]> callBack);

        void AddListenerDoubleClickLabObj(Action<string> callback);

        void RemoveListenerDoubleClickLabObj(Action<string> callback);

        void AddListenerOnLockButtonClick(Action<string> callback);

        void RemoveListenerOnLockButtonClick(Action<string> callback);

        void AddListenerOnClickUI(Action callBack);

        /// <summary>
        /// Registers an OnGetBool, whose bool result is what IsBestAgnleState returns for an ID.
        /// </summary>
        void AddListenerOnIsBestAgnleState(OnGetBool callback);

        void AddListenerOnSwitchBestViewTarget(Action<string> callBack);

        void AddListenerOnObserveTarget(Action<string> callback);

        void AddListenerShowOrHideLabObjects(Action<bool, string[]> callBack);

        bool IsBestAgnleState(string id);

        void DoubleClickLabObj(string entityId);

        void ObserveTarget(string entityID);
        
        void SwitchBestViewTarget(string entityID);

        void LockButtonClick(string guid);
    }
}

/*
 * A singleton event hub between UI and scene code. Each AddListener method stores a callback in a
 * delegate field, and the matching method raises it with its arguments, doing nothing when no
 * callback is set. Two subscription styles are mixed. Some AddListener methods append with +=, so
 * many listeners run in order of addition. Others assign with =, so each call replaces the
 * previous listener. Only three events offer a Remove method, and IsBestAgnleState is the one
 * query, returning a bool from its listeners.
 */
using LitJson;
using System;
using UnityEngine;
using Autofac;
using RalvoRo.PlayerCore.Courseware;
using RalvoRo.LabFramework;
using VLabPlatform;
using VLabResource;

namespace RalvoRo.PlayerCore.Player
{
    [RegisterAttribute(Singleton = true)]
    class VLabUIAction : IVLabUIAction
    {
        /// <summary>
        /// The fields from here through resetCameraView, plus labObjPosUpdated, are set by
        /// assignment, so each keeps only its latest listener. The other fields are multicast.
        /// </summary>
        System.Action<JsonData> setParaCallBack;
        System.Action<JsonData> onEquipInteracttedCallBack;
        System.Action<string> fixElement;
        System.Action<string> breakLineLink;
        System.Action<string, string> breakLineNodeLink;
        System.Action<string, string> breakLeapLinkLine;
        System.Action<string, bool> highlightLine;
        System.Action resetCameraView;
        System.Action<string> doubleClickLabObj;
        System.Action<string> lockButtonClick;
        System.Action<string, float[]> labObjPosUpdated;
        System.Action clickUI;
        System.Action<string> switchBestViewTarget;
        OnGetBool isBestAgnleState;
        System.Action<string> ReadingItemPosUpdate;
        System.Action<string> observeTarget;
        System.Action<bool, string[]> showOrHideLabObjects;
        System.Action<string, string, string> onSetElementParamss;

        public void AddListenerDoubleClickLabObj(System.Action<string> callback)
        {
            // Appends: the same delegate added twice runs twice and needs two removals.
            doubleClickLabObj += callback;
        }

        public void AddListenerOnSetElementParams(Action<string, string, string> callback)
        {
            onSetElementParamss += callback;
        }

        public void RemoveListenerOnSetElementParams(Action<string, string, string> callback)
        {
            // Removing a delegate that was never added leaves the invocation list unchanged.
            onSetElementParamss -= callback;
        }

        public void RemoveListenerDoubleClickLabObj(System.Action<string> callback)
        {
            doubleClickLabObj -= callback;
        }

        public void AddListenerOnFixElement(System.Action<string> callback)
        {
            // Replaces any earlier listener, so FixElement notifies only the most recent caller of
            // this method.
            fixElement = callback;
        }

        public void AddListenerOnOperateElement(System.Action<JsonData> callback)
        {
            // Also replaces the earlier listener, so SetParam forwards the JsonData to this one
            // listener only.
            setParaCallBack = callback;
        }

        public void AddListenerOnEquipInteractted(System.Action<JsonData> callback)
        {
            onEquipInteracttedCallBack = callback;
        }

        public void AddListenerOnBreakLineLink(System.Action<string> callback)
        {
            breakLineLink = callback;
        }

        public void AddListenerOnBreakLineNodeLink(Action<string, string> callback)
        {
            breakLineNodeLink = callback;
        }

        public void AddListenerOnHighlightLine(Action<string, bool> callback)
        {
            highlightLine = callback;
        }

        public void AddListenerOnBreakLeapLinkLineNode(Action<string, string> callback)
        {
            breakLeapLinkLine = callback;
        }

        public void AddListenerOnResetCameraView(Action callBack)
        {
            resetCameraView = callBack;
        }

        public void AddListenerOnLabObjPosUpdated(Action<string, float[]> callBack)
        {
            labObjPosUpdated = callBack;
        }

        public void AddListenerOnClickUI(Action callBack)
        {
            // Appends, so every registered listener runs on OnClickUI.
            clickUI += callBack;
        }

        public void AddListenerShowOrHideLabObjects(Action<bool, string[]> callBack)
        {
            showOrHideLabObjects += callBack;
        }

        public void SetParam(JsonData data)
        {
            setParaCallBack?.Invoke(data);
        }

        public void OnEquipInteractted(JsonData jsonData)
        {
            onEquipInteracttedCallBack?.Invoke(jsonData);
        }

        public void FixElement(string id)
        {
            fixElement?.Invoke(id);
        }

        public void BreakLineLink(string id)
        {
            breakLineLink?.Invoke(id);
        }

        public void BreakLineNodeLink(string id, string nodeId)
        {
            breakLineNodeLink?.Invoke(id, nodeId);
        }

        public void HighlightLine(string id, bool isHighlight)
        {
            highlightLine?.Invoke(id, isHighlight);
        }

        public void BreakLeapLinkLine(string leapId, string lineId)
        {
            breakLeapLinkLine?.Invoke(leapId, lineId);
        }

        public void ResetCameraView()
        {
            resetCameraView?.Invoke();
        }

        public void LabObjPosUpdated(string entityId, float[] pos)
        {
            labObjPosUpdated?.Invoke(entityId, pos);
        }

        public void DoubleClickLabObj(string entityId)
        {
            if (doubleClickLabObj != null)
            {
                // Same effect as the ?.Invoke form used elsewhere: with no listeners, nothing is
                // called.
                doubleClickLabObj(entityId);
            }
        }


        public void AddListenerOnLockButtonClick(Action<string> callback)
        {
            lockButtonClick += callback;
        }

        public void RemoveListenerOnLockButtonClick(Action<string> callback)
        {
            lockButtonClick -= callback;
        }

        public void LockButtonClick(string guid)
        {
            lockButtonClick?.Invoke(guid);
        }

        public void OnClickUI()
        {
            if (clickUI != null)
            {
                clickUI();
            }
        }

        public void AddListenerOnIsBestAgnleState(OnGetBool callback)
        {
            isBestAgnleState += callback;
        }

        public bool IsBestAgnleState(string id)
        {
            // Returns false when there are no listeners. With several listeners all of them run,
            // and the result is the last one's return value, as with any multicast delegate that
            // has a return type. Example: listeners returning true and then false give false.
            return isBestAgnleState != null && isBestAgnleState(id);
        }

        public void AddListenerOnSwitchBestViewTarget(Action<string> callback)
        {
            switchBestViewTarget += callback;
        }

        public void SwitchBestViewTarget(string entityID)
        {
            switchBestViewTarget?.Invoke(entityID);
        }

        public void AddListenerOnObserveTarget(System.Action<string> callback)
        {
            observeTarget += callback;
        }

        public void ObserveTarget(string entityID)
        {
            observeTarget?.Invoke(entityID);
        }

        public void ShowOrHideLabObjects(bool isShow, string[] entityIds)
        {
            // Passes the id array through as given, so every listener receives the same array
            // instance.
            showOrHideLabObjects?.Invoke(isShow, entityIds);
        }
    }
}

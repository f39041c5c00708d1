/*
 * Lookups of per-element display and observation properties, keyed by element ID. Most members
 * register a delegate from PlayerDefines that, given an ID, returns a bool, string, float, Color,
 * JsonData or LineNodeData array. A group of Get methods exposes the observe-camera values and the
 * binding flag directly. Of all the listeners, only OnSetElementParams has a Remove counterpart.
 */
using System;
using UnityEngine;
using LitJson;

namespace RalvoRo.PlayerCore.Player
{
    public interface IVLabObjectData
    {
        /// <summary>
        /// OnGetElementParams returns JsonData for one element ID.
        /// </summary>
        void AddListenerOnGetElementParams(OnGetElementParams callback);

        /// <summary>
        /// OnGetElementDatas takes no ID, so it answers for all elements at once.
        /// </summary>
        void AddListenerOnGetAllElementsData(OnGetElementDatas callback);

        /// <summary>
        /// OnGetLeaps returns an array of LineNodeData, and OnGetLinkLines returns an array of
        /// strings for the element.
        /// </summary>
        void AddListenerOnGetLeaps(OnGetLeaps callback);

        void AddListenerOnGetLinkLines(OnGetLinkLines callback);

        void AddListenerOnGetElementShowCustomItem(OnGetElementBoolPara callback);

        void AddListenerOnGetElementShowReadingItem(OnGetElementBoolPara callback);

        void AddListenerOnGetElementSerialNumber(OnGetElementStringPara callback);

        void AddListenerOnGetElementReading(OnGetElementStringPara callback);

        void AddListenerOnGetElementCustomContent(OnGetElementStringPara callback);

        void AddListenerOnGetElementState(OnGetElementBoolPara callback);

        void AddListenerOnGetElementBrokenReason(OnGetElementStringPara callback);

        void AddListenerOnGetElementIsLock(OnGetElementBoolPara callback);

        void AddListenerOnGetElementParamsUIInteractable(OnGetElementBoolPara callback);

        void AddListenerOnGetReadingItemIsAlwaysShow(OnGetElementBoolPara callback);

        void AddListenerOnGetElementIsSupportObserveCamera(OnGetElementBoolPara callback);

        void AddListenerOnGetObserveCameraObjectPath(OnGetElementStringPara callback);

        /// <summary>
        /// Size, near and far use the float delegate, and the background color uses the Color
        /// delegate.
        /// </summary>
        void AddListenerOnGetObserveCameraSize(OnGetElementFloatPara callback);

        void AddListenerOnGetObserveCameraNear(OnGetElementFloatPara callback);

        void AddListenerOnGetObserveCameraFar(OnGetElementFloatPara callback);

        void AddListenerOnGetObserveCameraBackgroundColor(OnGetElementColorPara callback);

        void AddListenerOnIsCanObserve(OnGetElementBoolPara callback);

        void AddListenerOnGetElementLabelData(OnGetElementLabelData callback);

        /// <summary>
        /// Receives three strings and returns nothing, unlike the getter delegates above.
        /// </summary>
        void AddListenerOnSetElementParams(Action<string, string, string> callBack);

        void RemoveListenerOnSetElementParams(Action<string, string, string> callBack);

        /// <summary>
        /// These Get methods take the same ID and return the same types as the observe listeners
        /// registered above.
        /// </summary>
        bool GetElementIsSupportObserveCamera(string id);

        bool GetIsCanObserve(string id);

        string GetObserveCameraObjectPath(string id);

        float GetObserveCameraSize(string id);

        float GetObserveCameraNear(string id);

        float GetObserveCameraFar(string id);

        Color GetObserveCameraBackgroundColor(string id);

        /// <summary>
        /// ClickEmpty is the trigger for callbacks registered here, which take no arguments.
        /// </summary>
        void AddListenerOnClickEmpty(Action callBack);
        
        void AddListenerIsBindingByCode(OnGetElementBoolPara callBack);

        void ClickEmpty();

        /// <summary>
        /// Takes a type string, which is passed to the OnGetElementBoolPara delegate registered
        /// through AddListenerIsBindingByCode.
        /// </summary>
        bool GetBindingByCode(string type);
    }
}

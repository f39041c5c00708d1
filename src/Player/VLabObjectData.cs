/*
 * Holds delegates through which other code supplies per-element data by id, and through which
 * callers read that data back without knowing the supplier. Each AddListener method stores a
 * delegate, and the matching getter forwards its arguments to it, returning a fixed default when
 * nothing is stored. Nearly every listener is replaced by the next call, so only the last
 * registered supplier answers. The set-params listener alone accumulates with += and can be
 * removed. The Register attribute marks the class as a singleton, so readers and suppliers share
 * one set of delegates.
 */
using LitJson;
using UnityEngine;
using Autofac;

namespace RalvoRo.PlayerCore.Player
{
    [Register(Singleton =true)]
    class VLabObjectData : IVLabObjectData
    {
        /*委托回调*/
        #region FuncState
        private OnGetElementParams onGetParamsCallBack;
        /// <summary>
        /// Replaces any earlier supplier. Passing null clears it, after which GetParams returns
        /// null.
        /// </summary>
        public void AddListenerOnGetElementParams(OnGetElementParams callback)
        {
            this.onGetParamsCallBack = callback;
        }

        /// <summary>
        /// The only multicast field here: every added handler runs on each SetParams call, in the
        /// order added, and RemoveListenerOnSetElementParams takes one out again.
        /// </summary>
        private System.Action<string, string, string> onSetElementParams;
        public void AddListenerOnSetElementParams(System.Action<string, string, string> callBack)
        {
            // += accumulates instead of replacing, so adding the same handler twice makes it run
            // twice per SetParams call.
            this.onSetElementParams += callBack;
        }

        private OnGetElementDatas onGetElementDatas;
        public void AddListenerOnGetAllElementsData(OnGetElementDatas callback)
        {
            this.onGetElementDatas = callback;
        }

        private OnGetLeaps onGetLeaps;
        public void AddListenerOnGetLeaps(OnGetLeaps callback)
        {
            this.onGetLeaps = callback;
        }

        private OnGetLinkLines onGetLinkLines;
        public void AddListenerOnGetLinkLines(OnGetLinkLines callback)
        {
            this.onGetLinkLines = callback;
        }
        private OnGetElementBoolPara onGetElementShowCustomItem;
        public void AddListenerOnGetElementShowCustomItem(OnGetElementBoolPara callback)
        {
            this.onGetElementShowCustomItem = callback;
        }
        private OnGetElementBoolPara onGetElementShowReadingItem;
        public void AddListenerOnGetElementShowReadingItem(OnGetElementBoolPara callback)
        {
            this.onGetElementShowReadingItem = callback;
        }
        private OnGetElementStringPara onGetElementSerialNum;
        public void AddListenerOnGetElementSerialNumber(OnGetElementStringPara callback)
        {
            this.onGetElementSerialNum = callback;
        }
        private OnGetElementStringPara onGetElementReading;
        public void AddListenerOnGetElementReading(OnGetElementStringPara callback)
        {
            this.onGetElementReading = callback;
        }
        private OnGetElementStringPara onGetElementCustomContent;
        public void AddListenerOnGetElementCustomContent(OnGetElementStringPara callback)
        {
            this.onGetElementCustomContent = callback;
        }
        private OnGetElementBoolPara onGetElementState;
        public void AddListenerOnGetElementState(OnGetElementBoolPara callback)
        {
            this.onGetElementState = callback;
        }
        private OnGetElementBoolPara onGetElementIsLock;
        public void AddListenerOnGetElementIsLock(OnGetElementBoolPara callback)
        {
            this.onGetElementIsLock = callback;
        }
        private OnGetElementStringPara onGetElementBrokenReason;
        public void AddListenerOnGetElementBrokenReason(OnGetElementStringPara callback)
        {
            this.onGetElementBrokenReason = callback;
        }
        private OnGetElementStringPara onGetElementObjName;
        public void AddListenerOnGetElementObjName(OnGetElementStringPara callback)
        {
            this.onGetElementObjName = callback;
        }

        private OnGetElementBoolPara onGetElementParamsUIInteractable;
        public void AddListenerOnGetElementParamsUIInteractable(OnGetElementBoolPara callback)
        {
            this.onGetElementParamsUIInteractable = callback;
        }

        OnGetElementBoolPara onGetReadingItemIsAlwaysShow;
        public void AddListenerOnGetReadingItemIsAlwaysShow(OnGetElementBoolPara callBack)
        {
            this.onGetReadingItemIsAlwaysShow = callBack;
        }

        OnGetElementLabelData onGetElementLabelData;
        public void AddListenerOnGetElementLabelData(OnGetElementLabelData callBack)
        {
            this.onGetElementLabelData = callBack;
        }

        /// <summary>
        /// 获取模块参数
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public JsonData GetParams(string id)
        {
            // With no supplier registered, the null-conditional call yields null, so callers must
            // handle a missing JsonData.
            return onGetParamsCallBack?.Invoke(id);
        }

        /// <summary>
        /// 设置模块参数
        /// </summary>
        /// <param name="entityId"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void SetParams(string entityId, string key, string value)
        {
            // Every handler receives the same three strings unchanged; with no handler registered,
            // the call does nothing.
            this.onSetElementParams?.Invoke(entityId, key, value);
        }

        /// <summary>
        /// 获取模块组数据
        /// </summary>
        /// <returns></returns>
        public JsonData GetElementDatas()
        {
            // Returns null when no supplier is set.
            return this.onGetElementDatas?.Invoke();
        }

        /// <summary>
        /// 获取雷达图预参数
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public LineNodeData[] GetLeaps(string id)
        {
            // The array comes straight from the supplier; null here means no supplier, not an
            // empty result.
            return this.onGetLeaps?.Invoke(id);
        }

        /// <summary>
        /// 获取导线数据
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public string[] GetLinkLines(string id)
        {
            return this.onGetLinkLines?.Invoke(id);
        }

        /// <summary>
        /// 是否支持显示自定义的标签信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool IsElementShowCustomItem(string id)
        {
            // Defaults to true, so without a supplier the custom label is shown for every id.
            if (this.onGetElementShowCustomItem != null)
                return this.onGetElementShowCustomItem.Invoke(id);
            return true;
        }

        /// <summary>
        /// 获取是否显示读数的原始标签
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool IsElementShowReadingItem(string id)
        {
            // Also true by default, so the reading label appears unless a supplier turns it off
            // for that id.
            if (this.onGetElementShowReadingItem != null)
                return this.onGetElementShowReadingItem.Invoke(id);
            return true;
        }

        /// <summary>
        /// 获取元素状态
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool GetElementState(string id)
        {
            // With no supplier, every element reports true.
            if (this.onGetElementState != null)
            {
                return this.onGetElementState.Invoke(id);
            }
            return true;
        }

        /// <summary>
        /// 获取元素序列号
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public string GetElementSerialNum(string id)
        {
            // String getters in this region fall back to null, unlike GetObserveCameraObjectPath,
            // which falls back to string.Empty.
            if (this.onGetElementSerialNum != null)
            {
                return this.onGetElementSerialNum.Invoke(id);
            }
            return null;
        }

        /// <summary>
        /// 获取元素读数 
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public string GetElementReading(string id)
        {
            if (this.onGetElementReading != null)
            {
                return this.onGetElementReading.Invoke(id);
            }
            return null;
        }

        /// <summary>
        /// 获取元素附加信息 
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public string GetElementCustomContent(string id)
        {
            if (this.onGetElementCustomContent != null)
            {
                return this.onGetElementCustomContent.Invoke(id);
            }
            return null;
        }

        /// <summary>
        /// 获取物体损坏原因
        /// </summary>
        /// <param name="objId"></param>
        /// <returns></returns>
        public string GetBrokenReason(string objId)
        {
            if (this.onGetElementBrokenReason != null)
            {
                return this.onGetElementBrokenReason.Invoke(objId);
            }
            return null;
        }

        /// <summary>
        /// 获取是否锁定参数编辑
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool GetElementIsLock(string id)
        {
            // Defaults to false, so parameters stay unlocked when no supplier is registered. This
            // pairs with GetElementParamsUIInteractable defaulting to true.
            if (this.onGetElementIsLock != null)
                return this.onGetElementIsLock.Invoke(id);
            return false;
        }

        /// <summary>
        /// 获取参数编辑面板是否可交互
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool GetElementParamsUIInteractable(string id)
        {
            // True by default, so the parameter panel stays interactable unless a supplier returns
            // false.
            if (this.onGetElementParamsUIInteractable != null)
                return this.onGetElementParamsUIInteractable.Invoke(id);
            return true;
        }

        /// <summary>
        /// 获取读数标签是否常驻
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool GetReadingItemIsAlwaysShow(string id)
        {
            // Defaults to false, while IsElementShowReadingItem defaults to true. Without
            // suppliers, the reading label is shown but not flagged as always shown.
            if (this.onGetReadingItemIsAlwaysShow != null)
                return this.onGetReadingItemIsAlwaysShow.Invoke(id);
            return false;
        }



        private OnGetElementBoolPara onGetElementIsSupportObserveCamera;
        public void AddListenerOnGetElementIsSupportObserveCamera(OnGetElementBoolPara callback)
        {
            this.onGetElementIsSupportObserveCamera = callback;
        }


        private OnGetElementStringPara onGetObserveCameraObjectPath;
        public void AddListenerOnGetObserveCameraObjectPath(OnGetElementStringPara callback)
        {
            this.onGetObserveCameraObjectPath = callback;
        }

        private OnGetElementFloatPara onGetObserveCameraSize;
        public void AddListenerOnGetObserveCameraSize(OnGetElementFloatPara callback)
        {
            this.onGetObserveCameraSize = callback;
        }

        private OnGetElementFloatPara onGetObserveCameraNear;
        public void AddListenerOnGetObserveCameraNear(OnGetElementFloatPara callback)
        {
            this.onGetObserveCameraNear = callback;
        }

        private OnGetElementFloatPara onGetObserveCameraFar;
        public void AddListenerOnGetObserveCameraFar(OnGetElementFloatPara callback)
        {
            this.onGetObserveCameraFar = callback;
        }

        private OnGetElementBoolPara onGetIsCanObserve;
        public void AddListenerOnIsCanObserve(OnGetElementBoolPara callback)
        {
            this.onGetIsCanObserve = callback;
        }

        private OnGetElementColorPara onGetObserveCameraBackgroundColor;
        public void AddListenerOnGetObserveCameraBackgroundColor(OnGetElementColorPara callback)
        {
            this.onGetObserveCameraBackgroundColor = callback;
        }

        /// <summary>
        /// Observe-camera queries all default to off when unset: false for support and for
        /// GetIsCanObserve, zero for size, near and far, and a fully transparent background color.
        /// </summary>
        public bool GetElementIsSupportObserveCamera(string id)
        {
            if (this.onGetElementIsSupportObserveCamera != null)
                return this.onGetElementIsSupportObserveCamera.Invoke(id);
            return false;
        }

        public string GetObserveCameraObjectPath(string id)
        {
            if (this.onGetObserveCameraObjectPath != null)
                return this.onGetObserveCameraObjectPath.Invoke(id);
            // Without a supplier, the path is string.Empty rather than null.
            return string.Empty;
        }

        public float GetObserveCameraSize(string id)
        {
            if (this.onGetObserveCameraSize != null)
                return this.onGetObserveCameraSize.Invoke(id);
            return 0;
        }

        public float GetObserveCameraNear(string id)
        {
            if (this.onGetObserveCameraNear != null)
                return this.onGetObserveCameraNear.Invoke(id);
            return 0;
        }

        public float GetObserveCameraFar(string id)
        {
            if (this.onGetObserveCameraFar != null)
                return this.onGetObserveCameraFar.Invoke(id);
            return 0;
        }

        public bool GetIsCanObserve(string id)
        {
            if (this.onGetIsCanObserve != null)
                return this.onGetIsCanObserve.Invoke(id);
            return false;
        }
        public Color GetObserveCameraBackgroundColor(string id)
        {
            if (onGetObserveCameraBackgroundColor != null)
                return onGetObserveCameraBackgroundColor.Invoke(id);
            // Color.clear is (0, 0, 0, 0), so an unset background is black with zero alpha.
            return Color.clear;
        }

        public JsonData GetElementLabelData(string id)
        {
            // Returns null when no supplier is set, like GetParams.
            return onGetElementLabelData?.Invoke(id);
        }

        /// <summary>
        /// Removes one occurrence of the handler; removing a handler that was never added leaves
        /// the delegate unchanged.
        /// </summary>
        public void RemoveListenerOnSetElementParams(System.Action<string, string, string> callBack)
        {
            this.onSetElementParams -= callBack;
        }

        /// <summary>
        /// Unlike onSetElementParams, a second AddListenerOnClickEmpty replaces the first handler.
        /// </summary>
        System.Action onClickEmpty;
        public void AddListenerOnClickEmpty(System.Action callBack)
        {
            this.onClickEmpty = callBack;
        }

        OnGetElementBoolPara onBindingByCode;
        public void AddListenerIsBindingByCode(OnGetElementBoolPara callBack)
        {
            this.onBindingByCode = callBack;
        }

        #endregion

        #region MethodState 

        /// <summary>
        /// 点击舞台空白处
        /// </summary>
        public void ClickEmpty()
        {
            // Forwards the click with no arguments; nothing happens when no handler is set.
            this.onClickEmpty?.Invoke();
        }

        /// <summary>
        /// The argument is called type rather than id, but it goes to the same OnGetElementBoolPara
        /// delegate shape. With no supplier, every type yields true.
        /// </summary>
        public bool GetBindingByCode(string type)
        {
            if (this.onBindingByCode != null)
            {
                return this.onBindingByCode.Invoke(type);
            }
            return true;
        }
        #endregion
    }
}

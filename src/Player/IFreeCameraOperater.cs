/*
 * Base for free camera controllers that turn input into camera and target movement. Each frame the
 * owner calls OperateUpdate, which asks the checker set through SetOperationChecker which
 * operation is active and on which object. It then has the subclass compute a raw value, scales it
 * by the matching strength and passes it to one handler delegate. Simulate injects an operation
 * directly and marks the operator as simulating until end of frame, so OperateUpdate skips input
 * checks meanwhile. CameraOpHandler is told about every change of operation type along either
 * path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RalvoRo.LabEvent;
using UnityEngine;
using UnityEngine.Events;

namespace RalvoRo.PlayerCore.Player
{
    /// <summary>
    /// Pairs the active operation type with the object it acts on: a Camera, a GameObject, or for
    /// RotateCamera a KeyValuePair of Camera and Vector3.
    /// </summary>
    internal struct CameraOpCheckResult
    {
        public CameraOperateType OperateType { get; private set; }
        public object OperateData { get; private set; }

        public CameraOpCheckResult(CameraOperateType opType, object opData)
        {
            OperateType = opType;
            OperateData = opData;
        }
    }

    /// <summary>
    /// Absolute camera pose applied by the FixedAngle operation.
    /// </summary>
    internal struct CameraFixedData
    {
        public Vector3 CameraPosition { get; private set; }
        public Quaternion CameraRotation { get; private set; }
        public float CameraFOV { get; private set; }

        public CameraFixedData(Vector3 cameraPosition, Quaternion cemeraRotation, float cameraFOV)
        {
            CameraPosition = cameraPosition;
            CameraRotation = cemeraRotation;
            CameraFOV = cameraFOV;
        }
    }

    internal abstract class IFreeCameraOperater : MonoBehaviour
    {
        internal Action<Camera, Vector2> MoveCamreaHandler;
        internal Action<GameObject, Vector2> MoveTargetHandler;

        internal Action<Camera, Vector3, Vector2> RotateCameraHandler;
        internal Action<GameObject, Vector2> RotateTargetHandler;

        internal Action<Camera, CameraFixedData> FixCameraHandler;

        internal Action<Camera, float> ZoomCameraScaleHandler;

        /// <summary>
        /// Receives the previous type, the new type, the operation data and whether listeners
        /// should be notified.
        /// </summary>
        internal Action<CameraOperateType, CameraOperateType, object, bool> CameraOpHandler;

        /// <summary>
        /// Decides each frame which operation is active; when unset, every check yields None.
        /// </summary>
        private Func<IFreeCameraOperater, CameraOpCheckResult> operateCheckHandler;

        public float MoveStrength { get; set; }
        public float RotateStrength { get; set; }
        public float ZoomStrength { get; set; }

        protected abstract Vector2 CalCameraMoveValue(Camera camera);
        protected abstract Vector2 CalTargetMoveValue(GameObject target);

        protected abstract Vector2 CalCameraRotateValue(Camera camera, Vector3 eularAngle);
        protected abstract Vector2 CalTargetRotateValue(GameObject target);

        protected abstract float CalCameraZoomValue(Camera camera);

        protected abstract CameraFixedData CalCameraFixedData(Camera camera);

        public void StartSimulate()
        {
            IsSimulating = true;
        }

        public void StopSimulate()
        {
            IsSimulating = false;
        }

        internal CameraOperateType LastOperateType { get; private set; }

        public bool IsSimulating { get; private set; }

        public void SetOperationChecker(Func<IFreeCameraOperater, CameraOpCheckResult> opChecker)
        {
            operateCheckHandler = opChecker;
        }

        public void Simulate(CameraOperateType opType, object opObj, object opData)
        {
            Simulate(opType, opObj, opData, true);
        }

        public void Simulate(CameraOperateType opType, object opObj, object opData, bool notifyChanged)
        {
            // The handler hears of the operation before it runs, together with the type that was
            // active before it.
            CameraOpHandler?.Invoke(LastOperateType, opType, opData, notifyChanged);

            // opObj becomes the target of the operation and opData is used as the already computed
            // value, so the subclass calculators are bypassed. opData must already have the type
            // the operation casts to, or the cast fails and is logged.
            ExcuteOperation(new CameraOpCheckResult(opType, opObj), opData);

            LastOperateType = opType;

            // Marking the operator as simulating makes OperateUpdate return early for the rest of
            // this frame, so user input does not overwrite the injected pose. The flag is cleared
            // at end of frame, and a second Simulate in the same frame reuses the pending reset.
            if (!IsSimulating)
            {
                StartSimulate();
                StartCoroutine(DelayEndOfFrame(StopSimulate));
            }
        }

        internal bool OperateUpdate()
        {
            if (IsSimulating)
                return true;

            // 根据设置的用户操作类型
            var checkResult = CheckOperation();

            object op = null;
            switch (checkResult.OperateType)
            {
                case CameraOperateType.FixedAngle:
                    op = CalCameraFixedData(checkResult.OperateData as Camera);
                    break;

                case CameraOperateType.MoveCamera:
                    op = CalCameraMoveValue(checkResult.OperateData as Camera);
                    break;
                case CameraOperateType.MoveTarget:
                    op = CalTargetMoveValue(checkResult.OperateData as GameObject);
                    break;

                case CameraOperateType.RotateCamera:
                    // This cast is not inside a try, so a checker that reports RotateCamera must
                    // supply a KeyValuePair of Camera and Vector3.
                    var camAndAng = (KeyValuePair<Camera, Vector3>)checkResult.OperateData;
                    op = CalCameraRotateValue(camAndAng.Key, camAndAng.Value);
                    break;
                case CameraOperateType.RotateTarget:
                    op = CalTargetRotateValue(checkResult.OperateData as GameObject);
                    break;

                case CameraOperateType.Zoom:
                    op = CalCameraZoomValue(checkResult.OperateData as Camera);
                    break;
            }

            // The handler is called unless the type stays None: a change of type is always
            // reported, and a continuing operation is reported again each frame with its new
            // value.
            if (LastOperateType != checkResult.OperateType)
                CameraOpHandler?.Invoke(LastOperateType, checkResult.OperateType, op, true);
            else  if(LastOperateType != CameraOperateType.None)
                CameraOpHandler?.Invoke(LastOperateType, checkResult.OperateType, op, true);

            LastOperateType = checkResult.OperateType;

            // None leaves op null, so no handler runs and false is returned.
            if (op == null)
                return false;

            ExcuteOperation(checkResult, op);

            return checkResult.OperateType != CameraOperateType.None;
        }

        private void ExcuteOperation(CameraOpCheckResult opResult, object opData)
        {
            try {

            switch (opResult.OperateType)
            {
                case CameraOperateType.FixedAngle:
                    FixCameraHandler?.Invoke((Camera)opResult.OperateData, (CameraFixedData)opData);
                    break;

                case CameraOperateType.MoveCamera:
                    // Raw values are scaled by the matching strength before reaching the handler:
                    // opData (0.5, -1) with MoveStrength 2 arrives as (1, -2).
                    MoveCamreaHandler?.Invoke((Camera)opResult.OperateData, (Vector2)opData * MoveStrength);
                    break;
                case CameraOperateType.MoveTarget:
                    MoveTargetHandler?.Invoke((GameObject)opResult.OperateData, (Vector2)opData * MoveStrength);
                    break;

                case CameraOperateType.RotateCamera:
                    var camAndAng = (KeyValuePair<Camera, Vector3>)opResult.OperateData;
                    RotateCameraHandler?.Invoke(camAndAng.Key, camAndAng.Value, (Vector2)opData * RotateStrength);
                    break;
                case CameraOperateType.RotateTarget:
                    RotateTargetHandler?.Invoke((GameObject)opResult.OperateData, (Vector2)opData * RotateStrength);
                    break;

                case CameraOperateType.Zoom:
                    ZoomCameraScaleHandler?.Invoke((Camera)opResult.OperateData, (float)opData * ZoomStrength);
                    break;
            }

            }
            catch(Exception e)
            {
                // Wrong data types or handler exceptions are logged and dropped so a bad operation
                // does not break the frame.
                Debug.LogWarningFormat("[CameraOperator] execute camera operation({0}) exception: {1}", opResult.OperateType, e.Message);
            }
        }

        private IEnumerator DelayEndOfFrame(Action action)
        {
            yield return new WaitForEndOfFrame();

            action?.Invoke();
        }

        private CameraOpCheckResult CheckOperation()
        {
            if (operateCheckHandler == null)
                return new CameraOpCheckResult(CameraOperateType.None, null);

            return operateCheckHandler(this);
        }
    }
}

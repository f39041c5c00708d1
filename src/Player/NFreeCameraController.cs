/*
 * Applies camera input from IFreeCameraOperater components to a camera and, once input stops,
 * keeps the last motion going with per-frame decaying inertia. Start connects the operator's
 * handler delegates to the zoom, move, rotate, fix and target methods here. Each zoom, move or
 * rotate call changes the camera at once and records one inertia entry for that camera, replacing
 * any earlier entry. OnOperaterChanged records the previous and current operation, and LateUpdate
 * runs only the inertia that matches the previous operation while no operation is active, then
 * sends a view-change message to LabCameraOperater when something moved.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RalvoRo.PlayerCore.Player
{
    /// <summary>
    /// 仿真仪器自由相机控制器
    /// 实现自由相机的交互逻辑和运镜逻辑
    /// </summary>
    [DisallowMultipleComponent]
    [RequireComponent(typeof(IFreeCameraOperater))]
    internal class NFreeCameraController : MonoBehaviour
    {
        /// <summary>
        /// 缩放范围的最小值
        /// </summary>
        protected const float MinFov = 25.0f;

        /// <summary>
        /// 缩放范围的最大值，必须大于0
        /// </summary>
        protected const float MaxFov = 90.0f;

        /// <summary>
        /// Subclasses override these to tune input speeds, the per-frame decay (0.9 keeps 90% of
        /// the remaining inertia each frame) and whether each kind of inertia runs at all.
        /// </summary>
        protected virtual bool isMultipleInputSupport => false;
        protected virtual float thetaSpeed => 5;
        protected virtual float phiSpeed => 3;
        protected virtual float moveSpeed => 5;
        protected virtual float zoomSpeed => 4;
        protected virtual float moveDecayFactor => 0.9f;
        protected virtual bool needMoveInertia => true;
        protected virtual float rotateDecayFactor => 0.9f;
        protected virtual bool needRotateInertia => true;
        protected virtual float zoomDecayFactor => 0.9f;
        protected virtual bool needZoomIntertia => true;

        /// <summary>
        /// lastOperater picks which inertia list LateUpdate drains; any currentOperater other than
        /// None means input is live and all inertia is paused.
        /// </summary>
        protected CameraOperateType lastOperater = CameraOperateType.None;
        protected CameraOperateType currentOperater = CameraOperateType.None;

        /// <summary>
        /// 需要移动的数据列表
        /// </summary>
        protected List<MoveIntertiaData> needMoveList = new List<MoveIntertiaData>();
        /// <summary>
        /// 需要旋转的数据列表
        /// </summary>
        protected List<RotateIntertiaData> needRotateList = new List<RotateIntertiaData>();
        /// <summary>
        /// 需要缩放的数据列表
        /// </summary>
        protected List<ZoomIntertiaData> needZoomList = new List<ZoomIntertiaData>();

        protected virtual void Start()
        {
            // With multiple input support every IFreeCameraOperater on this object gets the same
            // handlers; otherwise only the one GetComponent returns is connected.
            if (isMultipleInputSupport)
            {
                var operaters = GetComponents<IFreeCameraOperater>();
                foreach (var item in operaters)
                {
                    item.ZoomCameraScaleHandler = ZoomCamera;
                    item.MoveCamreaHandler = MoveCamera;
                    item.RotateCameraHandler = RotateCamera;
                    item.FixCameraHandler = FixCameraView;
                    item.MoveTargetHandler = MoveTarget;
                    item.RotateTargetHandler = RotateTarget;
                    item.CameraOpHandler = OnOperaterChanged;
                }
            }
            else
            {
                var cameraOperater = GetComponent<IFreeCameraOperater>();
                cameraOperater.ZoomCameraScaleHandler = ZoomCamera;
                cameraOperater.MoveCamreaHandler = MoveCamera;
                cameraOperater.RotateCameraHandler = RotateCamera;
                cameraOperater.FixCameraHandler = FixCameraView;
                cameraOperater.MoveTargetHandler = MoveTarget;
                cameraOperater.RotateTargetHandler = RotateTarget;
                cameraOperater.CameraOpHandler = OnOperaterChanged;
            }
        }

        /// <summary>
        /// At most one kind of inertia runs per frame. For example, after a rotate ends, pending
        /// move entries stay untouched until a later move ends.
        /// </summary>
        private void LateUpdate()
        {
            // Skipping inertia while an operation is live keeps it from fighting the input applied
            // in the same frame.
            if (currentOperater != CameraOperateType.None)
            {
                return;
            }
            bool needSend = false;
            if (needMoveInertia && lastOperater == CameraOperateType.MoveCamera)
            {
                needSend |= MoveIntertia();
            }
            else if (needRotateInertia && lastOperater == CameraOperateType.RotateCamera)
            {
                needSend |= RotateIntertia();
            }
            else if (needZoomIntertia && lastOperater == CameraOperateType.Zoom)
            {
                needSend |= ZoomIntertia();
            }
            // The view-change message goes out at most once per frame, and only when the chosen
            // inertia list was not empty.
            if (needSend)
            {
                LabCameraOperater.GetInstance().SendViewChangeMsg();
            }
        }

        /// <summary>
        /// This base records the two operations and ignores opData and notifyChanged.
        /// </summary>
        protected virtual void OnOperaterChanged(CameraOperateType lastOp, CameraOperateType currentOp, object opData, bool notifyChanged)
        {
            lastOperater = lastOp;
            currentOperater = currentOp;
        }

        /// <summary>
        /// 移动惯性
        /// </summary>
        /// <returns>是否有数据会影响渲染结果</returns>
        protected virtual bool MoveIntertia()
        {
            // An empty list returns false, so LateUpdate sends no view-change message.
            if (needMoveList.Count == 0)
            {
                return false;
            }
            // The loop runs backwards so that RemoveAt does not shift entries that have not been
            // visited yet.
            for (var i = needMoveList.Count - 1; i >= 0; i--)
            {
                var data = needMoveList[i];
                // With the 0.9 decay, an entry of magnitude 1 needs about 153 frames to fall below
                // this threshold (0.9^153 ≈ 1e-7).
                if (data.moveIntertia.magnitude > 0.0000001)
                {
                    // Decay comes before the step, so the first inertia frame moves 90% of the
                    // stored value.
                    data.moveIntertia *= moveDecayFactor;
                    // The offset is turned into the object's local frame and its y part is
                    // dropped, so the drift stays horizontal like the live move.
                    var value = data.moveObject.transform.localRotation * new Vector3(data.moveIntertia.x, 0, data.moveIntertia.y);
                    data.moveObject.transform.localPosition += new Vector3(value.x, 0, value.z);
                    needMoveList[i] = data;
                }
                else
                {
                    needMoveList.RemoveAt(i);
                }
            }
            // Returns true even when every entry was removed during this pass.
            return true;
        }

        /// <summary>
        /// 旋转惯性
        /// </summary>
        /// <returns>是否有数据会影响渲染结果</returns>
        protected virtual bool RotateIntertia()
        {
            if (needRotateList.Count == 0)
            {
                return false;
            }
            for (var i = needRotateList.Count - 1; i >= 0; i--)
            {
                var data = needRotateList[i];
                if (data.rotateIntertia.magnitude > 0.0001)
                {
                    data.rotateIntertia *= rotateDecayFactor;
                    // Yaws around world up through the stored pivot, then pitches around the
                    // object's current right axis, in the same order as RotateCamera.
                    data.rotateObject.transform.RotateAround(data.midRotatePosition, Vector3.up, data.rotateIntertia.x);
                    data.rotateObject.transform.RotateAround(data.midRotatePosition, data.rotateObject.transform.right, data.rotateIntertia.y);
                    needRotateList[i] = data;
                }
                else
                {
                    needRotateList.RemoveAt(i);
                }
            }
            return true;
        }

        /// <summary>
        /// 缩放惯性
        /// </summary>
        /// <returns>是否有数据会影响渲染结果</returns>
        protected virtual bool ZoomIntertia()
        {
            if (needZoomList.Count == 0)
            {
                return false;
            }
            for (var i = needZoomList.Count - 1; i >= 0; i--)
            {
                var data = needZoomList[i];
                // Zoom inertia stops once it is below 0.01 degrees of field of view.
                if (Math.Abs(data.zoomIntertia) > 0.01)
                {
                    data.zoomIntertia *= zoomDecayFactor;
                    // Subtracting a positive inertia narrows the view, and the clamp keeps it
                    // within 25 to 90 degrees.
                    var fov = Mathf.Clamp(data.zoomObject.fieldOfView - data.zoomIntertia, MinFov, MaxFov);
                    data.zoomObject.fieldOfView = fov;
                    needZoomList[i] = data;
                }
                else
                {
                    needZoomList.RemoveAt(i);
                }
            }
            return true;
        }

        protected virtual void ZoomCamera(Camera camera, float zoomScale)
        {
            // Example: zoomScale 1, zoomSpeed 4 and deltaTime 0.02 give displace 0.08, so a 60°
            // view becomes 59.92° and 0.024 is stored as inertia.
            var displace = zoomScale * zoomSpeed * Time.deltaTime;
            camera.fieldOfView = Mathf.Clamp(camera.fieldOfView - displace, MinFov, MaxFov);
            // Removing the camera's earlier entry before adding keeps at most one pending entry
            // per camera, so only the latest input carries on.
            if (needZoomList.Exists(x => x.zoomObject == camera))
            {
                ZoomIntertiaData data = needZoomList.Find(x => x.zoomObject == camera);
                needZoomList.Remove(data);
            }
            // Zoom inertia starts at 30% of this frame's step.
            needZoomList.Add(new ZoomIntertiaData { zoomObject = camera, zoomIntertia = displace * 0.3f });
        }
        protected virtual void MoveCamera(Camera camera, Vector2 positionOffset)
        {
            // The input offset is negated and scaled by frame time and moveSpeed, so the camera
            // moves against the drag direction.
            var factor = Time.deltaTime * moveSpeed;
            var moveValue = new Vector2(-positionOffset.x * factor, -positionOffset.y * factor);
            var trueMovement = camera.transform.localRotation * new Vector3(moveValue.x, 0.0f, moveValue.y);
            camera.transform.localPosition += new Vector3(trueMovement.x, 0f, trueMovement.z);


            if (needMoveList.Exists(x => x.moveObject == camera.gameObject))
            {
                var data = needMoveList.Find(x => x.moveObject == camera.gameObject);
                needMoveList.Remove(data);
            }
            // Unlike zoom and rotate, move inertia stores the full step, keyed by the camera's
            // GameObject.
            needMoveList.Add(new MoveIntertiaData { moveObject = camera.gameObject, moveIntertia = moveValue });
        }
        protected virtual void RotateCamera(Camera camera, Vector3 midWatchPostion, Vector2 inputPositionOffset)
        {
            var cameraTransform = camera.transform;
            // Example: input x 10, thetaSpeed 5 and deltaTime 0.02 give a 1° yaw around the watch
            // point.
            var rotateOffset = new Vector2(inputPositionOffset.x * thetaSpeed * Time.deltaTime, inputPositionOffset.y * phiSpeed * Time.deltaTime);
            cameraTransform.RotateAround(midWatchPostion, Vector3.up, rotateOffset.x);
            cameraTransform.RotateAround(midWatchPostion, cameraTransform.right, rotateOffset.y);
            if (needRotateList.Exists(x => x.rotateObject == camera.gameObject))
            {
                var data = needRotateList.Find(x => x.rotateObject == camera.gameObject);
                needRotateList.Remove(data);
            }
            // The pivot is stored with the entry so that inertia keeps orbiting the same point;
            // the inertia starts at 30% of this step.
            needRotateList.Add(new RotateIntertiaData { rotateObject = camera.gameObject, midRotatePosition = midWatchPostion, rotateIntertia = rotateOffset * 0.3f });
        }
        /// <summary>
        /// Sets the stored field of view, rotation and world position directly, with no clamping to
        /// the zoom range.
        /// </summary>
        protected virtual void FixCameraView(Camera camera, CameraFixedData fixData)
        {
            camera.fieldOfView = fixData.CameraFOV;
            camera.transform.rotation = fixData.CameraRotation;
            camera.transform.position = fixData.CameraPosition;
        }

        /// <summary>
        /// The target handlers are overridable hooks: in this base, move does nothing and rotate
        /// only logs its input.
        /// </summary>
        protected virtual void MoveTarget(GameObject target, Vector2 positionOffset)
        {
        }
        protected virtual void RotateTarget(GameObject target, Vector2 inputPositionOffset)
        {
            Debug.Log("目标旋转，输入：" + inputPositionOffset);
        }
    }
}

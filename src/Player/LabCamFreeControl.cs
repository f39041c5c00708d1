/*
 * Keeps a lab camera orbiting a pivot above the table surface and mirrors its field of view into
 * the two shared cameras held by LabOperaterDefine. Start reads the table height from the scene
 * manager. RotateCamera applies one frame of input and queues 30% of it as inertia, which
 * RotateIntertia then decays frame by frame. Both paths undo any step that would bring the camera
 * down to the threshold height. Zoom, zoom inertia and fixed views all end by copying a field of
 * view to controlCamera and fovCamera, and view changes with non-zero input are reported through
 * LabCameraOperater.
 */
using System.Collections.Generic;
using Autofac;
using UnityEngine;

namespace RalvoRo.PlayerCore.Player
{
    internal class LabCamFreeControl : NFreeCameraController
    {
        protected float CameraThresholdY = 0;
        protected override void Start()
        {
            base.Start();
            // Resolves from the Autofac container, so the container must be built with
            // ISceneManager registered before this component starts.
            var labScene = Autofac.DependencyInjection.Container.Resolve<ISceneManager>();
            // The camera must stay more than 0.02 units above the table centre; a rotation ending
            // at or below this height is undone.
            CameraThresholdY = labScene.TableCenter.y + 0.02f;
        }

        protected override bool isMultipleInputSupport
        {
            get { return true; }
        }

        protected override void OnOperaterChanged(CameraOperateType lastOp, CameraOperateType currentOp, object opData,
            bool notifyChanged)
        {
            base.OnOperaterChanged(lastOp, currentOp, opData, notifyChanged);
            // Base handling always runs first; the view-change message goes out only when the
            // change is to be announced and the new operation is not None.
            if (!notifyChanged)
            {
                return;
            }

            if (currentOp == CameraOperateType.None)
            {
                return;
            }

            // Null data sends nothing; a Vector2 or float sends only when non-zero, so a zero
            // mouse delta is not a view change; any other payload type always sends.
            if (opData != null)
            {
                if (opData is Vector2)
                {
                    if (((Vector2) opData).magnitude > 0)
                    {
                        LabCameraOperater.GetInstance().SendViewChangeMsg();
                    }
                }
                else if (opData is float)
                {
                    if (((float) opData) !=0)
                    {
                        LabCameraOperater.GetInstance().SendViewChangeMsg();
                    }
                }
                else
                {
                    LabCameraOperater.GetInstance().SendViewChangeMsg();
                }
            }
        }

        protected override bool RotateIntertia()
        {
            // Returns false only when nothing was queued at entry; if the last entries are removed
            // during this pass it still returns true for this frame.
            if (needRotateList.Count == 0)
            {
                return false;
            }

            // Walks backwards so RemoveAt does not skip the element after a removed one.
            for (int i = needRotateList.Count - 1; i >= 0; i--)
            {
                var element = needRotateList[i];
                if (element.rotateIntertia.magnitude > 0.0001)
                {
                    // Each frame multiplies the remaining inertia by the decay factor; once its
                    // magnitude is 0.0001 or less the entry is dropped.
                    element.rotateIntertia *= this.rotateDecayFactor;
                    // Same pitch limit as RotateCamera: the vertical step is trimmed so the pitch
                    // of this component's transform stays within 8 to 80 degrees.
                    element.rotateIntertia.y = ClampAngle(element.rotateIntertia.y, transform.eulerAngles.x, 8.0f, 80.0f);
                    element.rotateObject.transform.RotateAround(element.midRotatePosition, Vector3.up, element.rotateIntertia.x);
                    element.rotateObject.transform.RotateAround(element.midRotatePosition, element.rotateObject.transform.right, element.rotateIntertia.y);
                    

                    // An inertia step that reaches the floor is reverted and its entry discarded,
                    // which ends the coasting.
                    if (element.rotateObject.transform.position.y <= CameraThresholdY)
                    {
                        element.rotateObject.transform.RotateAround(element.midRotatePosition, Vector3.up, -element.rotateIntertia.x);
                        element.rotateObject.transform.RotateAround(element.midRotatePosition, element.rotateObject.transform.right, -element.rotateIntertia.y);
                        needRotateList.RemoveAt(i);
                    }
                    else
                    {
                        // Writes the decayed element back at the same index so the next frame
                        // continues from the reduced inertia.
                        needRotateList[i] = element;
                    }
                }
                else
                {
                    needRotateList.RemoveAt(i);
                }
            }

            return true;
        }

        protected override void RotateCamera(Camera camera, Vector3 midWatchPostion, Vector2 inputPositionOffset)
        {
            var cameraTransform = camera.transform;
            // Horizontal input yaws around world up, vertical input pitches around the camera's
            // own right axis, both scaled by speed and frame time.
            var rotateOffset = new Vector2(inputPositionOffset.x * thetaSpeed * Time.deltaTime,
                inputPositionOffset.y * phiSpeed * Time.deltaTime);
            rotateOffset.y = ClampAngle(rotateOffset.y, transform.eulerAngles.x, 8.0f, 80.0f);
            cameraTransform.RotateAround(midWatchPostion, Vector3.up, rotateOffset.x);
            cameraTransform.RotateAround(midWatchPostion, cameraTransform.right, rotateOffset.y);
            // Both steps are reverted together if the camera would end at or below the threshold,
            // so no partial rotation is kept.
            if (cameraTransform.position.y <= CameraThresholdY)
            {
                cameraTransform.RotateAround(midWatchPostion, Vector3.up, -rotateOffset.x);
                cameraTransform.RotateAround(midWatchPostion, cameraTransform.right, -rotateOffset.y);
            }
            // Replaces any earlier inertia entry for this camera, so a drag leaves one pending
            // entry per camera, carrying 30% of the latest step for coasting after release.
            if (needRotateList.Exists(x => x.rotateObject == camera.gameObject))
            {
                var element = needRotateList.Find(x => x.rotateObject == camera.gameObject);
                needRotateList.Remove(element);
            }

            needRotateList.Add(new RotateIntertiaData()
            {
                rotateObject = camera.gameObject,
                midRotatePosition = midWatchPostion,
                rotateIntertia = rotateOffset * 0.3f
            });
        }
        
    
        /// <summary>
        /// Trims the delta x so value + x lands in [min, max]; e.g. value 75, x 10, range 8..80
        /// gives angle 85, so x becomes 10 + 80 - 85 = 5. With min &gt;= max the delta is returned
        /// unchanged.
        /// </summary>
        float ClampAngle(float x, float value, float min, float max)
        {
            if (min >= max) return x;
            float angle = value + x;
            x = angle < min ? x + min - angle : x;
            x = angle > max ? x + max - angle : x;
            return x;
        }
        protected override void ZoomCamera(Camera camera, float zoomScale)
        {
            base.ZoomCamera(camera, zoomScale);
            // After the base zooms the given camera, the clamped field of view is copied to both
            // shared cameras so they stay in step.
            var fov = Mathf.Clamp(camera.fieldOfView, MinFov, MaxFov);
            LabOperaterDefine.controlCamera.fieldOfView = fov;
            LabOperaterDefine.fovCamera.fieldOfView = fov;
        }

        protected override bool ZoomIntertia()
        {
            // Runs only while base zoom inertia is active; with several queued entries the shared
            // cameras keep the last entry's clamped value.
            if (base.ZoomIntertia())
            {
                //需要暂时限定相机范围在(25-90)之内
                for (int i = 0; i < needZoomList.Count; i++)
                {
                    var element = needZoomList[i];
                    var fov = Mathf.Clamp(element.zoomObject.fieldOfView, MinFov, MaxFov);
                    LabOperaterDefine.controlCamera.fieldOfView = fov;
                    LabOperaterDefine.fovCamera.fieldOfView = fov;
                }

                return true;
            }
            else
            {
                return false;
            }
        }

        protected override void FixCameraView(Camera camera, CameraFixedData fixData)
        {
            base.FixCameraView(camera, fixData);
            // The fixed view's field of view is copied to both shared cameras without clamping to
            // MinFov..MaxFov.
            LabOperaterDefine.controlCamera.fieldOfView = fixData.CameraFOV;
            LabOperaterDefine.fovCamera.fieldOfView = fixData.CameraFOV;
        }

        /// <summary>
        /// Empty overrides: target move and rotate operations picked by the checkers do nothing in
        /// this controller.
        /// </summary>
        protected override void MoveTarget(GameObject target, Vector2 positionOffset)
        {
        }

        protected override void RotateTarget(GameObject target, Vector2 inputPositionOffset)
        {
        }
    }
}

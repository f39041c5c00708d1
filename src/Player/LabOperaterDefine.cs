/*
 * Decides each frame, from mouse or touch input, which camera operation to run and on what: the
 * camera, the selected lab object, the field-of-view camera, or a camera paired with a rotation
 * pivot. Operators call a checker and pass themselves, so a held button or finger continues the
 * gesture named by LastOperateType. Shared static state ties the calls together:
 * currentHandlerTarget holds the last object hit by IsPointerOverTarget, startFromUI marks a mouse
 * press that began over UI until release, and isWatchMode with cameraWatchTransform picks the
 * orbit pivot. The camera and transform fields must be assigned before any checker runs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace RalvoRo.PlayerCore.Player
{
    public static class LabOperaterDefine
    {
        /// <summary>
        /// Screen-pixel spacing between two fingers that separates a two-finger pan (closer) from a
        /// pinch zoom (farther).
        /// </summary>
        private const int TouchMoveDistance_WhiteBoard = 100;
        /// <summary>
        /// Last object found under the pointer; written only on a hit, so it keeps its old value
        /// after misses.
        /// </summary>
        private static GameObject currentHandlerTarget = null;
        internal static Camera controlCamera;
        internal static Camera fovCamera;
        internal static Transform camera1DefaultWatchTrans;
        internal static Transform cameraWatchTransform;
        internal static bool isWatchMode = false;
        /// <summary>
        /// Shared by both mouse checkers; true from a press over UI until a button is released,
        /// which blocks camera drags that start on UI.
        /// </summary>
        static bool startFromUI = false;
        internal static CameraOpCheckResult MouseOperaterChecker1(IFreeCameraOperater operater)
        {
            // A release ends any mouse gesture and clears the UI latch before anything else is
            // checked.
            if (Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1))
            {
                startFromUI = false;
                return new CameraOpCheckResult(CameraOperateType.None, controlCamera);
            }

            if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
            {
                // A press over UI returns None at once, and later frames of the same drag are
                // blocked through startFromUI.
                if (IsPointerOverUIObject(Input.mousePosition))
                {
                    startFromUI = true;
                    return new CameraOpCheckResult(CameraOperateType.None, controlCamera);
                }

                startFromUI = false;
            }

            //鼠标左键
            if (Input.GetMouseButton(0))
            {
                // A left press on empty space pans the camera and on a lab object moves it; held
                // frames keep the previous move type, and otherwise fall through to the right
                // button and scroll checks.
                if (Input.GetMouseButtonDown(0))
                {
                    if (!IsPointerOverTarget(Input.mousePosition, ref currentHandlerTarget))
                    {
                        return new CameraOpCheckResult(CameraOperateType.MoveCamera, controlCamera);
                    }
                    else
                    {
                        return new CameraOpCheckResult(CameraOperateType.MoveTarget, currentHandlerTarget);
                    }
                }
                else
                {
                    if (startFromUI) {
                        return new CameraOpCheckResult(CameraOperateType.None, controlCamera);
                    }

                    if (operater.LastOperateType == CameraOperateType.MoveCamera)
                    {
                        return new CameraOpCheckResult(operater.LastOperateType, controlCamera);
                    }

                    if (operater.LastOperateType == CameraOperateType.MoveTarget)
                    {
                        return new CameraOpCheckResult(operater.LastOperateType, currentHandlerTarget);
                    }
                }
            }

            //鼠标右键
            if (Input.GetMouseButton(1))
            {
                if (startFromUI) {
                    return new CameraOpCheckResult(CameraOperateType.None, controlCamera);
                }

                // The right button continues an ongoing rotation first; only a fresh press chooses
                // between rotating the camera and rotating the object under the pointer.
                if (operater.LastOperateType == CameraOperateType.RotateCamera)
                {
                    return RotateCamera();
                }

                if (operater.LastOperateType == CameraOperateType.RotateTarget)
                {
                    return new CameraOpCheckResult(operater.LastOperateType, currentHandlerTarget);
                }

                if (Input.GetMouseButtonDown(1))
                {
                    if (!IsPointerOverTarget(Input.mousePosition, ref currentHandlerTarget))
                    {
                        return RotateCamera();
                    }
                    else
                    {
                        return new CameraOpCheckResult(CameraOperateType.RotateTarget, currentHandlerTarget);
                    }
                }
            }

            //滚轮
            if (Input.GetAxis("Mouse ScrollWheel") != 0)
            {
                return new CameraOpCheckResult(CameraOperateType.Zoom, controlCamera);
            }


            return new CameraOpCheckResult(CameraOperateType.None, controlCamera);
        }

        /// <summary>
        /// Variant where either button orbits the camera over empty space, a left press on an
        /// object moves it, and scroll zooms fovCamera.
        /// </summary>
        internal static CameraOpCheckResult MouseOperaterChecker2(IFreeCameraOperater operater)
        {
            if (Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1))
            {
                startFromUI = false;
                return new CameraOpCheckResult(CameraOperateType.None, null);
            }

            if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
            {
                if (IsPointerOverUIObject(Input.mousePosition))
                {
                    startFromUI = true;
                    return new CameraOpCheckResult(CameraOperateType.None, controlCamera);
                }

                startFromUI = false;
            }

            //鼠标左键
            if (Input.GetMouseButton(0) || Input.GetMouseButton(1))
            {
                // Only a left press picks a new operation here; a right press reaches the else
                // branch, where it still orbits if no rotation or move is under way and the
                // pointer is not over a lab object.
                if (Input.GetMouseButtonDown(0))
                {
                    if (!IsPointerOverTarget(Input.mousePosition, ref currentHandlerTarget))
                    {
                        return RotateCamera();
                    }
                    else
                    {
                        return new CameraOpCheckResult(CameraOperateType.MoveTarget, currentHandlerTarget);
                    }
                }
                else
                {
                    if (startFromUI) {
                        return new CameraOpCheckResult(CameraOperateType.None, controlCamera);
                    }

                    if (operater.LastOperateType == CameraOperateType.RotateCamera)
                    {
                        return RotateCamera();
                    }

                    if (operater.LastOperateType == CameraOperateType.MoveTarget)
                    {
                        return new CameraOpCheckResult(operater.LastOperateType, currentHandlerTarget);
                    }

                    if (!IsPointerOverTarget(Input.mousePosition, ref currentHandlerTarget))
                    {
                        return RotateCamera();
                    }
                }
            }

            //滚轮
            if (Input.GetAxis("Mouse ScrollWheel") != 0)
            {
                return new CameraOpCheckResult(CameraOperateType.Zoom, fovCamera);
            }


            return new CameraOpCheckResult(CameraOperateType.None, null);
        }

        internal static CameraOpCheckResult TouchOperaterChecker1(IFreeCameraOperater operater)
        {
            // Touch gestures use one or two fingers; more fingers, no touch support or a cancelled
            // first touch give None.
            if (!Input.touchSupported || Input.touchCount < 1 || Input.touchCount > 2)
            {
                return new CameraOpCheckResult(CameraOperateType.None, null);
            }

            if (Input.GetTouch(0).phase == TouchPhase.Canceled)
            {
                return new CameraOpCheckResult(CameraOperateType.None, null);
            }

            //单指
            if (Input.touchCount == 1 && !IsPointerOverUIObject(Input.GetTouch(0).position))
            {
                // Evaluated every frame, so currentHandlerTarget is refreshed whenever the finger
                // is over a lab object.
                var isOverEmptySpace = !IsPointerOverTarget(Input.GetTouch(0).position, ref currentHandlerTarget);
                if (Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    if (isOverEmptySpace)
                    {
                        return RotateCamera();
                    }
                    else
                    {
                        return new CameraOpCheckResult(CameraOperateType.MoveTarget, currentHandlerTarget);
                    }
                }
                else
                {
                    if (operater.LastOperateType == CameraOperateType.MoveTarget)
                    {
                        return new CameraOpCheckResult(operater.LastOperateType, currentHandlerTarget);
                    }

                    if (operater.LastOperateType == CameraOperateType.RotateCamera
                        || operater.LastOperateType == CameraOperateType.MoveCamera)
                    {
                        return RotateCamera();
                    }
                }
            }

            //两指
            if (Input.touchCount == 2 && !IsPointerOverUIObject(Input.GetTouch(0).position) &&
                !IsPointerOverUIObject(Input.GetTouch(1).position))
            {
                var isFingerOnTarget1 = IsPointerOverTarget(Input.GetTouch(0).position, ref currentHandlerTarget);
                // The second call can overwrite currentHandlerTarget with the object under the
                // second finger.
                var isFingerOnTarget2 = IsPointerOverTarget(Input.GetTouch(1).position, ref currentHandlerTarget);
                //两只手都在操作物件，先不处理
                if (isFingerOnTarget1 && isFingerOnTarget2)
                {
                    return new CameraOpCheckResult(CameraOperateType.None, null);
                }
                else
                {
                    //上一次为相机移动
                    if (operater.LastOperateType == CameraOperateType.MoveCamera)
                    {
                        var dis = Vector2.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position);
                        if (dis > TouchMoveDistance_WhiteBoard)
                        {
                            return new CameraOpCheckResult(CameraOperateType.Zoom, fovCamera);
                        }
                        else
                        {
                            return new CameraOpCheckResult(operater.LastOperateType, controlCamera);
                        }
                    }

                    //上一次为相机视角变化
                    if (operater.LastOperateType == CameraOperateType.Zoom)
                    {
                        return new CameraOpCheckResult(operater.LastOperateType, fovCamera);
                    }

                    // A fresh two-finger gesture pans when the fingers are closer than the
                    // threshold and zooms otherwise.
                    return Vector2.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position) <
                           TouchMoveDistance_WhiteBoard
                        ? new CameraOpCheckResult(CameraOperateType.MoveCamera, controlCamera)
                        : new CameraOpCheckResult(CameraOperateType.Zoom, fovCamera);
                }
            }

            return new CameraOpCheckResult(CameraOperateType.None, null);
        }

        /// <summary>
        /// Same as TouchOperaterChecker1 except that two close fingers do nothing instead of
        /// panning, so a two-finger gesture can only zoom.
        /// </summary>
        internal static CameraOpCheckResult TouchOperaterChecker2(IFreeCameraOperater operater)
        {
            if (!Input.touchSupported || Input.touchCount < 1 || Input.touchCount > 2)
            {
                return new CameraOpCheckResult(CameraOperateType.None, null);
            }

            if (Input.GetTouch(0).phase == TouchPhase.Canceled)
            {
                return new CameraOpCheckResult(CameraOperateType.None, null);
            }

            //单指
            if (Input.touchCount == 1 && !IsPointerOverUIObject(Input.GetTouch(0).position))
            {
                var isOverTarget = IsPointerOverTarget(Input.GetTouch(0).position, ref currentHandlerTarget);
                if (Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    if (!isOverTarget)
                    {
                        return RotateCamera();
                    }
                    else
                    {
                        return new CameraOpCheckResult(CameraOperateType.MoveTarget, currentHandlerTarget);
                    }
                }
                else
                {
                    if (operater.LastOperateType == CameraOperateType.MoveTarget)
                    {
                        return new CameraOpCheckResult(operater.LastOperateType, currentHandlerTarget);
                    }

                    if (operater.LastOperateType == CameraOperateType.RotateCamera
                        || operater.LastOperateType == CameraOperateType.MoveCamera)
                    {
                        return RotateCamera();
                    }
                }
            }

            //两指
            if (Input.touchCount == 2 && !IsPointerOverUIObject(Input.GetTouch(0).position) &&
                !IsPointerOverUIObject(Input.GetTouch(1).position))
            {
                var isFingerOnTarget1 = IsPointerOverTarget(Input.GetTouch(0).position, ref currentHandlerTarget);
                var isFingerOnTarget2 = IsPointerOverTarget(Input.GetTouch(1).position, ref currentHandlerTarget);
                //两只手都在操作物件，先不处理
                if (isFingerOnTarget1 && isFingerOnTarget2)
                {
                    return new CameraOpCheckResult(CameraOperateType.None, null);
                }
                else
                {
                    //上一次为相机视角变化
                    if (operater.LastOperateType == CameraOperateType.Zoom)
                    {
                        return new CameraOpCheckResult(operater.LastOperateType, fovCamera);
                    }

                    return Vector2.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position) <
                           TouchMoveDistance_WhiteBoard
                        ? new CameraOpCheckResult(CameraOperateType.None, null)
                        : new  CameraOpCheckResult(CameraOperateType.Zoom, fovCamera);
                }
            }

            return new CameraOpCheckResult(CameraOperateType.None, null);
        }

        /// <summary>
        /// The orbit payload pairs controlCamera with its pivot: cameraWatchTransform in watch
        /// mode, otherwise the default watch transform, which must therefore be set.
        /// </summary>
        static CameraOpCheckResult RotateCamera()
        {
            if (isWatchMode)
            {
                return new CameraOpCheckResult(CameraOperateType.RotateCamera,
                    new KeyValuePair<Camera, Vector3>(controlCamera, cameraWatchTransform.position));
            }
            else
            {
                return new CameraOpCheckResult(CameraOperateType.RotateCamera,
                    new KeyValuePair<Camera, Vector3>(controlCamera, camera1DefaultWatchTrans.position));
            }
        }

        public static bool IsPointerOverTarget(Vector2 screenPoint, ref GameObject targetInfo)
        {
            // Casts through every raycaster of the current EventSystem; without one the results
            // stay empty and the method returns false.
            PointerEventData pointer = new PointerEventData(EventSystem.current);
            pointer.position = screenPoint;
            List<RaycastResult> results = new List<RaycastResult>();
            if (EventSystem.current)
            {
                EventSystem.current.RaycastAll(pointer, results);
            }

            // Takes the first qualifying result in the order RaycastAll returns them: a
            // LabObject-layer object without the IgnordSelect or Mechanics tag, or anything on the
            // WireHead or Wire layer.
            for (int i = 0; i < results.Count; i++)
            {
                var gameObject = results[i].gameObject;
                
                if ((gameObject.layer == LayerMask.NameToLayer("LabObject") && gameObject.tag != "IgnordSelect" && gameObject.tag!="Mechanics")
                    || gameObject.layer == LayerMask.NameToLayer("WireHead") || gameObject.layer == LayerMask.NameToLayer("Wire"))
                {
                    targetInfo = gameObject;
                    return true;
                }
            }

            return false;
        }

       
        /// <summary>
        /// Delegates UI hit testing to ViewHelper.
        /// </summary>
        public static bool IsPointerOverUIObject(Vector2 screenPoint)
        {
            return ViewHelper.IsPointerOverUIObject(screenPoint);
            
        }
    }
}

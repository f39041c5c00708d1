/*
 * Sets up free-camera control for the lab: Start publishes the inspector cameras and default pivot
 * into LabOperaterDefine, creates a touch operator only when the device supports touch and a mouse
 * operator always, registers each with LabCameraOperater and adds LabCamFreeControl. Update copies
 * the strength sliders to the operators every frame so inspector edits take effect while running,
 * and LateUpdate lets the touch operator act first.
 */
using UnityEngine;

namespace RalvoRo.PlayerCore.Player
{
    public class LabFreeCameraAssist : MonoBehaviour
    {
        [Range(0, 1)] [SerializeField] internal float mouseMoveStrength = 1;

        [Range(0, 1)] [SerializeField] internal float mouseRotateStrength = 1;

        [Range(0, 1)] [SerializeField] internal float mouseZoomStrength = 1;

        [Range(0, 1)] [SerializeField] internal float touchMoveStrength = 1;

        [Range(0, 1)] [SerializeField] internal float touchRotateStrength = 1;

        [Range(0, 1)] [SerializeField] internal float touchZoomStrength = 1;

        [Header("被控制相机")] [SerializeField] internal Camera controlCamera;

        [Header("视角fov相机")] [SerializeField] internal Camera fovCamera;

        [Header("默认观察中心")] [SerializeField] internal Transform defaultWatchTrans;

        IFreeCameraOperater touchOperator = null;
        IFreeCameraOperater mouseOperator = null;

        /// <summary>
        /// Set in Start; with several instances the last one to start wins.
        /// </summary>
        public static LabFreeCameraAssist Ins;

        void Start()
        {
            Ins = this;
            // These statics must be set before the operators run, since the checkers return these
            // cameras and the orbit pivot comes from defaultWatchTrans.
            LabOperaterDefine.controlCamera = controlCamera;
            LabOperaterDefine.fovCamera = fovCamera;
            LabOperaterDefine.camera1DefaultWatchTrans = defaultWatchTrans;
            //触屏处理器
            if (Input.touchSupported)
            {
                touchOperator = this.gameObject.AddComponent<LabTouchFreeCOperater>();
                LabCameraOperater.GetInstance().SetCameraOperater(touchOperator);
                touchOperator.MoveStrength = touchMoveStrength;
                touchOperator.RotateStrength = touchRotateStrength;
                touchOperator.ZoomStrength = touchZoomStrength;
                // Touch gestures are classified by TouchOperaterChecker1 and mouse input by
                // MouseOperaterChecker1.
                touchOperator.SetOperationChecker(LabOperaterDefine.TouchOperaterChecker1);
            }

            //鼠标处理器
            mouseOperator = this.gameObject.AddComponent<LabMouseFreeCOperater>();
            LabCameraOperater.GetInstance().SetCameraOperater(mouseOperator);
            mouseOperator.MoveStrength = mouseMoveStrength;
            mouseOperator.RotateStrength = mouseRotateStrength;
            mouseOperator.ZoomStrength = mouseZoomStrength;
            mouseOperator.SetOperationChecker(LabOperaterDefine.MouseOperaterChecker1);

            gameObject.AddComponent<LabCamFreeControl>();
        }

        private void Update()
        {
            if (touchOperator != null)
            {
                touchOperator.MoveStrength = touchMoveStrength;
                touchOperator.RotateStrength = touchRotateStrength;
                touchOperator.ZoomStrength = touchZoomStrength;
            }

            if (mouseOperator != null)
            {
                mouseOperator.MoveStrength = mouseMoveStrength;
                mouseOperator.RotateStrength = mouseRotateStrength;
                mouseOperator.ZoomStrength = mouseZoomStrength;
            }
        }


        void LateUpdate()
        {
            // When the touch operator reports it handled the frame, mouse input is skipped, so
            // touch and mouse never both drive the camera in one frame.
            if (null != touchOperator && touchOperator.OperateUpdate())
            {
                return;
            }

            if (null != mouseOperator)
            {
                mouseOperator.OperateUpdate();
            }
        }
    }
}

/*
 * Singleton that moves the lab camera by building an absolute pose and pushing it through the
 * registered free camera operator, preferring the mouse operator over the touch one. Pose changes
 * go through Simulate with the FixedAngle operation, so they share the operators' handler path. It
 * also listens for the CameraViewState message to switch the operators' input checkers between
 * watch mode and normal mode. IsCameraChange tracks whether the view changed since the last
 * explicit angle set.
 */
using RalvoRo.LabEvent;
using RalvoRo.LabFramework;
using UnityEngine;

namespace RalvoRo.PlayerCore.Player
{
    public class LabCameraOperater : IMsgReceiver, IMsgSender, ICameraControl
    {
        /// <summary>
        /// Set by SendViewChangeMsg and cleared by SetCameraAngle and ResetCameraAngle.
        /// </summary>
        public bool IsCameraChange { get; private set; }
        /// <summary>
        /// Pose saved by LookAtObject and restored by ResetVisualAngle.
        /// </summary>
        private Vector3 origCamPosition;
        private Quaternion origCamRotation;
        private float origCamFov;

        private IFreeCameraOperater mouseOperater;
        private IFreeCameraOperater touchOperater;

        public void MoveToElement(Transform elementTrans)
        {
            // Places the camera 1.3 units back along a view pitched 20 degrees down. The offset is
            // about (0, -0.445, 1.222), so the camera ends roughly 0.445 above and 1.222 behind
            // the element on z, with a 45 degree field of view.
            var camPosition = elementTrans.position -
                Quaternion.Euler(20f, 0f, 0f) * new Vector3(0, 0, 1.3f);

            var fixedData = new CameraFixedData(camPosition, Quaternion.Euler(20f, 0f, 0f), 45);

            // If neither operator is registered the call does nothing.
            if (mouseOperater != null)
                mouseOperater.Simulate(CameraOperateType.FixedAngle, LabOperaterDefine.controlCamera, fixedData);
            else if (touchOperater != null)
                touchOperater.Simulate(CameraOperateType.FixedAngle, LabOperaterDefine.controlCamera, fixedData);
        }

        public void ResetCameraAngle()
        {
            var courseCameraSetting = PlayerCoreEntry.CourseScene.CameraSetting;

            if (courseCameraSetting != null && courseCameraSetting.IsValid)
            {
                Vector3 courseCamPosition = courseCameraSetting.Position;
                Vector3 courseCamAngle = courseCameraSetting.EulerAngle;
                // Passes notifyChanged false so the reset is applied without asking listeners to
                // report a change. When the course has no valid setting the camera stays put, but
                // IsCameraChange is still cleared.
                SetCameraAngle(courseCamPosition, courseCamAngle, courseCameraSetting.Distance, courseCameraSetting.FieldOfView, false);
            }
            IsCameraChange = false;
        }

        public void SetCameraAngle(Vector3 position, Vector3 angle, float distance, float fov)
        {
            SetCameraAngle(position, angle, distance, fov, true);
        }

        public void SetCameraAngle(Vector3 position, Vector3 angle, float distance, float fov, bool notifyChanged)
        {
            var fixedData = new CameraFixedData(position, Quaternion.Euler(angle), fov);

            if (mouseOperater != null)
                mouseOperater.Simulate(CameraOperateType.FixedAngle, LabOperaterDefine.controlCamera, fixedData, notifyChanged);
            else if (touchOperater != null)
                touchOperater.Simulate(CameraOperateType.FixedAngle, LabOperaterDefine.controlCamera, fixedData, notifyChanged);

            IsCameraChange = false;
        }

        public void LookAtObject(Transform lookObj, Transform labBaseObject, float distance)
        {
            // Captures the current pose before moving so ResetVisualAngle can return to it; a
            // second LookAtObject overwrites the saved pose with the first look-at pose.
            origCamPosition = LabOperaterDefine.controlCamera.transform.position;
            origCamRotation = LabOperaterDefine.controlCamera.transform.rotation;
            origCamFov = LabOperaterDefine.fovCamera.fieldOfView;

            var camPosition = lookObj.transform.position -
                Quaternion.Euler(20f, 0f, 0f) * new Vector3(0, 0, distance);

            var fixedData = new CameraFixedData(camPosition, Quaternion.Euler(20f, 0f, 0f), 45);

            if (mouseOperater != null)
                mouseOperater.Simulate(CameraOperateType.FixedAngle, LabOperaterDefine.controlCamera, fixedData);
            else if (touchOperater != null)
                touchOperater.Simulate(CameraOperateType.FixedAngle, LabOperaterDefine.controlCamera, fixedData);

            LabOperaterDefine.cameraWatchTransform = lookObj;
        }

        public void ResetVisualAngle()
        {
            // Relies on LookAtObject having run first; otherwise the saved fields still hold their
            // default values.
            var fixedData = new CameraFixedData(origCamPosition, origCamRotation, origCamFov);

            if (mouseOperater != null)
                mouseOperater.Simulate(CameraOperateType.FixedAngle, LabOperaterDefine.controlCamera, fixedData);
            else if (touchOperater != null)
                touchOperater.Simulate(CameraOperateType.FixedAngle, LabOperaterDefine.controlCamera, fixedData);
            Debug.LogError("ResetVisualAngle");
        }

        internal void SetCameraOperater(IFreeCameraOperater op)
        {
            // The as casts pick the operator kind from its runtime type, and UnityEngine.Object's
            // bool conversion treats a failed cast as false. Any other kind throws.
            if (op as TouchFreeCameraOperater)
            {
                touchOperater = op;
            }
            else if (op as MouseFreeCameraOperater)
            {
                mouseOperater = op;
            }
            else
                throw new System.Exception(string.Format("SetCameraOperater {0} not support!", op.name));
        }

        internal void SendViewChangeMsg()
        {
            IsCameraChange = true;
            this.SendMsgLabAction("CameraViewChanged", true);
        }

        LabCameraOperater()
        {
            // Registration happens once, when GetInstance first creates the instance.
            this.RegisterMsgByChannel(MsgChannel.Main, "CameraViewState", OnCameraViewStateMsg);
            this.RegisterMsgLabAction("*", OnLabObjectAction);
        }

        private void OnCameraViewStateMsg(string msgName, object content)
        {
         
            var viewState = content as LabObjectBoolData;
            if (viewState == null) return;

            LabOperaterDefine.isWatchMode = viewState.isTrue;

            if (viewState.isTrue)
            {
                // Only operators already registered get the new checker, so SetCameraOperater has
                // to run before this message for the mode to apply to that operator.
                if (mouseOperater != null) mouseOperater.SetOperationChecker(LabOperaterDefine.MouseOperaterChecker2);
                if (touchOperater != null) touchOperater.SetOperationChecker(LabOperaterDefine.TouchOperaterChecker2);
            }
            else
            {
                if (mouseOperater != null) mouseOperater.SetOperationChecker(LabOperaterDefine.MouseOperaterChecker1);
                if (touchOperater != null) touchOperater.SetOperationChecker(LabOperaterDefine.TouchOperaterChecker1);
            }
        }

        private void OnLabObjectAction(string msgName, object content)
        {
            switch (msgName)
            {
                case "Dragging":
                    break;

                default:
                    break;
            }
        }

        static LabCameraOperater _instance = null;

        /// <summary>
        /// Created on the first call and reused afterwards.
        /// </summary>
        public static LabCameraOperater GetInstance()
        {
            if (_instance == null) _instance = new LabCameraOperater();
            return _instance;
        }
    }
}

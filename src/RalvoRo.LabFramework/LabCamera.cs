using UnityEngine;

namespace RalvoRo.LabFramework
{
    /// <summary>
    /// 已注册的相机
    /// </summary>
    public class LabCamera
    {
        public LabCamera(LabCameraType cameraType, Camera cameraObject)
        {
            CameraType = cameraType;
            CameraObject = cameraObject;
        }

        public LabCameraType CameraType { get; private set; }

        public Camera CameraObject { get; private set; }
    }
}

/*
 * Keeps at most one registered Camera per LabCameraType in an instance dictionary; registration
 * wraps the camera in a new LabCamera, and lookups return null for types with none.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RalvoRo.LabFramework
{
    /// <summary>
    /// 相机注册表：播放器场景注册自己的相机，播放器按类型取用
    /// </summary>
    public class LabCameraMgr : Singleton<LabCameraMgr>
    {
        private readonly Dictionary<LabCameraType, LabCamera> cameras = new Dictionary<LabCameraType, LabCamera>();

        /// <summary>
        /// 注册相机，同类型已注册的相机被替换
        /// </summary>
        public void RegisterCamera(LabCameraType cameraType, Camera camera)
        {
            if (camera == null)
                throw new ArgumentNullException(nameof(camera));

            // Indexer assignment overwrites, so the latest registration for a type wins.
            cameras[cameraType] = new LabCamera(camera);
        }

        public void UnRegisterCamera(LabCameraType cameraType)
        {
            // Unregistering a type that was never registered does nothing.
            cameras.Remove(cameraType);
        }

        /// <summary>
        /// 获取已注册的相机，未注册返回 null
        /// </summary>
        public LabCamera GetCamera(LabCameraType cameraType)
        {
            LabCamera labCamera;
            return cameras.TryGetValue(cameraType, out labCamera) ? labCamera : null;
        }
    }
}

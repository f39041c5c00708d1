/*
 * Wraps a CameraModel and exposes its ID, validity, distance, field of view, position and Euler
 * angles as properties that read and write the model's fields in place. Each setter first compares
 * the incoming value with the stored one and returns early when they match. Otherwise it writes
 * the value and calls InvokeStateChange, which raises the registered Action<bool> handlers with
 * true. Position and EulerAngle are stored as three separate floats on the model and rebuilt into
 * a new Vector3 on every read. SetData only swaps the model and raises no notification.
 */
using System;
using LabModel_2_0_0;
using UnityEngine;

namespace RalvoRo.PlayerCore.Courseware
{
    internal class CourseCameraSettingV20 : CourseCameraSetting, RalvoRo.PlayerCore.RedSys.IRedStateNode
    {
        /// <summary>
        /// Every property dereferences this model, so it must be non-null before any property is
        /// read or written.
        /// </summary>
        private CameraModel cameraModel = null;
        /// <summary>
        /// Multicast delegate built with += and -=, so a handler registered twice is called twice
        /// per change.
        /// </summary>
        private System.Action<bool> stateChangeAction = null;
        public CourseCameraSettingV20(CameraModel cameraModel)
        {
            this.SetData(cameraModel);
        }

        public void SetData(CameraModel cameraModel)
        {
            this.cameraModel = cameraModel;
        }
        
        
        public void RegisterStateChange(Action<bool> action)
        {
            stateChangeAction += action;
        }

        public void UnRegisterStateChange(Action<bool> action)
        {
            stateChangeAction -= action;
        }

        /// <summary>
        /// Left empty, so incoming red-state notifications have no effect on this object.
        /// </summary>
        public void NotifyStateChanged(bool isRed)
        {
            
        }
        
        /// <summary>
        /// Does nothing when no handler is registered; every setter here uses the default value
        /// true.
        /// </summary>
        protected void InvokeStateChange(bool isDirty = true)
        {
            if (null != stateChangeAction)
            {
                stateChangeAction(isDirty);
            }
        }

        public override int ID
        {
            get { return this.cameraModel.ID; }
            set
            {
                // Setting the same ID, for example 5 over 5, returns here without notifying
                // listeners.
                if (this.cameraModel.ID == value)
                {
                    return;
                }

                this.cameraModel.ID = value;
                InvokeStateChange();
            }
        }

        public override bool IsValid
        {
            get { return this.cameraModel.isValid; }
            set
            {
                if (this.cameraModel.isValid == value)
                {
                    return;
                }

                this.cameraModel.isValid = value;
                InvokeStateChange();
            }
        }

        public override float Distance
        {
            get { return this.cameraModel.distance; }
            set
            {
                if (this.cameraModel.distance == value)
                {
                    return;
                }

                this.cameraModel.distance = value;
                InvokeStateChange();
            }
        }

        public override float FieldOfView
        {
            get { return this.cameraModel.fieldOfView; }
            set
            {
                // Uses exact float equality, so any difference, however small, counts as a change
                // and notifies.
                if (this.cameraModel.fieldOfView == value)
                {
                    return;
                }

                this.cameraModel.fieldOfView = value;
                InvokeStateChange();
            }
        }

        public override Vector3 Position
        {
            get { return new Vector3(this.cameraModel.posX, this.cameraModel.posY, this.cameraModel.posZ); }
            set
            {
                // The setter is a no-op only when all three components match; changing only y from
                // 1 to 2 rewrites all three fields and notifies once.
                if (this.cameraModel.posX == value.x
                    && this.cameraModel.posY == value.y
                    && this.cameraModel.posZ == value.z)
                {
                    return;
                }

                this.cameraModel.posX = value.x;
                this.cameraModel.posY = value.y;
                this.cameraModel.posZ = value.z;
                InvokeStateChange();
            }
        }

        public override Vector3 EulerAngle
        {
            get { return new Vector3(this.cameraModel.eulerAngleX, this.cameraModel.eulerAngleY, this.cameraModel.eulerAngleZ); }
            set
            {
                // Same all-components rule as Position: one differing angle rewrites all three and
                // raises a single notification.
                if (this.cameraModel.eulerAngleX == value.x
                    && this.cameraModel.eulerAngleY == value.y
                    && this.cameraModel.eulerAngleZ == value.z)
                {
                    return;
                }
                this.cameraModel.eulerAngleX = value.x;
                this.cameraModel.eulerAngleY = value.y;
                this.cameraModel.eulerAngleZ = value.z;
                InvokeStateChange();
            }
        }
    }
}

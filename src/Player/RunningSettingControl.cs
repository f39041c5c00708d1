/*
 * Exposes four optics display switches, each stored as a boolean on the current course model's
 * Settings.Optics and announced as a lab message under a fixed key. Change methods write the model
 * first and then send the new value, and Get methods read the value back. The AddListener and
 * RemoveListener pairs register or unregister a receiver under the same four keys, so the key
 * strings must match between sender and receiver. The course manager is resolved from the
 * dependency container on every call instead of being cached.
 */
using Autofac;
using RalvoRo.LabEvent;
using RalvoRo.PlayerCore.Courseware;
using UnityEngine.Events;

namespace RalvoRo.PlayerCore.Player
{
    [Register(Singleton = true)]
    internal class RunningSettingControl : IRunningSettingControl, IMsgSender
    {
        public void AddListenerOnChangeDirectionPath(IMsgReceiver iMsgReceiver, UnityAction<string, object> callback)
        {
            // The key must match the one sent in ChangeDirectionPath; the callback receives the
            // key and the bool as an object.
            iMsgReceiver.RegisterMsgLabAction("DirectionPath", callback);
        }

        public void AddListenerOnChangeDisplayAngle(IMsgReceiver iMsgReceiver, UnityAction<string, object> callback)
        {
            iMsgReceiver.RegisterMsgLabAction("DisplayAngle", callback);
        }

        public void AddListenerOnChangeDisplayImage(IMsgReceiver iMsgReceiver, UnityAction<string, object> callback)
        {
            iMsgReceiver.RegisterMsgLabAction("DisplayImage", callback);
        }

        public void AddListenerOnChangeReflectedLight(IMsgReceiver iMsgReceiver, UnityAction<string, object> callback)
        {
            iMsgReceiver.RegisterMsgLabAction("ReflectedLight", callback);
        }

        public void ChangeDirectionPath(bool showState)
        {
            // Resolving on each call means the setting lands on whichever course model the manager
            // holds at that moment.
            var coursewareManager = DependencyInjection.Container.Resolve<ICoursewareManager>();
            // Written before the message goes out, so a handler that calls GetDirectionPath sees
            // the new value.
            coursewareManager.CourseModel.Settings.Optics.XianShiGuangLuFangXiang = showState;
            this.SendMsgLabAction("DirectionPath", showState);
        }

        public void ChangeDisplayAngle(bool showState)
        {
            var coursewareManager = DependencyInjection.Container.Resolve<ICoursewareManager>();
            coursewareManager.CourseModel.Settings.Optics.XianShiJiaoDu = showState;
            this.SendMsgLabAction("DisplayAngle", showState);
        }

        public void ChangeDisplayImage(bool showState)
        {
            var coursewareManager = DependencyInjection.Container.Resolve<ICoursewareManager>();
            coursewareManager.CourseModel.Settings.Optics.XianShiChengXiang = showState;
            this.SendMsgLabAction("DisplayImage", showState);
        }

        public void ChangeReflectedLight(bool showState)
        {
            var coursewareManager = DependencyInjection.Container.Resolve<ICoursewareManager>();
            coursewareManager.CourseModel.Settings.Optics.XianShiFanSheGuangXian = showState;
            this.SendMsgLabAction("ReflectedLight", showState);
        }

        public bool GetDirectionPath()
        {
            var coursewareManager = DependencyInjection.Container.Resolve<ICoursewareManager>();
            return coursewareManager.CourseModel.Settings.Optics.XianShiGuangLuFangXiang;
        }

        public bool GetDisplayAngle()
        {
            var coursewareManager = DependencyInjection.Container.Resolve<ICoursewareManager>();
            return coursewareManager.CourseModel.Settings.Optics.XianShiJiaoDu;
        }

        public bool GetDisplayImage()
        {
            var coursewareManager = DependencyInjection.Container.Resolve<ICoursewareManager>();
            return coursewareManager.CourseModel.Settings.Optics.XianShiChengXiang;
        }

        public bool GetReflectedLight()
        {
            var coursewareManager = DependencyInjection.Container.Resolve<ICoursewareManager>();
            return coursewareManager.CourseModel.Settings.Optics.XianShiFanSheGuangXian;

        }

        public void RemoveListenerOnChangeDirectionPath(IMsgReceiver iMsgReceiver, UnityAction<string, object> callback)
        {
            // Mirrors AddListenerOnChangeDirectionPath and unregisters under the same key.
            iMsgReceiver.UnRegisterMsgLabAction("DirectionPath");
        }

        public void RemoveListenerOnChangeDisplayAngle(IMsgReceiver iMsgReceiver, UnityAction<string, object> callback)
        {
            iMsgReceiver.UnRegisterMsgLabAction("DisplayAngle");
        }

        public void RemoveListenerOnChangeDisplayImage(IMsgReceiver iMsgReceiver, UnityAction<string, object> callback)
        {
            iMsgReceiver.UnRegisterMsgLabAction("DisplayImage");
        }

        public void RemoveListenerOnChangeReflectedLight(IMsgReceiver iMsgReceiver, UnityAction<string, object> callback)
        {
            iMsgReceiver.UnRegisterMsgLabAction("ReflectedLight");
        }

        /// <summary>
        /// Subtracts 10 from the speed and turns results of 0 and -1 into 1: speed 20 gives 10,
        /// speed 10 or 9 gives 1, and speed 5 gives -5, since only those two results are replaced.
        /// </summary>
        public int RetrunSpeedValue(int speed)
        {
            int speedCount = 1;   //默认值为1
            speedCount = speed - 10;
            if (speedCount == 0 || speedCount == -1)
            {
                speedCount = 1;
            }
            return speedCount;
        }
    }
}

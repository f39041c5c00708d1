/*
 * Four on/off display settings: display angle, reflected light, direction path and display image.
 * Each setting has the same four members: a Get, a Change that takes the new state, an AddListener
 * and a RemoveListener.
 */
using RalvoRo.LabEvent;
using UnityEngine.Events;

namespace RalvoRo.PlayerCore.Player
{
    public interface IRunningSettingControl
    {
        /// <summary>
        /// The getters return the current on/off state of each setting.
        /// </summary>
        bool GetDisplayAngle();
        bool GetReflectedLight();
        bool GetDirectionPath();
        bool GetDisplayImage();

        /// <summary>
        /// showState is the value the setting takes.
        /// </summary>
        void ChangeDisplayAngle(bool showState);
        void ChangeReflectedLight(bool showState);
        void ChangeDirectionPath(bool showState);
        void ChangeDisplayImage(bool showState);

        /// <summary>
        /// A listener is registered as a receiver together with a UnityAction&lt;string,
        /// object&gt;.
        /// </summary>
        void AddListenerOnChangeDisplayAngle(IMsgReceiver iMsgReceiver, UnityAction<string, object> callback);
        void AddListenerOnChangeReflectedLight(IMsgReceiver iMsgReceiver, UnityAction<string, object> callback);
        void AddListenerOnChangeDirectionPath(IMsgReceiver iMsgReceiver, UnityAction<string, object> callback);
        void AddListenerOnChangeDisplayImage(IMsgReceiver iMsgReceiver, UnityAction<string, object> callback);

        /// <summary>
        /// Removal takes the same receiver and callback pair that was used to add the listener.
        /// </summary>
        void RemoveListenerOnChangeDisplayAngle(IMsgReceiver iMsgReceiver, UnityAction<string, object> callback);
        void RemoveListenerOnChangeReflectedLight(IMsgReceiver iMsgReceiver, UnityAction<string, object> callback);
        void RemoveListenerOnChangeDirectionPath(IMsgReceiver iMsgReceiver, UnityAction<string, object> callback);
        void RemoveListenerOnChangeDisplayImage(IMsgReceiver iMsgReceiver, UnityAction<string, object> callback);
    }
}

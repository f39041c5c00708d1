/*
 * Extension methods that let a message receiver or sender reach MsgBus: channel registration goes
 * to the bus of that MsgChannel, while the lab-action methods use the separate lab-action bus, so
 * the two never see each other's messages.
 */
using UnityEngine.Events;

namespace RalvoRo.LabEvent
{
    /// <summary>
    /// 消息注册、注销与发送；回调参数为 (消息名, 内容)
    /// </summary>
    public static class LabMsgExtension
    {
        /// <summary>
        /// 在指定通道注册消息
        /// </summary>
        public static void RegisterMsgByChannel(this IMsgReceiver receiver, MsgChannel channel, string msgName, UnityAction<string, object> callback)
        {
            MsgBus.GetChannel(channel).Register(receiver, msgName, callback);
        }

        /// <summary>
        /// 注册实验动作消息，"*" 接收所有实验动作
        /// </summary>
        public static void RegisterMsgLabAction(this IMsgReceiver receiver, string msgName, UnityAction<string, object> callback)
        {
            // A callback registered under "*" also gets every other lab action, with the actual
            // name as its first argument.
            MsgBus.LabActions.Register(receiver, msgName, callback);
        }

        /// <summary>
        /// 注销该接收者在此实验动作下的所有回调
        /// </summary>
        public static void UnRegisterMsgLabAction(this IMsgReceiver receiver, string msgName)
        {
            MsgBus.LabActions.UnRegister(receiver, msgName);
        }

        /// <summary>
        /// 发送实验动作消息
        /// </summary>
        public static void SendMsgLabAction(this IMsgSender sender, string msgName, object content)
        {
            MsgBus.LabActions.Send(msgName, content);
        }
    }
}

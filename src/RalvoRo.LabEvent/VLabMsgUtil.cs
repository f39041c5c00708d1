/*
 * Sends messages with no sender object: SendMsgUI is SendMsgByChannel fixed to the UI channel, and
 * both pass through MsgBus with null content unless content is given.
 */
namespace RalvoRo.LabEvent
{
    /// <summary>
    /// 不需要发送者身份的消息发送
    /// </summary>
    public static class VLabMsgUtil
    {
        public static void SendMsgByChannel(MsgChannel channel, string msgName, object content = null)
        {
            MsgBus.GetChannel(channel).Send(msgName, content);
        }

        /// <summary>
        /// 发送到 UI 通道
        /// </summary>
        public static void SendMsgUI(string msgName, object content = null)
        {
            SendMsgByChannel(MsgChannel.UI, msgName, content);
        }
    }
}

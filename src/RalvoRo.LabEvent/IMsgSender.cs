namespace RalvoRo.LabEvent
{
    /// <summary>
    /// 消息发送者，发送见 LabMsgExtension
    /// </summary>
    public interface IMsgSender
    {
    }
}

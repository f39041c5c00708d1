namespace RalvoRo.LabEvent
{
    /// <summary>
    /// 消息接收者，注册与注销见 LabMsgExtension
    /// </summary>
    public interface IMsgReceiver
    {
    }
}

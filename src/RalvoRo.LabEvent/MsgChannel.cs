/*
 * Names the message channels; MsgBus creates one bus per value.
 */
namespace RalvoRo.LabEvent
{
    /// <summary>
    /// 消息通道
    /// </summary>
    public enum MsgChannel
    {
        Main,
        Outside,
        Equip,
        LevelRight,
        LevelLeft,
        UI,
    }
}

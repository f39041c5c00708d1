namespace RalvoRo.LabEvent
{
    /// <summary>
    /// 布尔消息内容
    /// </summary>
    public class LabObjectBoolData
    {
        public bool isTrue;
    }
}

/*
 * Pairs an entity id with a guid for a lab object.
 */
namespace RalvoRo.LabEvent
{
    /// <summary>
    /// 实验对象的实体id与guid
    /// </summary>
    public class LabObjectId
    {
        public string entityID;
        public string guid;
    }
}

/*
 * Application callbacks for each created equipment object, for when all objects are loaded, and
 * for clearing lab data.
 */
using LitJson;

namespace RalvoRo.PlayerCore.Player
{
    public interface IVLabApplication
    {
        void OnEquipObjectCreated(string guid, string equipTypeId, string luaData);

        void OnAllEquipObjectsLoaded();

        void ClearLabData();
    }
}

/*
 * Adds element agents from equipment, component or drug module data, or from an equipment code
 * alone.
 */
using VLabPlatform;

namespace RalvoRo.PlayerCore.Player
{
    public interface IPlayerLuaAgenter
    {
        void AddElementAgent(ModuleEquipmentData equipmentData);

        void AddElementAgent(ModuleComponentData componentData);

        void AddElementAgent(ModuleDrugData drugData);

        void AddElementAgent(string equipCode);
    }
}

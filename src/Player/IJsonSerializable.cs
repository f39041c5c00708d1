/*
 * Converts an object to and from LitJson JsonData, in both directions.
 */
using LitJson;

namespace RalvoRo.PlayerCore.Player
{
    public interface IJsonSerializable
    {
        JsonData GetJsonData();

        void SetJsonData(JsonData jsonData);
    }
}

/*
 * Adds a display name to the operable-parameter fields that OperatePara.SetJsonData parses first.
 * The name is read from the DisplayName key, and a missing key leaves DisplayName unchanged.
 */
using LitJson;

namespace RalvoRo.PlayerCore.Player
{
    /// <summary>
    ///按钮操作参数
    /// </summary>
    public class ButtonOperatePara : OperatePara
    {
        const string Key_DISPLAYNAME = "DisplayName";

        public string DisplayName { get; set; }

        public override void SetJsonData(JsonData jsonDatas)
        {
            base.SetJsonData(jsonDatas);

            if (jsonDatas != null)
            {
                if (jsonDatas.ContainsKey(Key_DISPLAYNAME)) DisplayName = (string)jsonDatas[Key_DISPLAYNAME];
            }
        }
    }
}

/*
 * Adds a toggle's two state names and its current state to the shared operable-parameter fields,
 * which OperatePara.SetJsonData parses first.
 */
using LitJson;

namespace RalvoRo.PlayerCore.Player
{
    /// <summary>
    /// 开关操作参数
    /// </summary>
    public class ToggleOperatePara : OperatePara
    {
        const string Key_TRUENAME = "TrueName";
        const string Key_FALSENAME = "FalseName";
        const string Key_STATE = "ParaState";

        public string TrueName { get; set; }
        public string FalseName { get; set; }
        public bool ParaState { get; set; }

        public override void SetJsonData(JsonData jsonDatas)
        {
            base.SetJsonData(jsonDatas);

            if (jsonDatas != null)
            {
                if (jsonDatas.ContainsKey(Key_TRUENAME)) TrueName = (string)jsonDatas[Key_TRUENAME];
                if (jsonDatas.ContainsKey(Key_FALSENAME)) FalseName = (string)jsonDatas[Key_FALSENAME];
                // Each key is optional and leaves its property unchanged when absent; for
                // ParaState that means false on a new object. ParaState needs a JSON boolean.
                if (jsonDatas.ContainsKey(Key_STATE)) ParaState = (bool)jsonDatas[Key_STATE];
            }
        }
    }
}

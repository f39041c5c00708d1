/*
 * Delegate types for equipment creation and destruction and for per-element queries, plus enums
 * for parameter control types and play modes, and the names of player camera messages.
 */
using UnityEngine.Events;

namespace RalvoRo.PlayerCore.Player
{
    /// <summary>
    /// Has the same parameters as ILabSceneMgr.InvokeOnCreateEquipment, and returns a string.
    /// </summary>
    public delegate string OnCreateEquipment(string guid, string equipCode, int equipTypeId, LitJson.JsonData luaData, string labGuid);

    public delegate string OnCreateEquipmentWithAgentType(string guid, string equipCode, int equipTypeId, LitJson.JsonData luaData, string agentType);

    /// <summary>
    /// The destroy delegates return string arrays, which the matching Invoke methods pass on.
    /// </summary>
    public delegate string[] OnDestroyAllLabObject();

    public delegate string[] OnDestroyLabObject(string[] guids);

    public delegate string[] OnGetAllElements();

    /// <summary>
    /// Has the same signature as OnGetElementBoolPara but is a separate delegate type, so one
    /// cannot be assigned to the other without wrapping it.
    /// </summary>
    public delegate bool OnGetBool(string id);

    public delegate bool OnGetElementBoolPara(string id);

    public delegate UnityEngine.Color OnGetElementColorPara(string id);

    public delegate LitJson.JsonData OnGetElementDatas();

    public delegate float OnGetElementFloatPara(string id);

    public delegate LitJson.JsonData OnGetElementLabelData(string id);

    /// <summary>
    /// Returns nothing; it only receives an entity ID and a name.
    /// </summary>
    public delegate void OnGetElementOverrideName(string entityId, string name);

    public delegate LitJson.JsonData OnGetElementParams(string id);

    public delegate string OnGetElementStringPara(string id);

    public delegate LineNodeData[] OnGetLeaps(string id);

    public delegate string[] OnGetLinkLines(string id);

    public enum OperateParaType
    {
        Button,
        Toggle,
    }

    /// <summary>
    /// Values are set explicitly, so each mode keeps its number (0 to 3) even if the members are
    /// reordered.
    /// </summary>
    public enum PlayModel
    {
        TD = 0,
        VR = 1,
        HoloVR = 2,
        ED = 3
    }

    /// <summary>
    /// Each message name is the same as the constant's own name.
    /// </summary>
    public static class PlayerMsgNames
    {
        public const string CameraViewChanged = "CameraViewChanged";
        public const string CameraViewChangeEnd = "CameraViewChangeEnd";
        public const string CameraLookObject = "CameraLookObject";
        public const string CameraResetVisualAngle = "CameraResetVisualAngle";
    }

    /// <summary>
    /// Values are implicit, from LabelBox = 0 to InputLabel = 10 across the 11 members, so
    /// inserting a member shifts every value after it.
    /// </summary>
    public enum ValueParaType
    {
        LabelBox,
        IntNumBox,
        FloatNumBox,
        DoubleNumBox,
        DropDownBox,
        RadioBox,
        CheckBox,
        SliderBox,
        CompositeBox,
        SpecialBtn,
        InputLabel
    }
}

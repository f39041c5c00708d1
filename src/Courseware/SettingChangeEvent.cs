/*
 * UnityEvent subclasses for setting changes with no argument, a bool or a float.
 */
using UnityEngine.Events;

namespace RalvoRo.PlayerCore.Courseware
{
    public class SettingChangeEvent : UnityEvent { }

    public class SettingBoolChangeEvent : UnityEvent<bool> { }

    public class SettingFloatChangeEvent : UnityEvent<float> { }
}

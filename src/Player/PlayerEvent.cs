/*
 * UnityEvent subclasses for player change notifications: one with no argument, and one each for
 * bool, int, float, double and string.
 */
using UnityEngine.Events;

namespace RalvoRo.PlayerCore.Player
{
    public class PlayerChangeEvent : UnityEvent { }

    public class PlayerBoolChangeEvent : UnityEvent<bool> { }

    public class PlayerIntChangeEvent : UnityEvent<int> { }
    
    public class PlayerFloatChangeEvent : UnityEvent<float> { }

    public class PlayerDoubleChangeEvent : UnityEvent<double> { }

    public class PlayerStringChangeEvent : UnityEvent<string> { }
}

/*
 * Abstract EventArgs base for player events, with a protected constructor for subclasses.
 */
using System;

namespace RalvoRo.PlayerCore.Player
{
    public abstract class PlayerEventArgs: EventArgs
    {
        protected PlayerEventArgs()
        { }
    }
}

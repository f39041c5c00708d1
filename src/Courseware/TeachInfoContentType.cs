/*
 * Kinds of teaching content: text, image or movie, with None as the default.
 */
using RalvoRo.PlayerCore.Player;
using UnityEngine;

namespace RalvoRo.PlayerCore.Courseware
{
    public enum TeachInfoContentType
    {
        None,
        Text,
        Image,
        Movie
    }

}

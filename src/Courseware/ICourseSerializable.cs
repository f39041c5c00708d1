/*
 * Objects in the course that can turn themselves into a string.
 */
using LitJson;
using RalvoRo.PlayerCore.Player;
using UnityEngine;
using VLabPlatform;

namespace RalvoRo.PlayerCore.Courseware
{
    public interface ICourseSerializable
    {
        string Serialize();
    }
}

/*
 * Internal course data contract: Load from a directory, Pack into a directory (each returns
 * whether it succeeded), and Clear.
 */
using RalvoRo.PlayerCore.Player;
using UnityEngine;
using VLabPlatform;

namespace RalvoRo.PlayerCore.Courseware
{
    internal interface ICourseDataModel
    {
        bool Load(string srcDir);
        bool Pack(string dstDir);
        void Clear();
    }
}

/*
 * Keeps the player's switches in memory, with debug mode off and course step rules and course
 * reporting on by default.
 */
using UnityEngine;

namespace RalvoRo.PlayerCore.Player
{
    internal class CoursePlayerSettings : ICoursePlayerSettings
    {
        public bool IsDebugMode { get; set; } = false;

        public bool EnableCourseStepRule { get; set; } = true;

        public bool EnableCourseReprot { get; set; } = true;

    }
}

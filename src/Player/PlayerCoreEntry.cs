/*
 * Gives static shortcuts from the courseware player down to its course manager, course model and
 * current scene. The player is resolved from the Autofac container on first use and then cached.
 */
using Autofac;
using RalvoRo.PlayerCore.Courseware;

namespace RalvoRo.PlayerCore.Player
{
    internal static class PlayerCoreEntry
    {
        private static CoursewarePlayer coursePlayer;

        public static CoursewarePlayer CoursePlayer
        {
            get
            {
                if (null == coursePlayer)
                {
                    // If the resolved ICoursewarePlayer is not a CoursewarePlayer, the as-cast
                    // yields null and the next access resolves again.
                    coursePlayer = Autofac.DependencyInjection.Container.Resolve<ICoursewarePlayer>() as CoursewarePlayer;
                }
                return coursePlayer;
            }
        }

        /// <summary>
        /// Each shortcut walks the chain again on every access, so CourseScene always follows the
        /// model's current scene.
        /// </summary>
        public static CoursewareManager CourseMgr => CoursePlayer.CourseMgr as CoursewareManager;
        public static CourseModel CourseModel => CourseMgr.CourseModel;
        public static CourseScene CourseScene => CourseModel.CurScene;
    }
}

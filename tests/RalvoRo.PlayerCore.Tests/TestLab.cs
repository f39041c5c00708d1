using System;
using System.IO;
using Autofac;
using PlayerHost;
using RalvoRo.PlayerCore.Courseware;
using RalvoRo.PlayerCore.Player;
using UnityEngine;
using Xunit;

namespace RalvoRo.PlayerCore.Tests
{
    /// <summary>
    /// The host's part for the tests, done as the example does it: the player scene, the player entered on it, and
    /// the sample courseware packed as a .lab and opened. The engine and the container are process-wide.
    /// </summary>
    internal static class TestLab
    {
        public static PlayerScene Scene { get; private set; }

        public static ICoursewarePlayer Player
        {
            get { return DependencyInjection.Container.Resolve<ICoursewarePlayer>(); }
        }

        public static T Resolve<T>()
        {
            return DependencyInjection.Container.Resolve<T>();
        }

        /// <summary> A fresh folder under the temp dir for one test's files. </summary>
        public static string NewTempDir()
        {
            var dir = Path.Combine(Path.GetTempPath(), "PlayerCoreTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary> The sample courseware packed as {temp}/…/SimpleCircuit.lab. </summary>
        public static string PackSample()
        {
            return PlayerScene.PackLab(PlayerScene.SampleFolder, NewTempDir());
        }

        /// <summary> Closes what is open, exits the player and builds a fresh player scene, then enters the player on it. </summary>
        public static void EnterPlayer()
        {
            ExitPlayer();
            Scene = PlayerScene.Build();
            Player.EnterPlayer(PlayModel.TD, 0, PlayerScene.DefaultTableCenter, PlayerScene.DefaultTableSize, Scene.EquipRoot);
            Assert.True(Player.IsWorking);
            Frames(2);
        }

        public static void ExitPlayer()
        {
            var player = Player;
            if (player.IsWorking && !string.IsNullOrEmpty(player.CourseMgr.CourseModel.LabFilePath))
            {
                player.CloseCourseware();
            }
            if (player.IsWorking)
            {
                player.ExitPlayer();
            }
            if (Scene != null)
            {
                UnityEngine.Object.Destroy(Scene.Root);
                Scene = null;
            }
            Frames(1);
        }

        /// <summary> Enters the player and opens the sample courseware, running frames until it is built. </summary>
        public static CourseModel OpenSample()
        {
            EnterPlayer();
            return Open(PackSample());
        }

        public static CourseModel Open(string labPath)
        {
            string error = null;
            bool done = false;
            EventHandler<OpenCoursewareSuccessEventArgs> onSuccess = (s, e) => done = true;
            EventHandler<OpenCoursewareFailureEventArgs> onFailure = (s, e) => { error = e.ErrorMessage; done = true; };
            Player.OpenCoursewareSuccessHandler += onSuccess;
            Player.OpenCoursewareFailureHandler += onFailure;
            Player.OpenCourseware(labPath);
            Assert.True(Until(() => done), "the courseware did not open in time");
            Player.OpenCoursewareSuccessHandler -= onSuccess;
            Player.OpenCoursewareFailureHandler -= onFailure;
            Assert.Null(error);
            return Player.CourseMgr.CourseModel;
        }

        public static bool Until(Func<bool> condition)
        {
            return PlayerScene.RunFramesUntil(condition);
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Engine.RunFrame();
            }
        }
    }
}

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
    /// <summary> GUIDs of the sample courseware (examples/PlayerHost/Sample/SimpleCircuit). </summary>
    internal static class Sample
    {
        public const string BatteryTemplate = "4500adbe-b462-4e3a-bf84-e5d23b881644";
        public const string Battery = "3a46a40d-a64f-4326-91ce-b09143be683d";
        public const string Switch = "6432918f-6a04-4983-94d5-fb5a5f7ab48a";
        public const string Bulb = "60840cb4-845f-47e1-891b-cb562cbde91c";
        public const string LampHolder = "3ad3e8df-1d39-4bbc-938b-b50639be24b0";
        public const string Beaker = "1e252965-664c-4cdc-b121-0bb05f80c90f";
        public const string ConnectStep = "f209dce7-c746-4c6f-98e5-2471e747fe31";
        public const string Report = "2f1e0d9c-8b7a-4695-a4b3-c2d1e0f9a8b7";
    }

    /// <summary>
    /// The host's part for the tests, done as the example does it: the player scene, the player entered on it, and
    /// the sample courseware packed as a .lab and opened. The engine and the container are process-wide.
    /// </summary>
    internal static class TestLab
    {
        public static PlayerScene Scene { get; private set; }

        public static ICoursewarePlayer Player
        {
            // Resolved from the process-wide container on every read, so all tests share one
            // player instance.
            get { return DependencyInjection.Container.Resolve<ICoursewarePlayer>(); }
        }

        public static T Resolve<T>()
        {
            return DependencyInjection.Container.Resolve<T>();
        }

        /// <summary> A fresh folder under the temp dir for one test's files. </summary>
        public static string NewTempDir()
        {
            // Format "N" gives 32 hex digits with no dashes, so each call gets its own folder
            // under a shared parent.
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
            // Starts from a clean state, so a test can call this whatever an earlier test left
            // open.
            ExitPlayer();
            Scene = PlayerScene.Build();
            Player.EnterPlayer(PlayModel.TD, 0, PlayerScene.DefaultTableCenter, PlayerScene.DefaultTableSize, Scene.EquipRoot);
            Assert.True(Player.IsWorking);
            Frames(2);
        }

        public static void ExitPlayer()
        {
            var player = Player;
            // A courseware counts as open only when its model holds a lab path; it is closed
            // before the player exits.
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
                // Unity's Destroy is deferred to the end of the frame, which is why a frame is run
                // below.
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
            // Failure also sets done, so the wait ends early and the null check on error below
            // reports the message.
            EventHandler<OpenCoursewareSuccessEventArgs> onSuccess = (s, e) => done = true;
            EventHandler<OpenCoursewareFailureEventArgs> onFailure = (s, e) => { error = e.ErrorMessage; done = true; };
            Player.OpenCoursewareSuccessHandler += onSuccess;
            Player.OpenCoursewareFailureHandler += onFailure;
            Player.OpenCourseware(labPath);
            Assert.True(Until(() => done), "the courseware did not open in time");
            // Unsubscribing keeps later opens from setting this call's flags.
            Player.OpenCoursewareSuccessHandler -= onSuccess;
            Player.OpenCoursewareFailureHandler -= onFailure;
            Assert.Null(error);
            return Player.CourseMgr.CourseModel;
        }

        /// <summary> Saves the open courseware through ICoursewareManager as {dstDir}/{labName}.lab, running frames until done. </summary>
        public static string Save(string dstDir, string labName)
        {
            bool? saved = null;
            string error = null;
            // The error callback also sets saved, so the wait ends on failure too.
            Resolve<ICoursewareManager>().SaveCourseware(dstDir, labName, ok => saved = ok, null, e => { error = e; saved = false; });
            Assert.True(Until(() => saved.HasValue), "the courseware was not saved in time");
            Assert.Null(error);
            Assert.True(saved.Value);
            return Path.Combine(dstDir, labName + ".lab");
        }

        public static bool Until(Func<bool> condition)
        {
            // Callers assert this result, so a false return fails the test instead of waiting
            // forever.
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

/*
 * Runs the player once from the console. It builds the scene, resolves the player from the
 * container, hooks a console printer onto each player event, enters the player, opens a courseware
 * and pumps frames until an open success or failure arrives. Only after a success are the course
 * model, the tree under the equipment root and the camera printed and the courseware closed; the
 * player is exited either way.
 */
using System;
using System.IO;
using Autofac;
using RalvoRo.PlayerCore.Courseware;
using RalvoRo.PlayerCore.Player;
using UnityEngine;

namespace PlayerHost
{
    /// <summary>
    /// The start: does the host application's part, enters the player, opens a courseware (the one named on the
    /// command line, else the sample), prints what the player reports, then closes it and exits the player.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var scene = PlayerScene.Build();
            var player = DependencyInjection.Container.Resolve<ICoursewarePlayer>();
            // Stays null until the success or failure handler sets it; this three-state value is
            // what the frame loop waits on and what decides the exit code.
            bool? opened = null;
            player.EnterPlayerHandler += (s, e) => Console.WriteLine("EnterPlayer: {0}", e.IsSuccess);
            player.ExitPlayerHandler += (s, e) => Console.WriteLine("ExitPlayer: {0}", e.IsSuccess);
            player.OpenCoursewareBeginHandler += (s, e) => Console.WriteLine("OpenCourseware begin: {0}", e.LabName);
            player.OpenCoursewareProgressHandler += (s, e) => Console.WriteLine("OpenCourseware progress: {0}", e.Progress);
            player.OpenCoursewareParsedHandler += (s, e) => Console.WriteLine("OpenCourseware parsed: {0}", e.LabName);
            player.OpenCoursewareSuccessHandler += (s, e) => { Console.WriteLine("OpenCourseware success: {0}", e.LabName); opened = true; };
            player.OpenCoursewareFailureHandler += (s, e) => { Console.WriteLine("OpenCourseware failure: {0}", e.ErrorMessage); opened = false; };
            player.CloseCoursewareSuccessHandler += (s, e) => Console.WriteLine("CloseCourseware success: {0}", e.LabName);
            player.CloseCoursewareFailureHandler += (s, e) => Console.WriteLine("CloseCourseware failure: {0}", e.ErrorMessage);

            // Entering comes before OpenCourseware, with the same table centre and size the scene
            // uses and the equipment root whose children are printed after a successful open.
            player.EnterPlayer(PlayModel.TD, 0, PlayerScene.DefaultTableCenter, PlayerScene.DefaultTableSize, scene.EquipRoot);
            // A path given as the first argument is used as it is; otherwise the first subfolder
            // of Sample beside the executable is zipped into the temp folder, e.g. Sample/Demo
            // becomes PlayerHostSample/Demo.lab there.
            var labPath = args.Length > 0 ? args[0]
                : PlayerScene.PackLab(PlayerScene.SampleFolder, Path.Combine(Path.GetTempPath(), "PlayerHostSample"));
            player.OpenCourseware(labPath);
            // Pumps up to the default 2000 frames until either open handler has fired; if the cap
            // comes first, opened stays null and nothing is printed or closed.
            PlayerScene.RunFramesUntil(() => opened.HasValue);
            if (opened == true)
            {
                PrintCourseModel(player.CourseMgr.CourseModel);
                PrintSceneObjects(scene.EquipRoot, "  ");
                var camera = scene.FreeModeCamera.transform;
                Console.WriteLine("Camera: position {0}, euler {1}, fov {2}", camera.position, camera.eulerAngles, scene.FreeModeCamera.fieldOfView);
                player.CloseCourseware();
            }
            player.ExitPlayer();
            Engine.RunFrame();
            // 0 only for a successful open; a failure event and a frame-cap timeout both give 1.
            return opened == true ? 0 : 1;
        }

        private static void PrintCourseModel(CourseModel model)
        {
            Console.WriteLine("Course model: {0} (version {1}) at {2}", model.LabName, model.LabFileVersion, model.LabFilePath);
            Console.WriteLine("  subject {0}, scale {1}, show readings {2}", model.Settings.Common.Subject,
                model.Settings.Common.SuoFangBiLi, model.Settings.Common.XianShiDuShu);
            var scene = model.CurScene;
            Console.WriteLine("  scene {0}: camera valid {1}, position {2}, fov {3}", scene.ID, scene.CameraSetting.IsValid,
                scene.CameraSetting.Position, scene.CameraSetting.FieldOfView);
            foreach (var template in scene.EquipTemplateList.GetAllEquipTemplates())
            {
                Console.WriteLine("  template {0} {1} ({2}) x{3}", template.GUID, template.EquipCode, template.EquipTypeID, template.NumCount);
            }
            foreach (var equip in scene.EquipObjectList.GetAllEquipObjects())
            {
                Console.WriteLine("  object {0} {1} ({2}) at {3}, slaves {4}", equip.GUID, equip.EquipCode, equip.EquipTypeId,
                    equip.Position, equip.GetAllSlaves().Count);
            }
            if (model.StepRule != null)
            {
                Console.WriteLine("  step rule: {0} steps", model.StepRule.Steps.Count);
            }
        }

        /// <summary>
        /// Walks the transform tree depth first, printing each child before its own children and
        /// adding two spaces per level, so children of the root get two spaces and grandchildren
        /// four.
        /// </summary>
        private static void PrintSceneObjects(Transform parent, string indent)
        {
            for (int i = 0; i < parent.childCount; i++)
            {
                var child = parent.GetChild(i);
                Console.WriteLine("{0}{1} at {2}, rotation {3}", indent, child.name, child.position, child.rotation.eulerAngles);
                PrintSceneObjects(child, indent + "  ");
            }
        }
    }
}

using System;
using System.IO;
using System.IO.Compression;
using System.Threading;
using Autofac;
using RalvoRo.LabFramework;
using RalvoRo.PlayerCore.Player;
using UnityEngine;

namespace PlayerHost
{
    /// <summary>
    /// The player scene as the Unity application sets it up: a table, the equipment root under it, and the two
    /// cameras registered with the camera registry. Also the host's frame loop.
    /// </summary>
    public class PlayerScene
    {
        public static readonly Vector3 DefaultTableCenter = new Vector3(0, 0.8f, 0);
        public static readonly Vector2 DefaultTableSize = new Vector2(1.6f, 0.9f);

        public GameObject Root { get; private set; }
        public Transform EquipRoot { get; private set; }
        public Camera FreeModeCamera { get; private set; }
        public Camera LModeCamera { get; private set; }

        private static bool luaRuntimeAttached;

        public static PlayerScene Build()
        {
            AttachLuaRuntime();
            var scene = new PlayerScene();
            scene.Root = new GameObject("PlayerScene");
            var equipRoot = new GameObject("EquipRoot").transform;
            equipRoot.SetParent(scene.Root.transform);
            equipRoot.position = DefaultTableCenter;
            scene.EquipRoot = equipRoot;

            var rig = new GameObject("CameraRig").transform;
            rig.SetParent(scene.Root.transform);
            scene.FreeModeCamera = new GameObject("FreeModeCamera").AddComponent<Camera>();
            scene.FreeModeCamera.gameObject.tag = "MainCamera";
            scene.FreeModeCamera.transform.SetParent(rig);
            scene.FreeModeCamera.transform.position = new Vector3(0, 1.5f, -1.2f);
            scene.FreeModeCamera.transform.rotation = Quaternion.Euler(30, 0, 0);
            scene.LModeCamera = new GameObject("LModeCamera").AddComponent<Camera>();
            scene.LModeCamera.transform.SetParent(scene.FreeModeCamera.transform);

            LabCameraMgr.Instance.RegisterCamera(LabCameraType.FreeModeCamera, scene.FreeModeCamera);
            LabCameraMgr.Instance.RegisterCamera(LabCameraType.LModeCamera, scene.LModeCamera);
            return scene;
        }

        /// <summary>
        /// The application's Lua runtime makes an agent for each equipment object the player tells it about, and
        /// destroys the lab objects when the player clears its course objects.
        /// </summary>
        private static void AttachLuaRuntime()
        {
            if (luaRuntimeAttached)
            {
                return;
            }
            luaRuntimeAttached = true;
            DependencyInjection.Container.Resolve<IVLabLuaListener>().AddListenerOnEquipCreated((guid, typeId, luaData) =>
                AgentSystem.AgentSystem.singleton.manager.Register(guid, Singleton<LabObjectManager>.Instance.GetLabObjGoByID(guid)));
            var labSceneMgr = DependencyInjection.Container.Resolve<ILabSceneMgr>();
            labSceneMgr.AddListenerOnDestroyAllLabObject(labSceneMgr.DestroyAllLabObject);
        }

        /// <summary>
        /// Runs frames, paced like a real frame loop so worker threads can finish, until the condition holds;
        /// false when the frame cap is reached first.
        /// </summary>
        public static bool RunFramesUntil(Func<bool> condition, int maxFrames = 2000)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition())
                {
                    return true;
                }
                Engine.RunFrame();
                Thread.Sleep(5);
            }
            return condition();
        }

        /// <summary> Packs an unpacked courseware folder into {dstDir}/{folder name}.lab. </summary>
        public static string PackLab(string labFolder, string dstDir)
        {
            Directory.CreateDirectory(dstDir);
            var labPath = Path.Combine(dstDir, Path.GetFileName(labFolder.TrimEnd('/', '\\')) + ".lab");
            if (File.Exists(labPath))
            {
                File.Delete(labPath);
            }
            ZipFile.CreateFromDirectory(labFolder, labPath);
            return labPath;
        }

        public static string SampleFolder
        {
            get { return Directory.GetDirectories(Path.Combine(AppContext.BaseDirectory, "Sample"))[0]; }
        }
    }
}

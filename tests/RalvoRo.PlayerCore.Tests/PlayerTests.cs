// The obsolete OpenPlayer/ClosePlayer and SceneInitializer are jobs under test.
#pragma warning disable CS0612

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using LitJson;
using PlayerHost;
using RalvoRo.LabEvent;
using RalvoRo.LabFramework;
using RalvoRo.PlayerCore.Courseware;
using RalvoRo.PlayerCore.Player;
using UnityEngine;
using VLabResource;
using Xunit;

namespace RalvoRo.PlayerCore.Tests
{
    /// <summary>
    /// The application's scene initializer, registered the way the application registers it (the host's part for
    /// SceneInitializer).
    /// </summary>
    [Autofac.Register(Singleton = true)]
    internal class TestPlayerInitializer : IPlayerInitializer
    {
        /// <summary>
        /// Each callback appends "initialize" or "enter" with the root's name. The class is
        /// registered as a singleton, so calls from every test collect in this one list until it is
        /// cleared.
        /// </summary>
        public readonly List<string> Calls = new List<string>();

        public void OnInitialize(GameObject sceneRoot)
        {
            Calls.Add("initialize " + sceneRoot.name);
        }

        public void OnEnter(GameObject sceneRoot)
        {
            Calls.Add("enter " + sceneRoot.name);
        }
    }

    /// <summary>
    /// The class is itself an IMsgReceiver so it can register on MsgBus channels as the key object
    /// in the destroy test.
    /// </summary>
    public class PlayerTests : IMsgReceiver
    {

        /// <summary> The sample's equipment objects and their slave, in the order of the file. </summary>
        private static readonly string[] FileGuids =
        {
            Sample.Battery, Sample.Switch, Sample.Bulb, Sample.LampHolder, Sample.Beaker,
        };

        /// <summary>
        /// Events of one successful open as Record formats them; progress is written with the
        /// invariant culture, so it reads "0.25", never "0,25".
        /// </summary>
        private static readonly string[] OpenEvents =
        {
            "begin SimpleCircuit", "progress SimpleCircuit 0.25", "progress SimpleCircuit 0.5", "parsed SimpleCircuit",
            "progress SimpleCircuit 1", "success SimpleCircuit",
        };

        [Fact]
        public void EnterPlayerPutsTheTablePlatformAndTheCameraAssistInPlace()
        {
            var entered = new List<bool>();
            EventHandler<EnterPlayerEventArgs> onEnter = (s, e) => entered.Add(e.IsSuccess);
            // Unsubscribed in finally so that EnterPlayer calls in other tests do not add to this
            // list.
            TestLab.Player.EnterPlayerHandler += onEnter;
            try
            {
                TestLab.EnterPlayer();
            }
            finally
            {
                TestLab.Player.EnterPlayerHandler -= onEnter;
            }

            // Exactly one notice, and it reports success.
            Assert.Equal(new[] { true }, entered);
            Assert.True(TestLab.Player.IsWorking);
            var sceneMgr = TestLab.Resolve<ISceneManager>();
            Assert.Same(TestLab.Scene.EquipRoot, sceneMgr.EquipRoot);
            Assert.Equal(0.8f, sceneMgr.TableHeight);
            var table = sceneMgr.TablePlatform;
            Assert.Equal("[TablePlatform]", table.name);
            Assert.True(table.position == PlayerScene.DefaultTableCenter);
            Assert.True(table.sizeDelta == PlayerScene.DefaultTableSize);
            // The platform is turned -90 degrees about X.
            Assert.True(table.rotation == Quaternion.Euler(-90, 0, 0));

            // Entering the player adds LabFreeCameraAssist to the free camera, wired to both
            // cameras and to a watch point that is a child of the free camera.
            var assist = TestLab.Scene.FreeModeCamera.GetComponent<LabFreeCameraAssist>();
            Assert.NotNull(assist);
            Assert.Same(TestLab.Scene.FreeModeCamera, assist.controlCamera);
            Assert.Same(TestLab.Scene.LModeCamera, assist.fovCamera);
            Assert.Equal("DefalutWatchPosition", assist.defaultWatchTrans.name);
            Assert.Same(TestLab.Scene.FreeModeCamera.transform, assist.defaultWatchTrans.parent);
        }

        [Fact]
        public void EnterPlayerRefusesANonPositiveTableSizeOrANullRoot()
        {
            TestLab.EnterPlayer();
            var player = TestLab.Player;
            var entered = new List<bool>();
            EventHandler<EnterPlayerEventArgs> onEnter = (s, e) => entered.Add(e.IsSuccess);
            player.EnterPlayerHandler += onEnter;
            try
            {
                var center = PlayerScene.DefaultTableCenter;
                // a play model outside TD..ED falls back to TD, with its table platform
                var sceneMgr = TestLab.Resolve<ISceneManager>();
                var table = sceneMgr.TablePlatform;
                // An out-of-range model (9) and a negative custom play type are corrected rather
                // than refused: the player ends in TD with type 0, a new table platform and a
                // success notice.
                player.EnterPlayer((PlayModel)9, -3, center, PlayerScene.DefaultTableSize, TestLab.Scene.EquipRoot);
                Assert.Equal(PlayModel.TD, player.CurPlayModel);
                Assert.Equal(0, player.CustomPlayType);
                Assert.NotSame(table, sceneMgr.TablePlatform);
                Assert.Equal(new[] { true }, entered);
                // Cleared so that only the three refusals below are counted.
                entered.Clear();

                // Each of these must fail: zero width, then negative depth, then a null equipment
                // root, each giving one false notice.
                player.EnterPlayer(PlayModel.TD, 0, center, new Vector2(0, 0.9f), TestLab.Scene.EquipRoot);
                player.EnterPlayer(PlayModel.TD, 0, center, new Vector2(1.6f, -0.5f), TestLab.Scene.EquipRoot);
                player.EnterPlayer(PlayModel.TD, 0, center, PlayerScene.DefaultTableSize, null);
            }
            finally
            {
                player.EnterPlayerHandler -= onEnter;
            }

            Assert.Equal(new[] { false, false, false }, entered);
            // A refused entry leaves the player not working, even though it was working before.
            Assert.False(player.IsWorking);
        }

        [Fact]
        public void OpenCoursewareReportsItsStepsInOrderAndBuildsTheSceneOfTheFile()
        {
            TestLab.EnterPlayer();
            var player = TestLab.Player;
            var events = new List<string>();
            var heard = new List<string>();
            var lua = TestLab.Resolve<IVLabLuaListener>();
            Action<string, string, string> onCreated = (guid, typeId, luaData) => heard.Add(guid);
            Action onAllLoaded = () => heard.Add("all loaded");
            lua.AddListenerOnEquipCreated(onCreated);
            lua.AddListenerOnAllEquipLoaded(onAllLoaded);
            // Record subscribes the nine open/close handlers; Unrecord in finally removes them so
            // later tests are not recorded.
            var handlers = Record(player, events);
            CourseModel model;
            try
            {
                model = TestLab.Open(TestLab.PackSample());
            }
            finally
            {
                Unrecord(handlers);
                lua.RemoveListenerOnEquipCreated(onCreated);
                lua.RemoveListenerOnAllEquipLoaded(onAllLoaded);
            }

            // The six open events arrive in order, with parsed between progress 0.5 and progress
            // 1.
            Assert.Equal(OpenEvents, events);
            var expected = AllEquipData(model);
            Assert.Equal(FileGuids, expected.Select(d => d.GUID));
            // The Lua side is told of each object in file order, slave included, and then once
            // that everything is loaded.
            Assert.Equal(FileGuids.Concat(new[] { "all loaded" }), heard);
            // Five children: every object in FileGuids, slave included, sits directly under
            // EquipRoot.
            Assert.Equal(5, TestLab.Scene.EquipRoot.childCount);
            foreach (var data in expected)
            {
                var go = LabObjectManager.Instance.GetLabObjGoByID(data.GUID);
                Assert.Same(TestLab.Scene.EquipRoot, go.transform.parent);
                Assert.True(go.activeSelf, data.EquipCode);
                // Each object's world position and rotation must equal its data; the battery's
                // values are spelled out below as an example.
                Assert.True(go.transform.position == data.Position, data.EquipCode);
                Assert.True(go.transform.rotation == data.LocalRotation, data.EquipCode);
            }
            var battery = LabObjectManager.Instance.GetLabObjGoByID(Sample.Battery).transform;
            Assert.True(battery.position == new Vector3(-0.3f, 0.8f, 0.1f));
            Assert.True(battery.rotation == Quaternion.Euler(0, 30, 0));

            var camera = TestLab.Scene.FreeModeCamera;
            Assert.True(camera.transform.position == new Vector3(0, 1.6f, -1.1f));
            Assert.True(camera.transform.rotation == Quaternion.Euler(35, 0, 0));
            Assert.Equal(45f, camera.fieldOfView);
        }

        [Fact]
        public void OpenCoursewareFailsWhenNotWorkingOnAnEmptyPathAndOnAFileThatDoesNotUnzip()
        {
            var player = TestLab.Player;
            var events = new List<string>();
            // Leaving the player first means the first open fails for not working.
            TestLab.ExitPlayer();
            var handlers = Record(player, events);
            try
            {
                // This open fails before any begin event, and its failure carries an empty lab
                // name, hence the double space.
                player.OpenCourseware(TestLab.PackSample());
                TestLab.EnterPlayer();
                // An empty path still fires begin, with an empty name, before failing.
                player.OpenCourseware("");
                var broken = Path.Combine(TestLab.NewTempDir(), "Broken.lab");
                File.WriteAllText(broken, "not a zip file");
                // A file that is not a zip fails at unzip; the lab name is the file name without
                // its extension.
                player.OpenCourseware(broken);
                // Failures may arrive after the call, so the test waits for five events, then runs
                // five more frames so that any extra event would break the exact comparison below.
                Assert.True(TestLab.Until(() => events.Count == 5), string.Join(" | ", events));
                TestLab.Frames(5);
            }
            finally
            {
                Unrecord(handlers);
            }

            Assert.Equal(new[]
            {
                "failure  courseware player is not working.",
                "begin ", "failure  lab file path is null or empty.",
                "begin Broken", "failure Broken unzip lab file failed.",
            }, events);
        }

        [Fact]
        public void ReopenRebuildAndBuildConstructTheSceneAgainFromTheModel()
        {
            var model = TestLab.OpenSample();
            var player = TestLab.Player;
            var guids = AllEquipData(model).Select(d => d.GUID).ToList();
            var heard = new List<string>();
            var events = new List<string>();
            var lua = TestLab.Resolve<IVLabLuaListener>();
            Action<string, string, string> onCreated = (guid, typeId, luaData) => heard.Add(guid);
            lua.AddListenerOnEquipCreated(onCreated);
            var handlers = Record(player, events);
            try
            {
                var before = guids.Select(g => LabObjectManager.Instance.GetLabObjGoByID(g)).ToList();
                // Reopen replays the whole open sequence and creates new objects: none of the
                // reopened GameObjects is among those from before.
                player.ReopenCourseware();
                Assert.True(TestLab.Until(() => events.Count == OpenEvents.Length));
                Assert.Equal(OpenEvents, events);
                Assert.Equal(guids, heard);
                Assert.Equal(guids.Count, TestLab.Scene.EquipRoot.childCount);
                var reopened = guids.Select(g => LabObjectManager.Instance.GetLabObjGoByID(g)).ToList();
                Assert.All(reopened, go => Assert.DoesNotContain(go, before));
                Assert.True(reopened[0].transform.position == new Vector3(-0.3f, 0.8f, 0.1f));

                heard.Clear();
                bool? rebuilt = null;
                // Rebuild reports only through its callback, while heard shows every object
                // created again in file order.
                player.RebuildCourseware(ok => rebuilt = ok);
                Assert.True(TestLab.Until(() => rebuilt.HasValue));
                Assert.True(rebuilt.Value);
                Assert.Equal(guids, heard);
                // One frame passes before counting, because Unity removes destroyed objects at the
                // end of the frame; after that the count matches the objects again.
                TestLab.Frames(1);
                Assert.Equal(guids.Count, TestLab.Scene.EquipRoot.childCount);
                var rebuiltGos = guids.Select(g => LabObjectManager.Instance.GetLabObjGoByID(g)).ToList();
                Assert.All(rebuiltGos, go => Assert.DoesNotContain(go, reopened));

                heard.Clear();
                int children = TestLab.Scene.EquipRoot.childCount;
                bool? built = null;
                // Build adds a full set without removing the existing one, so the child count
                // grows by the number of objects.
                player.BuildCoursewareAsync(ok => built = ok);
                Assert.True(TestLab.Until(() => built.HasValue));
                Assert.True(built.Value);
                Assert.Equal(guids, heard);
                Assert.Equal(children + guids.Count, TestLab.Scene.EquipRoot.childCount);
            }
            finally
            {
                Unrecord(handlers);
                lua.RemoveListenerOnEquipCreated(onCreated);
            }
        }

        [Fact]
        public void ReopenRebuildBuildAndCloseRefuseWhenNothingIsLoaded()
        {
            TestLab.EnterPlayer();
            var player = TestLab.Player;
            // A freshly created courseware has no lab file behind it, so every call below is
            // refused.
            player.CourseMgr.CreateCourseware();
            var events = new List<string>();
            var handlers = Record(player, events);
            var results = new List<bool>();
            try
            {
                // Reopen reports begin and failure with an empty name. Rebuild and Build answer
                // false through their callbacks and fire no events. Close fires its own begin and
                // failure.
                player.ReopenCourseware();
                player.RebuildCourseware(ok => results.Add(ok));
                player.BuildCoursewareAsync(ok => results.Add(ok));
                player.CloseCourseware();
                // Five frames let late events arrive before the exact comparison.
                TestLab.Frames(5);
            }
            finally
            {
                Unrecord(handlers);
            }

            Assert.Equal(new[] { false, false }, results);
            Assert.Equal(new[]
            {
                "begin ", "failure  there is no lab file loaded.",
                "close begin ", "close failure  there is no lab file loaded.",
            }, events);
        }

        [Fact]
        public void CloseCoursewareTellsTheDestroyListenersAndClearsTheRegistriesAndTheModel()
        {
            var model = TestLab.OpenSample();
            var player = TestLab.Player;
            var guids = AllEquipData(model).Select(d => d.GUID).ToList();
            // Each guid is announced with an entity id so the close can be seen emptying the id
            // map as well.
            for (int i = 0; i < guids.Count; i++)
            {
                VLabMsgUtil.SendMsgByChannel(MsgChannel.Outside, "Create", new LabObjectId { entityID = "entity" + i, guid = guids[i] });
            }
            var told = new List<string>();
            OnDestroyLabObject onDestroy = ids => { told.AddRange(ids); return ids; };
            // The all-objects listener records "all" and returns an empty array.
            OnDestroyAllLabObject onDestroyAll = () => { told.Add("all"); return new string[0]; };
            var sceneMgr = TestLab.Resolve<ILabSceneMgr>();
            sceneMgr.AddListenerOnDestroyLabObject(onDestroy);
            sceneMgr.AddListenerOnDestroyAllLabObject(onDestroyAll);
            var events = new List<string>();
            var handlers = Record(player, events);
            try
            {
                player.CloseCourseware();
            }
            finally
            {
                Unrecord(handlers);
                sceneMgr.RemoveListenerOnDestroyLabObject(onDestroy);
                sceneMgr.RemoveListenerOnDestroyAllLabObject(onDestroyAll);
            }

            // Close reports progress 0.5 and 1 between its begin and success.
            Assert.Equal(new[] { "close begin SimpleCircuit", "close progress SimpleCircuit 0.5", "close progress SimpleCircuit 1", "close success SimpleCircuit" }, events);
            // The single-object notices cover every guid, in any order, and the all-objects notice
            // comes last: guids plus one entries in total.
            Assert.Equal(guids.OrderBy(g => g), told.Take(guids.Count).OrderBy(g => g));
            Assert.Equal("all", told.Last());
            Assert.Equal(guids.Count + 1, told.Count);
            Assert.Empty(LabObjectManager.Instance.GetAllKeys());
            Assert.Empty(LabObjectIdManager.Instance.GetAllGuids());
            Assert.Null(LabObjectIdManager.Instance.GetGuid("entity0"));
            Assert.Empty(EquipObjects(player.CourseMgr.CourseModel));
        }

        [Fact]
        public void ExitPlayerStopsThePlayerAndResetsTheSceneAndTheCourseware()
        {
            TestLab.OpenSample();
            var player = TestLab.Player;
            // References are kept so their destruction can be checked after exit.
            var freeCamera = TestLab.Scene.FreeModeCamera;
            var rig = freeCamera.transform.parent.gameObject;
            var exited = new List<bool>();
            EventHandler<ExitPlayerEventArgs> onExit = (s, e) => exited.Add(e.IsSuccess);
            player.ExitPlayerHandler += onExit;
            try
            {
                player.ExitPlayer();
            }
            finally
            {
                player.ExitPlayerHandler -= onExit;
            }
            // Destroyed GameObjects compare equal to null only after the frame ends, hence one
            // frame first.
            TestLab.Frames(1);
            Assert.True(freeCamera == null && rig == null);

            Assert.Equal(new[] { true }, exited);
            Assert.False(player.IsWorking);
            var sceneMgr = TestLab.Resolve<ISceneManager>();
            Assert.Null(sceneMgr.EquipRoot);
            Assert.Null(sceneMgr.TablePlatform);
            // Exit resets the table size to zero and removes both cameras from the camera manager.
            Assert.True(sceneMgr.TableSize == Vector2.zero);
            Assert.Null(LabCameraMgr.Instance.GetCamera(LabCameraType.FreeModeCamera));
            Assert.Null(LabCameraMgr.Instance.GetCamera(LabCameraType.LModeCamera));
            Assert.Empty(LabObjectManager.Instance.GetAllKeys());
            Assert.Empty(EquipObjects(player.CourseMgr.CourseModel));
        }

        [Fact]
        public void ObsoleteOpenPlayerFailsWithoutTheSceneBundleAndClosePlayerStopsThePlayer()
        {
            TestLab.OpenSample();
            var player = TestLab.Player;
            var events = new List<string>();
            EventHandler<ClosePlayerSuccessEventArgs> onCloseSuccess = (s, e) => events.Add("close success");
            EventHandler<ExitPlayerEventArgs> onExit = (s, e) => events.Add("exit " + e.IsSuccess);
            EventHandler<OpenPlayerBeginEventArgs> onOpenBegin = (s, e) => events.Add("open begin");
            EventHandler<OpenPlayerFailureEventArgs> onOpenFailure = (s, e) => events.Add("open failure " + e.ErrorMessage);
            EventHandler<EnterPlayerEventArgs> onEnter = (s, e) => events.Add("enter " + e.IsSuccess);
            player.ClosePlayerSuccessHandler += onCloseSuccess;
            player.ExitPlayerHandler += onExit;
            player.OpenPlayerBeginHandler += onOpenBegin;
            player.OpenPlayerFailureHandler += onOpenFailure;
            player.EnterPlayerHandler += onEnter;
            try
            {
                // ClosePlayer finishes within the call: right after it, the player has stopped,
                // the free camera is gone and no objects are registered, with exit reported before
                // the final close success.
                player.ClosePlayer();
                Assert.False(player.IsWorking);
                Assert.Null(LabCameraMgr.Instance.GetCamera(LabCameraType.FreeModeCamera));
                Assert.Empty(LabObjectManager.Instance.GetAllKeys());
                Assert.Contains("exit True", events);
                Assert.Equal("close success", events.Last());

                events.Clear();
                // OpenPlayer cannot load the scene bundle from streaming assets; the test waits
                // for begin, failure and the false enter notice.
                player.OpenPlayer(PlayModel.TD, 0);
                Assert.True(TestLab.Until(() => events.Count >= 3));
            }
            finally
            {
                player.ClosePlayerSuccessHandler -= onCloseSuccess;
                player.ExitPlayerHandler -= onExit;
                player.OpenPlayerBeginHandler -= onOpenBegin;
                player.OpenPlayerFailureHandler -= onOpenFailure;
                player.EnterPlayerHandler -= onEnter;
            }

            var bundlePath = Application.streamingAssetsPath + "/AssetBundles/scene/playerscene.ab";
            Assert.Equal(new[] { "open begin", "open failure can not load assetbundle from " + bundlePath, "enter False" }, events);
            Assert.False(player.IsWorking);
        }

        [Fact]
        public void CreateEquipmentPlacesTheObjectFromItsDataAndTellsTheListeners()
        {
            TestLab.OpenSample();
            var sceneMgr = TestLab.Resolve<ILabSceneMgr>();
            var heard = new List<string>();
            var lua = TestLab.Resolve<IVLabLuaListener>();
            Action<string, string, string> onCreated = (guid, typeId, luaData) => heard.Add(guid + " " + typeId);
            lua.AddListenerOnEquipCreated(onCreated);
            var created = new List<GameObject>();
            string extJson = null;
            try
            {
                // LuaData puts each object at (x, 0.8, z) turned about Y; the callback receives
                // the new GameObject.
                sceneMgr.CreateEquipment("new-battery", "DryBattery", LuaData(0.1f, 0.2f, 90), "", (guid, go) => created.Add(go));
                sceneMgr.CreateEquipmentWithAgentType("new-switch", "Switch", 102, LuaData(-0.2f, 0.3f, 0), "SwitchAgent", (guid, go) => created.Add(go));
                sceneMgr.CreateEquipmentWithExtData("new-beaker", "Beaker", 104, "{\"Capacity\":500}", (guid, go, json) =>
                {
                    created.Add(go);
                    extJson = json;
                });
            }
            finally
            {
                lua.RemoveListenerOnEquipCreated(onCreated);
            }

            // The Lua listener hears each guid with its type id, in creation order.
            Assert.Equal(new[] { "new-battery 101", "new-switch 102", "new-beaker 104" }, heard);
            Assert.Equal(3, created.Count);
            // Each GameObject maps back to its guid through its instance id.
            Assert.Equal(new[] { "new-battery", "new-switch", "new-beaker" }, created.Select(go => LabObjectManager.Instance.GetLabObjGuidByInstanceId(go.GetInstanceID())));
            Assert.True(created[0].transform.position == new Vector3(0.1f, 0.8f, 0.2f));
            Assert.True(created[0].transform.rotation == Quaternion.Euler(0, 90, 0));
            Assert.Equal("new-battery", (string)LabObjectManager.Instance.GetLabObjJsonDataByID("new-battery")["GUID"]);
            Assert.True(created[1].transform.position == new Vector3(-0.2f, 0.8f, 0.3f));

            // The ext-data callback gets the object's JSON, with the ext string under
            // LuaData.ExtData and NumberText "B2".
            var beakerJson = JsonMapper.ToObject(extJson);
            Assert.Equal("new-beaker", (string)beakerJson["GUID"]);
            Assert.Equal("{\"Capacity\":500}", (string)beakerJson["LuaData"]["ExtData"]);
            Assert.Equal("B2", (string)beakerJson["NumberText"]);
            // The new beaker joins the course model as an EquipDynamic object carrying its code.
            var beakerObject = TestLab.Player.CourseMgr.CourseModel.CurScene.EquipObjectList.GetEquipObject("new-beaker");
            Assert.Equal(EquipObjectType.EquipDynamic, beakerObject.EquipObjectType);
            Assert.Equal("Beaker", beakerObject.EquipCode);
        }

        [Fact]
        public void CreateEquipmentByCodeLoadsOrHandsOffAndCreateSlaveEquipmentJoinsTheMastersGroup()
        {
            var model = TestLab.OpenSample();
            var sceneMgr = TestLab.Resolve<ILabSceneMgr>();

            GameObject loaded = null;
            // The async load calls back with a GameObject named by the code, under EquipRoot at
            // local zero.
            sceneMgr.CreateEquipmentByCodeAsync("SmallBulb", go => loaded = go);
            Assert.True(TestLab.Until(() => loaded != null));
            Assert.Equal("SmallBulb", loaded.name);
            Assert.Same(TestLab.Scene.EquipRoot, loaded.transform.parent);
            Assert.True(loaded.transform.localPosition == Vector3.zero);

            var handedOff = new List<string>();
            // While an OnCreateEquipment listener is registered, CreateEquipmentByCode passes the
            // request to it and returns the listener's guid, and no object appears in the scene.
            OnCreateEquipment onCreate = (guid, code, typeId, luaData, labGuid) =>
            {
                handedOff.Add(string.Join(" ", guid, code, typeId, labGuid, (string)luaData["NumberText"], (bool)luaData["isDisplay"]));
                return guid;
            };
            sceneMgr.AddListenerOnCreateEquipment(onCreate);
            string handedGuid;
            try
            {
                // Given only NumberName "E", the data reaches the listener with NumberText "E2",
                // the same number CalcualteNumber("E") gives for the sample.
                handedGuid = sceneMgr.CreateEquipmentByCode("hand-off", "DryBattery", 101, JsonMapper.ToObject("{\"NumberName\":\"E\"}"), "lab-1", true);
            }
            finally
            {
                sceneMgr.RemoveListenerOnCreateEquipment(onCreate);
            }
            Assert.Equal("hand-off", handedGuid);
            Assert.Equal(new[] { "hand-off DryBattery 101 lab-1 E2 True" }, handedOff);
            Assert.Null(LabObjectManager.Instance.GetLabObjGoByID("hand-off"));

            string slaveGuid = null;
            GameObject slaveGo = null;
            string slaveJson = null;
            // The slave of the bulb is created, registered, given CompositeId "1" and appended to
            // the bulb's slaves after the lamp holder.
            sceneMgr.CreateSlaveEquipment(Sample.Bulb, "LampHolder", 201, "{\"SlaveType\":0,\"SlaveDelStrategy\":0,\"DelStrategy\":1}", (guid, go, json) =>
            {
                slaveGuid = guid;
                slaveGo = go;
                slaveJson = json;
            });
            Assert.NotNull(slaveGuid);
            Assert.Same(slaveGo, LabObjectManager.Instance.GetLabObjGoByID(slaveGuid));
            Assert.Equal("1", (string)JsonMapper.ToObject(slaveJson)["LuaData"]["CompositeId"]);
            var bulb = model.CurScene.EquipObjectList.GetEquipObject(Sample.Bulb);
            Assert.Equal(new[] { Sample.LampHolder, slaveGuid }, bulb.GetAllSlaves().Select(s => s.GUID));
        }

        [Fact]
        public void CreatingEquipmentRefusesAnEmptyOrUnknownCode()
        {
            TestLab.OpenSample();
            var sceneMgr = TestLab.Resolve<ILabSceneMgr>();
            var scene = TestLab.Player.CourseMgr.CourseModel.CurScene;
            // Counts are taken first so the test can show that the refused calls leave nothing
            // behind.
            int keys = LabObjectManager.Instance.GetAllKeys().Count;
            int objects = scene.EquipObjectList.GetAllEquipObjects().Count();
            int slaves = scene.EquipObjectList.GetEquipObject(Sample.Bulb).GetAllSlaves().Count;
            int calls = 0;
            var asyncResults = new List<GameObject>();
            OnCreateEquipment onCreate = (guid, code, typeId, luaData, labGuid) => { calls++; return guid; };
            sceneMgr.AddListenerOnCreateEquipment(onCreate);
            try
            {
                // Each creation path is tried with an empty and then an unknown code; no
                // synchronous callback and no create listener may run.
                foreach (var code in new[] { "", "NoSuchEquipment" })
                {
                    sceneMgr.CreateEquipment("refused", code, LuaData(0, 0, 0), "", (guid, go) => calls++);
                    sceneMgr.CreateEquipmentWithAgentType("refused", code, 101, LuaData(0, 0, 0), "", (guid, go) => calls++);
                    sceneMgr.CreateEquipmentWithExtData("refused", code, 101, "{}", (guid, go, json) => calls++);
                    sceneMgr.CreateSlaveEquipment(Sample.Bulb, code, 201, "{}", (guid, go, json) => calls++);
                    // The async path does call back, once per code, with null.
                    sceneMgr.CreateEquipmentByCodeAsync(code, go => asyncResults.Add(go));
                }
                // A known code with null Lua data returns an empty guid.
                Assert.Equal("", sceneMgr.CreateEquipmentByCode("refused", "DryBattery", 101, null, "", true));
            }
            finally
            {
                sceneMgr.RemoveListenerOnCreateEquipment(onCreate);
            }

            Assert.Equal(0, calls);
            Assert.Equal(new GameObject[] { null, null }, asyncResults);
            Assert.Equal(keys, LabObjectManager.Instance.GetAllKeys().Count);
            Assert.Equal(objects, scene.EquipObjectList.GetAllEquipObjects().Count());
            Assert.Equal(slaves, scene.EquipObjectList.GetEquipObject(Sample.Bulb).GetAllSlaves().Count);
        }

        [Fact]
        public void DestroyLabObjectsRemovesThemFromTheSceneTheRegistryAndTheAgents()
        {
            var model = TestLab.OpenSample();
            var sceneMgr = TestLab.Resolve<ILabSceneMgr>();
            var messages = new List<string>();
            // The test instance itself is the receiver key and is unregistered in finally.
            MsgBus.GetChannel(MsgChannel.LevelLeft).Register(this, "DeleteLabObj", (name, content) => messages.Add(name + " " + string.Join(",", (string[])content)));
            MsgBus.GetChannel(MsgChannel.UI).Register(this, "ResetLabObject", (name, content) => messages.Add(name));
            try
            {
                var battery = LabObjectManager.Instance.GetLabObjGoByID(Sample.Battery);
                Assert.Same(battery, sceneMgr.GetObjectByGuid(Sample.Battery));
                Assert.Null(sceneMgr.GetObjectByGuid("unknown"));

                // DestroyLabObject returns the guids it destroyed; a null list returns an empty
                // result.
                Assert.Equal(new[] { Sample.Battery }, sceneMgr.DestroyLabObject(new[] { Sample.Battery }));
                Assert.Empty(sceneMgr.DestroyLabObject(null));
                // One frame so the destroyed battery compares equal to null.
                TestLab.Frames(1);
                Assert.True(battery == null);
                Assert.Null(LabObjectManager.Instance.GetLabObjGoByID(Sample.Battery));
                Assert.Null(sceneMgr.GetObjectByGuid(Sample.Battery));

                var rest = AllEquipData(model).Select(d => d.GUID).Where(g => g != Sample.Battery).ToList();
                var restGos = rest.Select(g => LabObjectManager.Instance.GetLabObjGoByID(g)).ToList();
                // DestroyAllLabObject returns the remaining guids, and a second call finds none.
                Assert.Equal(rest.OrderBy(g => g), sceneMgr.DestroyAllLabObject().OrderBy(g => g));
                Assert.Empty(sceneMgr.DestroyAllLabObject());
                TestLab.Frames(1);
                Assert.All(restGos, go => Assert.True(go == null));
                Assert.Empty(LabObjectManager.Instance.GetAllKeys());
            }
            finally
            {
                MsgBus.GetChannel(MsgChannel.LevelLeft).UnRegister(this, "DeleteLabObj");
                MsgBus.GetChannel(MsgChannel.UI).UnRegister(this, "ResetLabObject");
            }

            // Only the single destroy sends DeleteLabObj with its guid list, and ResetLabObject
            // arrives exactly once across all the destroy calls.
            Assert.Equal(new[] { "DeleteLabObj " + Sample.Battery, "ResetLabObject" }, messages);
        }

        [Fact]
        public void LabObjectManagerFindsTheSceneObjectsAndTheNumberManagerFillsTheGaps()
        {
            TestLab.OpenSample();
            var objects = LabObjectManager.Instance;
            var bulb = objects.GetLabObjGoByID(Sample.Bulb);
            Assert.Equal(Sample.Bulb, objects.GetLabObjGuidByInstanceId(bulb.GetInstanceID()));
            // An instance id of -1 matches no object and gives an empty string, not null.
            Assert.Equal("", objects.GetLabObjGuidByInstanceId(-1));
            Assert.Equal(103, objects.GetLabObjectType(Sample.Bulb));
            Assert.Equal("烧杯", (string)objects.GetJsonData(104)["ObjName"]);
            // GetJsonData looks up by type id; an unknown type gives null.
            Assert.Null(objects.GetJsonData(999));
            // Five objects with no argument, four when passing false.
            Assert.Equal(5, objects.GetLabObjectCount());
            Assert.Equal(4, objects.GetLabObjectCount(false));
            // Unknown guids are skipped, so only the bulb comes back.
            Assert.Equal(new[] { Sample.Bulb }, objects.GetLabObjGos(new List<string> { Sample.Bulb, "unknown" }).Keys);
            Assert.Single(objects.GetAllJsonDatas("E"));
            Assert.Equal(2, objects.FindJsonDatas(x => x["LuaData"].ContainsKey("CompositeId")).Count);

            // One object holds an E number, as GetAllJsonDatas("E") shows, and none holds a Q
            // number, giving E2 and Q1.
            Assert.Equal("E2", LabObjectNumberManager.CalcualteNumber("E"));
            Assert.Equal("Q1", LabObjectNumberManager.CalcualteNumber("Q"));
            var luaData = LuaData(0, 0, 0);
            luaData["LabObjectType"] = 101;
            luaData["NumberName"] = "E";
            luaData["NumberText"] = "E3";
            luaData["ObjName"] = "干电池1";
            TestLab.Resolve<ILabSceneMgr>().CreateEquipment("third-battery", "DryBattery", luaData, "", null);
            // After E3 is added the answer stays E2: the smallest free number is used, not one
            // past the largest.
            Assert.Equal("E2", LabObjectNumberManager.CalcualteNumber("E"));
            Assert.Equal(1, objects.GetEquipSerailNum(Sample.Battery));
            Assert.Equal(2, objects.GetEquipSerailNum("third-battery"));
            Assert.Equal("干电池2", LabObjectNumberManager.CalcualteObjectNumber("干电池", "101"));
            // Duplicates count once: {1, 1, 2} takes 1 and 2, so 3 is next.
            Assert.Equal(3, LabObjectNumberManager.GetNewNumberImpl(new List<int> { 1, 1, 2 }));

            var fresh = new GameObject("fresh");
            var added = new GameObject("added");
            // Replacing the bulb's entry destroys the old bulb object at once and maps the guid to
            // fresh, while a new guid is simply added.
            objects.AddLabObjStructs(new Dictionary<string, LabObjectStruct>
            {
                { Sample.Bulb, new LabObjectStruct(fresh, null, 1) }, { "added", new LabObjectStruct(added, null, 1) },
            });
            Assert.True(bulb == null && fresh != null);
            Assert.Same(fresh, objects.GetLabObjGoByID(Sample.Bulb));
            Assert.Same(added, objects.GetLabObjGoByID("added"));
            // A null GameObject is accepted without an exception; HideAll then deactivates the
            // added object.
            objects.AddLabObj("gone", null);
            objects.HideAll();
            Assert.False(added.activeSelf);
        }

        [Fact]
        public void AVRBuildWithoutEquipmentAndALoadWithoutAPrefabCallBackOnce()
        {
            var model = TestLab.OpenSample();
            // Removing every equipment object leaves nothing to build.
            EquipObjects(model).ForEach(e => model.CurScene.EquipObjectList.RemoveEquipObject(e.GUID));
            var player = TestLab.Player;
            player.EnterPlayer(PlayModel.VR, 0, PlayerScene.DefaultTableCenter, PlayerScene.DefaultTableSize, TestLab.Scene.EquipRoot);
            var built = new List<bool>();
            player.BuildCoursewareAsync(built.Add);
            // After three frames the callback has run exactly once, with true.
            TestLab.Frames(3);
            Assert.Equal(new[] { true }, built);

            var loaded = new List<GameObject>();
            // A load with a null prefab calls back once, with null.
            EquipmentLoader.InstantiateGameObject("Missing", null, TestLab.Scene.EquipRoot, loaded.Add);
            Assert.Equal(new GameObject[] { null }, loaded);
        }

        [Fact]
        public void AddElementAgentHandsTheAgentFilesOfAnEquipmentAComponentAndADrugToTheRuntime()
        {
            var configs = TestLab.NewTempDir();
            var resource = Path.Combine(configs, "Configs", "Resource");
            var id = Guid.NewGuid().ToString("N");
            var files = new List<string>();
            // Three packages, each with an AgentClassConfig.xml and a Lua agent file; their full
            // paths are what the runtime is expected to hold.
            foreach (var package in new[] { "Equipment/Scale", "Component/Hook", "Equipment/Flask" })
            {
                var lua = Path.Combine(resource, package, "Lua");
                Directory.CreateDirectory(lua);
                var agentName = Path.GetFileName(package) + "Agent";
                File.WriteAllText(Path.Combine(lua, "AgentClassConfig.xml"), "<Agents/>");
                File.WriteAllText(Path.Combine(lua, agentName + ".lua"), "return {}");
                files.Add(Path.GetFullPath(Path.Combine(lua, "AgentClassConfig.xml")));
                files.Add(Path.GetFullPath(Path.Combine(lua, agentName + ".lua")));
            }
            // The drug Water depends on Flask, and Flask's files can only reach the runtime
            // through adding that drug.
            File.WriteAllText(Path.Combine(resource, "ResourceCatalogue.json"),
                "{\"Equipments\":[" + Entry("Scale", 901, "Equipment/Scale", id) + "," + Entry("Flask", 902, "Equipment/Flask", id) + "]," +
                "\"Components\":[" + Entry("Hook", 903, "Component/Hook", id) + "]," +
                "\"Drugs\":[{\"Code\":\"Water\",\"DependentEquipment\":\"Flask\",\"DependentCodes\":[]}]}");

            var agenter = TestLab.Resolve<IPlayerLuaAgenter>();
            var saved = Application.streamingAssetsPath;
            // streamingAssetsPath points at the temp tree while the resource centre is queried,
            // and is restored in finally.
            Application.streamingAssetsPath = configs;
            try
            {
                var center = VLabResourceCenter.Instance;
                agenter.AddElementAgent(center.GetEquipmentByCode("Scale"));
                agenter.AddElementAgent(center.GetComponentByCode("Hook"));
                agenter.AddElementAgent(center.GetDrugByCode("Water"));
                // Scale is added a second time on purpose.
                agenter.AddElementAgent(center.GetEquipmentByCode("Scale"));
            }
            finally
            {
                Application.streamingAssetsPath = saved;
            }

            var runtime = AgentSystem.AgentSystem.singleton;
            foreach (var file in files.Where(f => f.EndsWith(".xml")))
            {
                // Assert.Single with a value checks that each config path occurs exactly once, so
                // the repeated Scale add does not register it twice.
                Assert.Single(runtime.CompConfigPaths, file);
            }
            foreach (var file in files.Where(f => f.EndsWith(".lua")))
            {
                Assert.Contains(file, runtime.AgentClassFiles);
            }
        }

        [Fact]
        public void SceneInitializerHandsTheTableToTheSceneManagerAndCallsTheApplicationsInitializer()
        {
            TestLab.ExitPlayer();
            // With the singleton registration this is the instance the scene initializer will
            // call, so its list is cleared first.
            var initializer = (TestPlayerInitializer)TestLab.Resolve<IPlayerInitializer>();
            initializer.Calls.Clear();
            var root = new GameObject("LabScene");
            // The root starts inactive so the component added below does not start up before its
            // private fields are set.
            root.SetActive(false);
            try
            {
                var table = Child(root, "Table", new Vector3(0, 0.75f, 0.1f));
                var fields = new Dictionary<string, Transform>
                {
                    { "table", table },
                    { "tableLeft", Child(root, "TableLeft", new Vector3(-0.8f, 0.75f, 0.55f)) },
                    { "tableRight", Child(root, "TableRight", new Vector3(0.8f, 0.75f, -0.35f)) },
                    { "equipRoot", Child(root, "EquipRoot", new Vector3(0, 0.75f, 0.1f)) },
                };
                var component = root.AddComponent<SceneInitializer>();
                foreach (var field in fields)
                {
                    // The fields are non-public instance fields, filled by reflection using their
                    // declared names.
                    typeof(SceneInitializer).GetField(field.Key, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(component, field.Value);
                }

                // Activating the root starts the component at once: OnInitialize is called and the
                // scene manager receives the equipment root and the table.
                root.SetActive(true);
                Assert.Equal(new[] { "initialize LabScene" }, initializer.Calls);
                var sceneMgr = TestLab.Resolve<ISceneManager>();
                Assert.Same(fields["equipRoot"], sceneMgr.EquipRoot);
                Assert.True(sceneMgr.TableCenter == table.position);
                // This matches the span of the corner children: x 0.8 - (-0.8) = 1.6 and z 0.55 -
                // (-0.35) = 0.9.
                Assert.True(sceneMgr.TableSize == new Vector2(1.6f, 0.9f));

                // OnEnter is called only after frames have passed.
                TestLab.Frames(2);
                Assert.Equal(new[] { "initialize LabScene", "enter LabScene" }, initializer.Calls);
            }
            finally
            {
                // Destroyed, then one frame, so the root does not outlive the test.
                UnityEngine.Object.Destroy(root);
                TestLab.Frames(1);
            }
        }

        [Fact]
        public void PlayerSettingsChangeWhatTheLoadBuilds()
        {
            var folder = Path.Combine(TestLab.NewTempDir(), "SettingsCircuit");
            Directory.CreateDirectory(folder);
            foreach (var file in Directory.GetFiles(PlayerScene.SampleFolder))
            {
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            }
            var labData = Path.Combine(folder, "main.ndlab");
            var text = File.ReadAllText(labData);
            // The name sits inside escaped JSON in main.ndlab, hence the backslashes; the NotEqual
            // check proves the replacement found its target.
            var numbered = text.Replace(@"ObjName\"":\""干电池\"",", @"ObjName\"":\""干电池2\"",");
            Assert.NotEqual(text, numbered);
            File.WriteAllText(labData, numbered);
            var labPath = PlayerScene.PackLab(folder, TestLab.NewTempDir());

            var settings = TestLab.Player.PlayerSettings;
            // The three settings are saved and restored in finally, since the player object is
            // shared with the other tests.
            var saved = new[] { settings.IsDebugMode, settings.EnableCourseStepRule, settings.EnableCourseReprot };
            CourseModel normal;
            CourseModel debug;
            try
            {
                settings.IsDebugMode = false;
                settings.EnableCourseStepRule = true;
                settings.EnableCourseReprot = true;
                normal = Parse(labPath);
                settings.IsDebugMode = true;
                settings.EnableCourseStepRule = false;
                settings.EnableCourseReprot = false;
                debug = Parse(labPath);
            }
            finally
            {
                settings.IsDebugMode = saved[0];
                settings.EnableCourseStepRule = saved[1];
                settings.EnableCourseReprot = saved[2];
            }

            // Normal settings load two steps and one report and give the battery the name 干电池
            // despite the file. Debug settings load neither and keep 干电池2.
            Assert.Equal(2, normal.StepRule.Steps.Count);
            Assert.Single(normal.Report.Reports);
            Assert.Equal("干电池", (string)normal.CurScene.EquipObjectList.GetEquipObject(Sample.Battery).BaseJsonData["ObjName"]);
            Assert.Null(debug.StepRule);
            Assert.Null(debug.Report);
            Assert.Equal("干电池2", (string)debug.CurScene.EquipObjectList.GetEquipObject(Sample.Battery).BaseJsonData["ObjName"]);
        }

        private static CourseModel Parse(string labPath)
        {
            // ParseCourseware answers through one of two callbacks; the helper waits for either
            // one and fails on an error.
            CourseModel parsed = null;
            string error = null;
            TestLab.Player.ParseCourseware(labPath, m => parsed = m, e => error = e);
            Assert.True(TestLab.Until(() => parsed != null || error != null));
            Assert.Null(error);
            return parsed;
        }

        private static string Entry(string code, int typeId, string package, string id)
        {
            // Builds one catalogue entry whose LuaAgent is the code, then "Agent", then the id.
            return "{\"Code\":\"" + code + "\",\"TypeID\":" + typeId + ",\"UnpackPath\":\"" + package + "\",\"LuaAgent\":\""
                + code + "Agent" + id + "\",\"DependentResource\":\"" + code + "\"}";
        }

        private static Transform Child(GameObject root, string name, Vector3 position)
        {
            var child = new GameObject(name).transform;
            child.SetParent(root.transform);
            child.position = position;
            return child;
        }

        /// <summary> Lua data of an object placed at (x, table height, z) turned by yaw degrees. </summary>
        private static JsonData LuaData(float x, float z, float yaw)
        {
            // Only yaw is applied; the quaternion's four parts go into the JSON.
            var rotation = Quaternion.Euler(0, yaw, 0);
            // Doubled braces are literal braces in string.Format, and the invariant culture keeps
            // '.' as the decimal point. Example: LuaData(0.1, 0.2, 90) gives position (0.1, 0.8,
            // 0.2).
            return JsonMapper.ToObject(string.Format(CultureInfo.InvariantCulture,
                "{{\"TransformInfo\":{{\"PositionX\":{0},\"PositionY\":0.8,\"PositionZ\":{1},\"RotateX\":{2},\"RotateY\":{3},\"RotateZ\":{4},\"RotateW\":{5}}}}}",
                x, z, rotation.x, rotation.y, rotation.z, rotation.w));
        }

        private static List<CourseEquipData> AllEquipData(CourseModel model)
        {
            // Each equipment's data followed by its slaves, so the order matches FileGuids.
            var all = new List<CourseEquipData>();
            foreach (var equip in EquipObjects(model))
            {
                all.Add(equip.EquipData);
                all.AddRange(equip.GetAllSlaves());
            }
            return all;
        }

        private static List<CourseEquipObject> EquipObjects(CourseModel model)
        {
            // A model with no current scene gives an empty list instead of throwing.
            return model.CurScene == null ? new List<CourseEquipObject>() : model.CurScene.EquipObjectList.GetAllEquipObjects().ToList();
        }

        private static string Text(float value)
        {
            // Invariant culture so that event strings compare the same on every machine locale.
            return value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Subscribes nine handlers that each append one formatted line to events, and returns one
        /// remover per handler. Unrecord must run, in finally, or later tests keep writing into an
        /// old list.
        /// </summary>
        private static List<Action> Record(ICoursewarePlayer player, List<string> events)
        {
            EventHandler<OpenCoursewareBeginEventArgs> begin = (s, e) => events.Add("begin " + e.LabName);
            EventHandler<OpenCoursewareProgressEventArgs> progress = (s, e) => events.Add("progress " + e.LabName + " " + Text(e.Progress));
            EventHandler<OpenCoursewareParsedEventArgs> parsed = (s, e) => events.Add("parsed " + e.LabName);
            EventHandler<OpenCoursewareSuccessEventArgs> success = (s, e) => events.Add("success " + e.LabName);
            // LabName and ErrorMessage are joined by a space, so an empty LabName shows as a
            // double space.
            EventHandler<OpenCoursewareFailureEventArgs> failure = (s, e) => events.Add("failure " + e.LabName + " " + e.ErrorMessage);
            EventHandler<CloseCoursewareBeginEventArgs> closeBegin = (s, e) => events.Add("close begin " + e.LabName);
            EventHandler<CloseCoursewareProgressEventArgs> closeProgress = (s, e) => events.Add("close progress " + e.LabName + " " + Text(e.Progress));
            EventHandler<CloseCoursewareSuccessEventArgs> closeSuccess = (s, e) => events.Add("close success " + e.LabName);
            EventHandler<CloseCoursewareFailureEventArgs> closeFailure = (s, e) => events.Add("close failure " + e.LabName + " " + e.ErrorMessage);
            player.OpenCoursewareBeginHandler += begin;
            player.OpenCoursewareProgressHandler += progress;
            player.OpenCoursewareParsedHandler += parsed;
            player.OpenCoursewareSuccessHandler += success;
            player.OpenCoursewareFailureHandler += failure;
            player.CloseCoursewareBeginHandler += closeBegin;
            player.CloseCoursewareProgressHandler += closeProgress;
            player.CloseCoursewareSuccessHandler += closeSuccess;
            player.CloseCoursewareFailureHandler += closeFailure;
            return new List<Action>
            {
                () => player.OpenCoursewareBeginHandler -= begin,
                () => player.OpenCoursewareProgressHandler -= progress,
                () => player.OpenCoursewareParsedHandler -= parsed,
                () => player.OpenCoursewareSuccessHandler -= success,
                () => player.OpenCoursewareFailureHandler -= failure,
                () => player.CloseCoursewareBeginHandler -= closeBegin,
                () => player.CloseCoursewareProgressHandler -= closeProgress,
                () => player.CloseCoursewareSuccessHandler -= closeSuccess,
                () => player.CloseCoursewareFailureHandler -= closeFailure,
            };
        }

        private static void Unrecord(List<Action> handlers)
        {
            handlers.ForEach(remove => remove());
        }
    }
}

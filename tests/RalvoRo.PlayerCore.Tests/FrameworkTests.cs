/*
 * Tests the message plumbing the player shares with the 3D and Lua sides. It covers relay
 * interfaces resolved from the container, the lab-action bus with named and "*" receivers, and the
 * two-way entity/guid map filled by the Outside channel's "Create" message. Each id-map test
 * resolves ICoursewareManager before sending Create messages, then reads LabObjectIdManager
 * through its static Instance. That map keeps its contents between tests, so tests that need it
 * empty call Clear first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalvoRo.LabEvent;
using RalvoRo.PlayerCore.Courseware;
using RalvoRo.PlayerCore.Player;
using Xunit;

namespace RalvoRo.PlayerCore.Tests
{
    public class FrameworkTests
    {
        /// <summary>
        /// Records each message as "name=content" by string concatenation, so a content object
        /// without its own ToString shows as its type's full name, as the wildcard Create test
        /// expects.
        /// </summary>
        private class Receiver : IMsgReceiver, IMsgSender
        {
            public readonly List<string> Got = new List<string>();

            public void On(string msgName, object content)
            {
                Got.Add(msgName + "=" + content);
            }
        }

        [Fact]
        public void ListenersAddedThroughTheRelayInterfacesAreTheOnesTheProgramCalls()
        {
            // ParaDataManager resolves VLabUIAction and VLabObjectData as themselves: one singleton per relay.
            var uiAction = TestLab.Resolve<IVLabUIAction>();
            var objectData = TestLab.Resolve<IVLabObjectData>();
            // Assert.Same proves the interface and the concrete relay resolve to one instance, so
            // a listener added through either is raised by the other.
            Assert.Same(uiAction, TestLab.Resolve<VLabUIAction>());
            Assert.Same(objectData, TestLab.Resolve<VLabObjectData>());

            // The scene code tells IVLabApplication; the Lua side listens on IVLabLuaListener (both LuaCallBack).
            var created = new List<string>();
            Action<string, string, string> onCreated = (guid, typeId, luaData) => created.Add(guid + "/" + typeId + "/" + luaData);
            var luaListener = TestLab.Resolve<IVLabLuaListener>();
            luaListener.AddListenerOnEquipCreated(onCreated);
            // Raised through IVLabApplication while onCreated sits on IVLabLuaListener; reaching
            // the list proves the two interfaces share one relay.
            TestLab.Resolve<IVLabApplication>().OnEquipObjectCreated("G1", "1001", "{}");
            luaListener.RemoveListenerOnEquipCreated(onCreated);
            // Sent after removal, so G2 must not appear and only the G1 creation is recorded.
            TestLab.Resolve<IVLabApplication>().OnEquipObjectCreated("G2", "1001", "{}");
            Assert.Equal(new[] { "G1/1001/{}" }, created);
        }

        [Fact]
        public void OutsideCreateFillsTheIdMapBothWaysAndExitingThePlayerClearsIt()
        {
            // The player is entered first so that ExitPlayer below has a working player to leave.
            TestLab.EnterPlayer();
            // Resolved before the Create messages, as in every id-map test of this file.
            TestLab.Resolve<ICoursewareManager>();
            VLabMsgUtil.SendMsgByChannel(MsgChannel.Outside, "Create", new LabObjectId { entityID = "E1", guid = "G1" });
            VLabMsgUtil.SendMsgByChannel(MsgChannel.Outside, "Create", new LabObjectId { entityID = "E2", guid = "G2" });

            var ids = LabObjectIdManager.Instance;
            Assert.Equal("G1", ids.GetGuid("E1"));
            Assert.Equal("E2", ids.GetEntityId("G2"));
            // An entity that was never announced gives null rather than throwing.
            Assert.Null(ids.GetGuid("E3"));
            // GetAllGuids promises no order, so the result is sorted before comparing.
            Assert.Equal(new[] { "G1", "G2" }, ids.GetAllGuids().OrderBy(x => x));

            // The player may reset more than once on the way out: collect every notice.
            var destroyed = new List<string>();
            // The handler returns the guids it received, as the OnDestroyLabObject signature
            // requires.
            OnDestroyLabObject onDestroy = guids =>
            {
                destroyed.AddRange(guids);
                return guids;
            };
            var sceneMgr = TestLab.Resolve<ILabSceneMgr>();
            sceneMgr.AddListenerOnDestroyLabObject(onDestroy);
            TestLab.ExitPlayer();
            sceneMgr.RemoveListenerOnDestroyLabObject(onDestroy);
            // Sorted because the order of the destroy notices is not fixed.
            Assert.Equal(new[] { "G1", "G2" }, destroyed.OrderBy(x => x));
            // Exit must empty both directions of the map: no guids remain, and neither lookup
            // finds the old pair.
            Assert.Empty(ids.GetAllGuids());
            Assert.Null(ids.GetGuid("E1"));
            Assert.Null(ids.GetEntityId("G2"));
        }

        [Fact]
        public void LabActionReachesNamedAndWildcardReceiversUntilUnregistered()
        {
            var settings = TestLab.Resolve<IRunningSettingControl>();
            // The current flag is read so the test can flip it and set it back at the end, leaving
            // the settings as it found them.
            bool original = settings.GetDisplayAngle();
            var named = new Receiver();
            var other = new Receiver();
            var all = new Receiver();
            settings.AddListenerOnChangeDisplayAngle(named, named.On);
            settings.AddListenerOnChangeDisplayAngle(other, other.On);
            // "*" registers a wildcard receiver that hears every lab action whatever its name.
            all.RegisterMsgLabAction("*", all.On);

            settings.ChangeDisplayAngle(!original);
            // Sets ReflectedLight to its present value; the wildcard still gets a ReflectedLight
            // message, so a change is announced even when the value stays the same.
            settings.ChangeReflectedLight(settings.GetReflectedLight());
            Assert.Equal(!original, settings.GetDisplayAngle());
            string angleMsg = "DisplayAngle=" + !original;
            Assert.Equal(new[] { angleMsg }, named.Got);
            Assert.Equal(new[] { angleMsg, "ReflectedLight=" + settings.GetReflectedLight() }, all.Got);

            // Unregistering one receiver leaves the other receivers of the same name.
            settings.RemoveListenerOnChangeDisplayAngle(named, named.On);
            // The wildcard is unregistered before the second change, which keeps all.Got at its
            // two earlier entries.
            all.UnRegisterMsgLabAction("*");
            settings.ChangeDisplayAngle(original);
            settings.RemoveListenerOnChangeDisplayAngle(other, other.On);
            // named keeps its single entry while other receives both angle changes.
            Assert.Single(named.Got);
            Assert.Equal(2, all.Got.Count);
            Assert.Equal(new[] { angleMsg, "DisplayAngle=" + original }, other.Got);
        }

        [Fact]
        public void OnlyOutsideCreateWithBothIdsReachesTheIdMapAndWildcardSeesLabActionsOnly()
        {
            TestLab.Resolve<ICoursewareManager>();
            var ids = LabObjectIdManager.Instance;
            // Emptied first because the map keeps entries from earlier tests and the Empty check
            // below needs a clean start.
            ids.Clear();
            var all = new Receiver();
            all.RegisterMsgLabAction("*", all.On);

            // None of these three sends may reach the map (wrong channel, empty guid, null
            // content), and none reaches the wildcard either.
            VLabMsgUtil.SendMsgByChannel(MsgChannel.LevelRight, "Create", new LabObjectId { entityID = "E1", guid = "G1" });
            VLabMsgUtil.SendMsgByChannel(MsgChannel.Outside, "Create", new LabObjectId { entityID = "E2", guid = "" });
            VLabMsgUtil.SendMsgByChannel(MsgChannel.Outside, "Create", null);
            // A lab action named Create reaches the wildcard, recorded as the type's full name,
            // yet leaves the map untouched: only the Outside channel feeds it.
            all.SendMsgLabAction("Create", new LabObjectId { entityID = "E3", guid = "G3" });
            all.UnRegisterMsgLabAction("*");

            Assert.Empty(ids.GetAllGuids());
            Assert.Equal(new[] { "Create=" + typeof(LabObjectId).FullName }, all.Got);
        }

        [Fact]
        public void RemappingAnEntityOrAGuidLeavesNoStaleEntry()
        {
            TestLab.Resolve<ICoursewareManager>();
            var ids = LabObjectIdManager.Instance;
            ids.Clear();
            // Trace: E1→G1, then E1→G2 drops G1, then E3→G2 drops E1, so only the pair E3/G2
            // remains, checked both ways below.
            VLabMsgUtil.SendMsgByChannel(MsgChannel.Outside, "Create", new LabObjectId { entityID = "E1", guid = "G1" });
            VLabMsgUtil.SendMsgByChannel(MsgChannel.Outside, "Create", new LabObjectId { entityID = "E1", guid = "G2" });
            VLabMsgUtil.SendMsgByChannel(MsgChannel.Outside, "Create", new LabObjectId { entityID = "E3", guid = "G2" });

            Assert.Equal(new[] { "G2" }, ids.GetAllGuids());
            Assert.Equal("E3", ids.GetEntityId("G2"));
            Assert.Null(ids.GetEntityId("G1"));
            Assert.Null(ids.GetGuid("E1"));
            Assert.Equal("G2", ids.GetGuid("E3"));
            // Cleared again so the next test does not inherit E3/G2.
            ids.Clear();
        }
    }
}

/*
 * Tests how equipment parameters, getters and UI actions travel between the parameter manager and
 * the 3D layer's listeners. Most tests first open the sample and send an Outside "Create" for the
 * battery, which links entity 1001 to Sample.Battery in the id map. Results are then read back
 * through IVLabParameterMgr, IVLabObjectData and IVLabUIAction. BatteryParams builds the raw JSON
 * answer, and GetParams merges it with the per-guid flags from ParaDataConf.json. The last test
 * registers a PC application in the container to edit those flags, then restores the host's
 * application in a finally block, because the other tests run as the player.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Autofac;
using LitJson;
using Newtonsoft.Json.Linq;
using RalvoRo.LabEvent;
using RalvoRo.LabFramework;
using RalvoRo.PlayerCore.Courseware;
using RalvoRo.PlayerCore.Player;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

namespace RalvoRo.PlayerCore.Tests
{
    /// <summary>
    /// Equipment parameters, UI relays and running settings, the 3D layer's part played by the test: its
    /// listeners registered through IVLabObjectData / IVLabUIAction and the host's Outside "Create" message.
    /// </summary>
    public class ParameterTests
    {
        // The sample's DryBattery on the table; ParaDataConf.json gives its "Voltage" IsShow/IsEditor "True".
        private const string BatteryEntity = "1001";

        /// <summary>
        /// An empty receiver: the running-setting listeners are registered under a receiver object,
        /// and this one only serves as that key.
        /// </summary>
        private class Receiver : IMsgReceiver
        {
        }

        /// <summary> The PC editor application's runtime facts: the application that may edit the flags. </summary>
        private class EditorApplication : IVLabCommon
        {
            public bool UseLocalResource
            {
                get { return false; }
            }

            /// <summary>
            /// PC is the application type under which the last test expects SetEquipExparamValue to
            /// succeed; under the host's application it fails.
            /// </summary>
            public ApplicationType ApplicationType
            {
                get { return ApplicationType.PC; }
            }
        }

        /// <summary> Registers the application's IVLabCommon in the container, as the application does at boot. </summary>
        private static void UseApplication(IVLabCommon application)
        {
            // Update adds the instance to the existing container; Autofac resolves the last
            // registration of a service, so later resolutions of IVLabCommon return this
            // application.
            var builder = new ContainerBuilder();
            builder.RegisterInstance(application).As<IVLabCommon>();
            builder.Update(DependencyInjection.Container);
        }

        /// <summary> Opens the sample and tells the player the battery's entity id, as the host does. </summary>
        private static CourseModel OpenSampleWithBattery()
        {
            var model = TestLab.OpenSample();
            var id = new LabObjectId { entityID = BatteryEntity, guid = Sample.Battery };
            // This Create links entity 1001 to Sample.Battery in the id map; the tests then expect
            // param.ID to be the guid and the lookup by guid to find the battery.
            VLabMsgUtil.SendMsgByChannel(MsgChannel.Outside, "Create", id);
            return model;
        }

        /// <summary>
        /// Builds one parameter entry; a null value leaves out DisplayValue entirely, as the button
        /// and toggle entries need.
        /// </summary>
        private static JsonData Para(string type, string key, JsonData value)
        {
            var para = new JsonData();
            para["ParaType"] = type;
            para["ParaKey"] = key;
            if (value != null)
            {
                para["DisplayValue"] = value;
            }
            return para;
        }

        /// <summary>
        /// LitJson's Add turns the fresh JsonData into an array, so each call gives a JSON array of
        /// the items in the order passed.
        /// </summary>
        private static JsonData Items(params JsonData[] items)
        {
            var array = new JsonData();
            foreach (var item in items)
            {
                array.Add(item);
            }
            return array;
        }

        /// <summary> The battery's parameters as the 3D layer answers them (LabObjectType an int, as in the .lab). </summary>
        private static JsonData BatteryParams()
        {
            var reset = Para("Button", "Reset", null);
            reset["DisplayName"] = "复位";
            reset["CanOperate"] = true;
            var polarity = Para("Toggle", "ShowPolarity", null);
            polarity["TrueName"] = "显示";
            polarity["FalseName"] = "隐藏";
            polarity["ParaState"] = true;

            // Voltage's own flags are false here, so the True/True the test expects can only come
            // from ParaDataConf.json.
            var voltage = Para("FloatNumBox", "Voltage", 1.5);
            voltage["ParaName"] = "电压";
            voltage["PostName"] = "V";
            voltage["Min"] = 0;
            voltage["Max"] = 3.0;
            voltage["Step"] = 0.1;
            voltage["Format"] = "0.0";
            voltage["IsShow"] = false;
            voltage["IsEditor"] = false;
            // InternalResistance has Editable false and IsShow false and no file entry; the test
            // expects both flags false.
            var resistance = Para("FloatNumBox", "InternalResistance", 0.5);
            resistance["Editable"] = false;
            resistance["IsShow"] = false;
            var cells = Para("IntNumBox", "CellCount", 1);
            cells["Min"] = 1;
            cells["Max"] = 4;
            cells["Step"] = 1;
            // DisplayValue "5" sits at index 1 of TypeValue, so GetTypeName picks TypeName[1],
            // "5号".
            var size = Para("RadioBox", "Size", "5");
            size["TypeValue"] = Items("1", "5", "7");
            size["TypeName"] = Items("1号", "5号", "7号");
            // A CheckBox carries an array as its DisplayValue, read back as a string array.
            var terminals = Para("CheckBox", "Terminals", Items("+", "-"));
            terminals["TypeValue"] = Items("+", "-");

            var json = new JsonData();
            json["ObjName"] = "干电池";
            // Given as an int here; the test expects GetParams to report it as the string "101".
            json["LabObjectType"] = 101;
            json["CanDelete"] = true;
            json["LockButton"] = false;
            json["CanSwitchIntro"] = false;
            json["State"] = "0";
            json["OperateParas"] = Items(reset, polarity);
            // The order matters: the test reads the value parameters by index 0 to 6.
            json["ValueParas"] = Items(Para("LabelBox", "NumberText", "E1"), Para("InputLabel", "Remark", ""),
                voltage, resistance, cells, size, terminals);
            return json;
        }

        [Fact]
        public void GetParamsBuildsTheParasOfTheAnswerWithTheEditorFlagsOfTheCourseware()
        {
            OpenSampleWithBattery();
            var asked = new List<string>();
            // Records every entity id the manager asks about, so the test can tell which lookups
            // reach the 3D layer.
            TestLab.Resolve<IVLabObjectData>().AddListenerOnGetElementParams(id =>
            {
                asked.Add(id);
                // Only the battery has an answer; any other id gets null.
                return id == BatteryEntity ? BatteryParams() : null;
            });
            var mgr = TestLab.Resolve<IVLabParameterMgr>();

            var param = mgr.GetParams(BatteryEntity);
            Assert.Equal(Sample.Battery, param.ID);
            Assert.Equal("干电池", param.LabObjectName);
            Assert.Equal("101", param.LabObjectType);
            Assert.True(param.CanDelete);
            Assert.True(param.LabObjectState);
            Assert.True(param.IsIntro);  // the catalogue's CanSwitchIntro and manual win over the answer's
            var reset = Assert.IsType<ButtonOperatePara>(param.OperateParas[0]);
            Assert.Equal("复位", reset.DisplayName);
            Assert.True(reset.IsShow && reset.IsEditor);
            var polarity = Assert.IsType<ToggleOperatePara>(param.OperateParas[1]);
            Assert.Equal(new object[] { "显示", "隐藏", true },
                new object[] { polarity.TrueName, polarity.FalseName, polarity.ParaState });

            var values = param.ValueParas;
            Assert.Equal("E1", Assert.IsType<LabelValuePara>(values[0]).DisplayValue);
            Assert.False(Assert.IsType<InputValuePara>(values[1]).IsShow);  // an empty input label is hidden
            var voltage = Assert.IsType<FloatValuePara>(values[2]);
            // The JSON doubles and the int Min arrive as floats: 1.5 → 1.5f, 0 → 0f, 3.0 → 3f, 0.1
            // → 0.1f.
            Assert.Equal(new object[] { 1.5f, 0f, 3f, 0.1f, "0.0", "V" }, new object[] { voltage.DisplayValue,
                voltage.MinValue, voltage.MaxValue, voltage.StepValue, voltage.FormatValue, voltage.ParaUnit });
            Assert.True(voltage.IsShow && voltage.IsEditor);  // ParaDataConf.json over the answer
            var resistance = Assert.IsType<FloatValuePara>(values[3]);
            Assert.False(resistance.IsShow || resistance.IsEditor);  // no flags in the file: the answer, not editable
            var cells = Assert.IsType<IntValuePara>(values[4]);
            Assert.Equal(new[] { 1, 1, 4, 1 },
                new[] { cells.DisplayValue, cells.MinValue, cells.MaxValue, cells.StepValue });
            var size = Assert.IsType<RadioValuePara>(values[5]);
            Assert.Equal("5号", size.GetTypeName());
            // A radio parameter with no DisplayValue has no selection, and GetTypeName returns an
            // empty string rather than failing.
            var unselected = new RadioValuePara();
            unselected.SetJsonData(JsonMapper.ToObject("{\"TypeValue\":[\"1\",\"5\"],\"TypeName\":[\"1号\",\"5号\"]}"));
            Assert.Equal("", unselected.GetTypeName());
            Assert.Equal(new[] { "+", "-" }, Assert.IsType<CheckValuePara>(values[6]).DisplayValue);

            // The lookup by guid finds the battery through the id map and yields the same seven
            // value parameters.
            var byGuid = mgr.GetParamByGuid(Sample.Battery);
            Assert.Equal(Sample.Battery, byGuid.ID);
            Assert.Equal(7, byGuid.ValueParas.Length);

            // Cleared so that only the four failing lookups below are recorded.
            asked.Clear();
            Assert.Null(mgr.GetParams("9999"));
            Assert.Null(mgr.GetParamByGuid("00000000-0000-0000-0000-000000000000"));
            Assert.Null(mgr.GetParams(""));
            Assert.Null(mgr.GetParamByGuid(null));
            // Two of the four lookups reach the listener, "9999" as given and one with a null
            // entity id; the other two stop before asking. All four return null.
            Assert.Equal(new string[] { "9999", null }, asked);
        }

        [Fact]
        public void SetParamsAndInteractionsReachTheListenersOfThe3DLayer()
        {
            OpenSampleWithBattery();
            var heard = new List<string>();
            var data = TestLab.Resolve<IVLabObjectData>();
            var ui = TestLab.Resolve<IVLabUIAction>();
            // Kept in a variable because removal must pass the same delegate instance that was
            // added.
            Action<string, string, string> onSet = (id, key, value) =>
                heard.Add("set " + id + " " + key + "=" + value);
            data.AddListenerOnSetElementParams(onSet);
            ui.AddListenerOnOperateElement(json => heard.Add("operate " + json.ToJson()));
            ui.AddListenerOnEquipInteractted(json => heard.Add("interact " + json.ToJson()));
            var mgr = TestLab.Resolve<IVLabParameterMgr>();
            var operate = new JsonData();
            operate["Voltage"] = "3";

            // SetParams goes to the set-params listener. SetParam with JSON or with a string
            // array, and both OnEquipInteractted overloads, reach the UI listeners, with arrays
            // serialised as JSON arrays.
            mgr.SetParams(BatteryEntity, "Voltage", "3");
            mgr.SetParam(operate);
            mgr.SetParam(new[] { BatteryEntity, "Reset" });
            mgr.OnEquipInteractted(Sample.Battery, "Voltage", "3");
            mgr.OnEquipInteractted(new[] { Sample.Battery, "Reset" });
            // Removing a lambda that was never added leaves onSet in place, so "Voltage=2" is
            // still heard.
            data.RemoveListenerOnSetElementParams((id, key, value) => { });
            mgr.SetParams(BatteryEntity, "Voltage", "2");
            // Only after onSet itself is removed does "Voltage=1" go unheard.
            data.RemoveListenerOnSetElementParams(onSet);
            mgr.SetParams(BatteryEntity, "Voltage", "1");

            Assert.Equal(new[]
            {
                "set 1001 Voltage=3",
                "operate {\"Voltage\":\"3\"}",
                "operate [\"1001\",\"Reset\"]",
                "interact [\"" + Sample.Battery + "\",\"Voltage\",\"3\"]",
                "interact [\"" + Sample.Battery + "\",\"Reset\"]",
                "set 1001 Voltage=2",
            }, heard);
        }

        [Fact]
        public void ElementGettersAreAnsweredByThe3DLayer()
        {
            OpenSampleWithBattery();
            var data = TestLab.Resolve<IVLabObjectData>();
            // Each getter listener answers by id, so both outcomes of every manager query can be
            // checked.
            data.AddListenerOnGetElementState(id => id != "broken");
            data.AddListenerOnGetElementSerialNumber(id => id == BatteryEntity ? "E1" : null);
            data.AddListenerOnGetElementReading(id => id == "meter" ? "1.50V" : "");
            data.AddListenerOnGetElementCustomContent(id => id == BatteryEntity ? "新电池" : null);
            data.AddListenerOnGetElementBrokenReason(id => id == "broken" ? "电压过高" : null);
            data.AddListenerOnGetElementIsLock(id => id == BatteryEntity);
            data.AddListenerOnGetElementParamsUIInteractable(id => id != BatteryEntity);
            data.AddListenerOnGetReadingItemIsAlwaysShow(id => id == "meter");
            data.AddListenerOnGetElementShowCustomItem(id => id == BatteryEntity);
            data.AddListenerOnGetElementShowReadingItem(id => id == "meter");
            data.AddListenerOnGetLeaps(id => new[] { new LineNodeData(id + "-leap", "DryBattery/Positive") });
            data.AddListenerOnGetLinkLines(id => new[] { "line1", "line2" });
            data.AddListenerOnGetAllElementsData(() => JsonMapper.ToObject("[\"" + BatteryEntity + "\"]"));
            data.AddListenerOnGetElementLabelData(id => id == BatteryEntity
                ? JsonMapper.ToObject("{\"labId\":\"1001\",\"points\":[{\"name\":\"正极\","
                    + "\"Path\":\"DryBattery/Positive\",\"Content\":\"+\",\"Quadrant\":1}]}")
                : null);
            var mgr = TestLab.Resolve<IVLabParameterMgr>();

            Assert.True(mgr.GetElementState(BatteryEntity));
            Assert.False(mgr.GetElementState("broken"));
            Assert.Equal("电压过高", mgr.GetElementBrokenReason("broken"));
            Assert.Equal("E1", mgr.GetElementSerialNum(BatteryEntity));
            Assert.Equal("1.50V", mgr.GetElementReading("meter"));
            Assert.Equal("新电池", mgr.GetElementCustomContent(BatteryEntity));
            Assert.True(mgr.GetElementIsLock(BatteryEntity));
            Assert.False(mgr.GetElementParamsUIInteractable(BatteryEntity));
            Assert.True(mgr.GetReadingItemIsAlwaysShow("meter"));
            // The battery has custom content and a serial number, and its ShowReadingItem listener
            // says no. "meter" has a reading but no custom content. The Need and Show results
            // below follow from those answers.
            Assert.Equal(new[] { true, true, false },
                new[] { mgr.NeedCustomItem(BatteryEntity), mgr.ShowCustomItem(BatteryEntity), mgr.ShowReadingItem(BatteryEntity) });
            Assert.Equal(new[] { false, true, true },
                new[] { mgr.NeedCustomItem("meter"), mgr.NeedReadingItem("meter"), mgr.ShowReadingItem("meter") });
            Assert.True(mgr.NeedReadingItem(BatteryEntity));  // a serial number alone asks for the reading item
            // For "switch" the serial-number listener gives null and the reading listener gives
            // "", and the reading item is not needed.
            Assert.False(mgr.NeedReadingItem("switch"));
            // GetLineLeaps passes the listener's LineNodeData through with its id and path
            // unchanged.
            var leap = Assert.Single(mgr.GetLineLeaps(BatteryEntity));
            Assert.Equal(new[] { "1001-leap", "DryBattery/Positive" }, new[] { leap.id, leap.path });
            Assert.Equal(new[] { "line1", "line2" }, mgr.GetLinkLines(BatteryEntity));
            Assert.Equal(BatteryEntity, (string)mgr.GetAllStageElementsData()[0]);

            var label = mgr.GetElementLabelData(BatteryEntity);
            Assert.Equal("1001", label.labId);
            var point = Assert.Single(label.points);
            Assert.Equal(new object[] { "正极", "DryBattery/Positive", "+", 1 },
                new object[] { point.name, point.Path, point.Content, point.Quadrant });
            // A null label answer gives a null result, not an empty label.
            Assert.Null(mgr.GetElementLabelData("switch"));
        }

        [Fact]
        public void ParameterManagerRelaysUIActionsToThe3DLayer()
        {
            OpenSampleWithBattery();
            var heard = new List<string>();
            var ui = TestLab.Resolve<IVLabUIAction>();
            ui.AddListenerOnFixElement(id => heard.Add("fix " + id));
            ui.AddListenerOnBreakLineLink(id => heard.Add("break " + id));
            ui.AddListenerOnBreakLineNodeLink((id, node) => heard.Add("breakNode " + id + " " + node));
            ui.AddListenerOnBreakLeapLinkLineNode((leap, line) => heard.Add("breakLeap " + leap + " " + line));
            ui.AddListenerOnHighlightLine((id, on) => heard.Add("highlight " + id + " " + on));
            ui.AddListenerOnResetCameraView(() => heard.Add("resetView"));
            ui.AddListenerOnLabObjPosUpdated((id, pos) => heard.Add("pos " + id + " " + string.Join(",", pos)));
            ui.AddListenerOnClickUI(() => heard.Add("clickUI"));
            ui.AddListenerShowOrHideLabObjects((show, ids) => heard.Add("show " + show + " " + string.Join(",", ids)));
            var mgr = TestLab.Resolve<IVLabParameterMgr>();

            // Each manager call must reach exactly one UI listener once, in call order, with its
            // arguments recorded as passed.
            mgr.FixElement(BatteryEntity);
            mgr.BreakLineLinks("line1");
            mgr.BreakLineNodeLink("line1", "node2");
            mgr.BreakLeapLinkLine("leap1", "line1");
            mgr.HighlightLine("line1", true);
            mgr.ResetCameraView();
            mgr.LabObjPosUpdated(BatteryEntity, new[] { 0.5f, 0.8f, -0.25f });
            mgr.OnClickUI();
            mgr.ShowOrHideLabObjects(false, new[] { BatteryEntity, "1002" });

            Assert.Equal(new[]
            {
                "fix 1001", "break line1", "breakNode line1 node2", "breakLeap leap1 line1", "highlight line1 True",
                "resetView", "pos 1001 0.5,0.8,-0.25", "clickUI", "show False 1001,1002",
            }, heard);
        }

        [Fact]
        public void UIActionsAndObserveCameraQueriesGoToTheListenersOfThe3DLayer()
        {
            OpenSampleWithBattery();
            var heard = new List<string>();
            var ui = TestLab.Resolve<IVLabUIAction>();
            var data = TestLab.Resolve<IVLabObjectData>();
            // Stored so that the same delegate instances can be removed later.
            Action<string> onDoubleClick = id => heard.Add("double " + id);
            Action<string> onLock = guid => heard.Add("lock " + guid);
            ui.AddListenerDoubleClickLabObj(onDoubleClick);
            ui.AddListenerOnLockButtonClick(onLock);
            ui.AddListenerOnObserveTarget(id => heard.Add("observe " + id));
            ui.AddListenerOnSwitchBestViewTarget(id => heard.Add("bestView " + id));
            ui.AddListenerOnIsBestAgnleState(id => id == BatteryEntity);
            data.AddListenerOnClickEmpty(() => heard.Add("clickEmpty"));
            data.AddListenerOnGetElementIsSupportObserveCamera(id => id == BatteryEntity);
            data.AddListenerOnIsCanObserve(id => id == BatteryEntity);
            data.AddListenerOnGetObserveCameraObjectPath(id => "DryBattery/ObservePoint");
            data.AddListenerOnGetObserveCameraSize(id => 0.2f);
            data.AddListenerOnGetObserveCameraNear(id => 0.01f);
            data.AddListenerOnGetObserveCameraFar(id => 5f);
            data.AddListenerOnGetObserveCameraBackgroundColor(id => new Color(0.2f, 0.3f, 0.4f, 1f));

            ui.DoubleClickLabObj(BatteryEntity);
            ui.LockButtonClick(Sample.Battery);
            ui.ObserveTarget(BatteryEntity);
            ui.SwitchBestViewTarget(BatteryEntity);
            data.ClickEmpty();
            // After removal, the second double-click and lock click add nothing, so heard ends at
            // "clickEmpty".
            ui.RemoveListenerDoubleClickLabObj(onDoubleClick);
            ui.RemoveListenerOnLockButtonClick(onLock);
            ui.DoubleClickLabObj(BatteryEntity);
            ui.LockButtonClick(Sample.Battery);

            Assert.Equal(new[] { "double 1001", "lock " + Sample.Battery, "observe 1001", "bestView 1001", "clickEmpty" },
                heard);
            // The query methods return whatever the listeners answer; ids other than the battery
            // take the other branch.
            Assert.True(ui.IsBestAgnleState(BatteryEntity));
            Assert.False(ui.IsBestAgnleState("1002"));
            Assert.True(data.GetElementIsSupportObserveCamera(BatteryEntity) && data.GetIsCanObserve(BatteryEntity));
            Assert.False(data.GetIsCanObserve("1002"));
            Assert.Equal("DryBattery/ObservePoint", data.GetObserveCameraObjectPath(BatteryEntity));
            Assert.Equal(new[] { 0.2f, 0.01f, 5f }, new[] { data.GetObserveCameraSize(BatteryEntity),
                data.GetObserveCameraNear(BatteryEntity), data.GetObserveCameraFar(BatteryEntity) });
            Assert.Equal(new Color(0.2f, 0.3f, 0.4f, 1f), data.GetObserveCameraBackgroundColor(BatteryEntity));
        }

        [Fact]
        public void RunningSettingsChangeTheCourseOpticsAndAreHeardUntilTheListenerIsRemoved()
        {
            // Optics belongs to the opened course's settings; its fields are checked directly
            // after each change.
            var optics = TestLab.OpenSample().Settings.Optics;
            var control = TestLab.Resolve<IRunningSettingControl>();
            var receiver = new Receiver();
            var heard = new List<string>();
            // One listener under one receiver is added for all four settings and removed per
            // setting with that same pair.
            UnityAction<string, object> listener = (name, value) => heard.Add(name + "=" + value);
            control.AddListenerOnChangeDisplayAngle(receiver, listener);
            control.AddListenerOnChangeReflectedLight(receiver, listener);
            control.AddListenerOnChangeDirectionPath(receiver, listener);
            control.AddListenerOnChangeDisplayImage(receiver, listener);

            control.ChangeDisplayAngle(true);
            // Each change sets only its own flag: after the angle change the other three stay
            // false.
            Assert.Equal(new[] { true, false, false, false }, new[] { optics.XianShiJiaoDu, optics.XianShiFanSheGuangXian,
                optics.XianShiGuangLuFangXiang, optics.XianShiChengXiang });
            control.ChangeReflectedLight(true);
            Assert.True(optics.XianShiFanSheGuangXian && !optics.XianShiGuangLuFangXiang);
            control.ChangeDirectionPath(true);
            Assert.True(optics.XianShiGuangLuFangXiang && !optics.XianShiChengXiang);
            control.ChangeDisplayImage(true);
            Assert.True(optics.XianShiChengXiang);
            control.ChangeReflectedLight(false);
            // Turning ReflectedLight back off leaves the other three on.
            Assert.Equal(new[] { true, false, true, true }, new[] { control.GetDisplayAngle(), control.GetReflectedLight(),
                control.GetDirectionPath(), control.GetDisplayImage() });

            control.RemoveListenerOnChangeDisplayAngle(receiver, listener);
            control.RemoveListenerOnChangeReflectedLight(receiver, listener);
            control.RemoveListenerOnChangeDirectionPath(receiver, listener);
            control.RemoveListenerOnChangeDisplayImage(receiver, listener);
            // These two changes come after removal, so they must not be heard; they also reset
            // both flags to false.
            control.ChangeDisplayAngle(false);
            control.ChangeDisplayImage(false);
            Assert.False(control.GetDisplayAngle() || control.GetDisplayImage());

            Assert.Equal(new[]
            {
                "DisplayAngle=True", "ReflectedLight=True", "DirectionPath=True", "DisplayImage=True", "ReflectedLight=False",
            }, heard);
        }

        [Fact]
        public void EditorFlagsAreCopiedToANewGuidAndSavedIntoParaDataConfWithTheCourseware()
        {
            var model = TestLab.OpenSample();
            var editor = ParaDataEditorManager.Instance;
            // The flag comes from the sample's ParaDataConf.json, read through the editor
            // manager's static Instance.
            Assert.Equal("True", editor.GetValue(Sample.Battery, "Voltage", "IsEditor"));
            string copyGuid = Guid.NewGuid().ToString();

            // Copies the battery's flags to copyGuid, so the copy reads Voltage IsShow "True" at
            // once.
            model.CopyEquipExparam(Sample.Battery, copyGuid);
            Assert.Equal("True", editor.GetValue(copyGuid, "Voltage", "IsShow"));
            // the player (ApplicationType.PlayerCore) may not edit: only the PC editor does
            Assert.False(model.SetEquipExparamValue(copyGuid, "Voltage", "IsEditor", "False"));
            // Adding a flag under a new key fails as well while the player application is
            // registered.
            Assert.False(model.SetEquipExparamValue(copyGuid, "InternalResistance", "IsShow", "False"));
            // The failed set left the copy's IsEditor at "True".
            Assert.Equal("True", editor.GetValue(copyGuid, "Voltage", "IsEditor"));
            UseApplication(new EditorApplication());
            try
            {
                // With the PC application, both the change and the new InternalResistance entry
                // succeed; the "Current" key with an empty value fails.
                Assert.True(model.SetEquipExparamValue(copyGuid, "Voltage", "IsEditor", "False"));
                Assert.True(model.SetEquipExparamValue(copyGuid, "InternalResistance", "IsShow", "False"));
                Assert.False(model.SetEquipExparamValue(copyGuid, "Current", "IsShow", ""));
            }
            finally
            {
                // Restored in finally so later tests run as the player even when an assertion
                // above fails.
                UseApplication(new PlayerHost.HostApplication());
            }
            Assert.Equal("False", editor.GetValue(copyGuid, "Voltage", "IsEditor"));

            // Saving writes the flags into the .lab archive under CONFIG_FILE_NAME, which is read
            // back below as JSON.
            var labPath = TestLab.Save(TestLab.NewTempDir(), "Saved" + Guid.NewGuid().ToString("N"));

            JObject conf;
            using (var lab = ZipFile.OpenRead(labPath))
            using (var reader = new StreamReader(lab.GetEntry(ParaDataEditorManager.CONFIG_FILE_NAME).Open()))
            {
                conf = JObject.Parse(reader.ReadToEnd());
            }
            // Each row becomes "m_id/m_key:" followed by its flags as m_key=m_value, one row per
            // guid and parameter key.
            var rows = conf["list"].Select(row => (string)row["m_id"] + "/" + (string)row["m_key"] + ":"
                + string.Join(",", row["list"].Select(flag => (string)flag["m_key"] + "=" + (string)flag["m_value"]))).ToArray();
            // Four rows: the template's and the battery's from the sample, then the copy's edited
            // Voltage row, and its InternalResistance row holding only IsShow.
            Assert.Equal(new[]
            {
                Sample.BatteryTemplate + "/Voltage:IsShow=True,IsEditor=True",
                Sample.Battery + "/Voltage:IsShow=True,IsEditor=True",
                copyGuid + "/Voltage:IsShow=True,IsEditor=False",
                copyGuid + "/InternalResistance:IsShow=False",
            }, rows);

            string renamed = Guid.NewGuid().ToString();
            // Replace moves the flags from copyGuid to renamed; the InternalResistance flag set
            // earlier is found under the new guid.
            editor.Replace(copyGuid, renamed);
            Assert.Equal("False", editor.GetValue(renamed, "InternalResistance", "IsShow"));
        }
    }
}

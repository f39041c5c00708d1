/*
 * Exercises the courseware file pipeline end to end against a packed sample. Each test starts from
 * TestLab by entering the player, packing the sample folder into a .lab file, or opening it. It
 * then drives the player or the courseware manager and checks the resulting model, files or JSON
 * against the sample's fixed values held in Sample. Asynchronous calls report through callbacks,
 * so each test stores the result in a local and waits on TestLab.Until before asserting. Failure
 * paths use BrokenLab, a plain text file with a .lab name, and paths in fresh temp directories
 * that do not exist.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LitJson;
using PlayerHost;
using RalvoRo.PlayerCore.Courseware;
using RalvoRo.PlayerCore.Player;
using VLabPlatform;
using VLabResource;
using Xunit;

namespace RalvoRo.PlayerCore.Tests
{
    /// <summary>
    /// The .lab file jobs: unpack, load, parse, save and create a courseware, create equipment data and
    /// list the resources a courseware needs, each run through the player or the courseware manager.
    /// </summary>
    public class CoursewareFileTests
    {

        /// <summary>
        /// Read through TestLab on every use, so each test sees whatever player TestLab currently
        /// holds.
        /// </summary>
        private static ICoursewarePlayer Player
        {
            get { return TestLab.Player; }
        }

        /// <summary>
        /// Resolved on each access; tests that make several calls copy it into a local first.
        /// </summary>
        private static ICoursewareManager Manager
        {
            get { return TestLab.Resolve<ICoursewareManager>(); }
        }

        [Fact]
        public void UnpackSyncAndAsyncExtractsTheArchiveAndFailsOnMissingOrBrokenFiles()
        {
            TestLab.EnterPlayer();
            var labPath = TestLab.PackSample();
            // The unpack target is a folder named after the sample under the temp path. The
            // trailing slash lets file names be appended by plain concatenation.
            var unpackDir = Path.Combine(Path.GetTempPath(), "RalvoRoPlayerCore", "SimpleCircuit") + "/";
            Directory.CreateDirectory(unpackDir);
            // A leftover file placed before the first unpack. AssertSameFiles fails unless the
            // unpack clears the target folder, because the file lists must match the sample
            // exactly.
            File.WriteAllText(unpackDir + "stale.txt", "left from an older unpack");

            Assert.True(Player.UnpackCourseware(labPath));
            AssertSameFiles(PlayerScene.SampleFolder, unpackDir);

            // Removing the folder checks that the async path creates the target directory itself.
            Directory.Delete(unpackDir, true);
            Assert.True(UnpackAsync(labPath));
            AssertSameFiles(PlayerScene.SampleFolder, unpackDir);

            // Both failure inputs are tried with both the sync and the async form, and each must
            // report false instead of throwing.
            var broken = BrokenLab();
            var missing = Path.Combine(TestLab.NewTempDir(), "Missing.lab");
            Assert.False(Player.UnpackCourseware(missing));
            Assert.False(Player.UnpackCourseware(broken));
            Assert.False(UnpackAsync(missing));
            Assert.False(UnpackAsync(broken));
        }

        [Fact]
        public void LoadSyncAndAsyncFillsTheCourseModelFromTheFile()
        {
            TestLab.EnterPlayer();
            var labPath = TestLab.PackSample();
            Assert.True(Player.LoadCourseware(labPath));
            // true asks AssertSampleModel to also check the parameter editor data, which a full
            // load must fill.
            AssertSampleModel(Player.CourseMgr.CourseModel, labPath, true);

            // Resetting empties the current scene, so the async load below has to repopulate it
            // instead of passing on leftover state.
            Player.CourseMgr.ResetCourseware();
            Assert.Equal(0, Player.CourseMgr.CourseModel.CurScene.EquipObjectList.EquipObjectsCount);
            // A copy under another name shows that LabName, LabFilePath and LabFileName come from
            // the path just loaded, not from the earlier one.
            var copyPath = Path.Combine(TestLab.NewTempDir(), "SimpleCircuitCopy.lab");
            File.Copy(labPath, copyPath);
            // Nullable so the wait can tell "not called yet" apart from a false result.
            bool? loaded = null;
            Player.LoadCoursewareAsync(copyPath, ok => loaded = ok);
            Assert.True(TestLab.Until(() => loaded.HasValue));
            Assert.True(loaded.Value);
            AssertSampleModel(Player.CourseMgr.CourseModel, copyPath, true);

            loaded = null;
            Player.LoadCoursewareAsync(BrokenLab(), ok => loaded = ok);
            Assert.True(TestLab.Until(() => loaded.HasValue));
            Assert.False(loaded.Value);
            Assert.False(Player.LoadCourseware(BrokenLab()));
        }

        [Fact]
        public void ParseGivesACourseModelAndACourseContentWithoutOpeningTheFile()
        {
            TestLab.EnterPlayer();
            var labPath = TestLab.PackSample();
            // The copy is loaded as the open courseware while the original is parsed, so the two
            // models can be told apart by their paths.
            var openPath = Path.Combine(TestLab.NewTempDir(), "OpenCircuit.lab");
            File.Copy(labPath, openPath);
            Assert.True(Player.LoadCourseware(openPath));
            var current = Player.CourseMgr.CourseModel;
            CourseModel parsedModel = null;
            CourseContent parsedContent = null;
            string error = null;

            // The wait stops on either success or error; the later Assert.Null(error) decides
            // which one happened.
            Player.ParseCourseware(labPath, m => parsedModel = m, e => error = e);
            Assert.True(TestLab.Until(() => parsedModel != null || error != null));
            Player.ParseCourseContent(labPath, c => parsedContent = c, e => error = e);
            Assert.True(TestLab.Until(() => parsedContent != null || error != null));

            Assert.Null(error);
            // Parsing yields a separate model and leaves the manager's current model in place,
            // still pointing at the opened copy.
            Assert.NotSame(current, parsedModel);
            // false skips the parameter editor check for the parsed model; only the loaded copy is
            // checked for it below.
            AssertSampleModel(parsedModel, labPath, false);
            Assert.Same(current, Player.CourseMgr.CourseModel);
            AssertSampleModel(current, openPath, true);

            Assert.Equal("2.0.0", parsedContent.LabFileVersion);
            Assert.Equal("Physics", parsedContent.Settings.Common.Subject);
            Assert.Equal(1, parsedContent.CurScene.ID);
            // Ordered by SampleOrder so the comparison does not depend on the order the list
            // returns its objects.
            Assert.Equal(new[] { Sample.Battery, Sample.Switch, Sample.Bulb, Sample.Beaker },
                parsedContent.CurScene.EquipObjectList.GetAllEquipObjects().Select(o => o.GUID).OrderBy(SampleOrder));
            Assert.Equal(4, parsedContent.CurScene.EquipTemplateList.EquipTemplatesCount);
        }

        [Fact]
        public void ParsingAFileLeavesTheOpenCoursewareSavingItsOwnData()
        {
            TestLab.EnterPlayer();
            var openPath = Path.Combine(TestLab.NewTempDir(), "EditedCircuit.lab");
            File.Copy(TestLab.PackSample(), openPath);
            Assert.True(Player.LoadCourseware(openPath));
            var current = Player.CourseMgr.CourseModel;
            // The open model is edited in memory only. These deletions must survive a parse of
            // another file and end up in the next save.
            current.Report.DeleteReport(Sample.Report);
            Assert.True(current.StepRule.DeleteStep(Sample.ConnectStep));

            CourseModel parsed = null;
            // A fresh pack of the sample still holds the report, so the parse read the file and
            // did not reuse the edited open model.
            Player.ParseCourseware(TestLab.PackSample(), m => parsed = m, null);
            Assert.True(TestLab.Until(() => parsed != null));
            Assert.NotNull(parsed.Report.GetReport(Sample.Report));

            // The path returned by TestLab.Save is loaded back; it must carry the edits, not the
            // parsed file's data.
            Assert.True(Player.LoadCourseware(TestLab.Save(TestLab.NewTempDir(), "EditedCircuit")));
            Assert.Empty(Player.CourseMgr.CourseModel.Report.Reports);
            // Only the second of the sample's two steps remains once the connect step is deleted.
            Assert.Equal(new[] { "闭合开关" }, Player.CourseMgr.CourseModel.StepRule.Steps.Select(s => s.StepTitle));
        }

        [Fact]
        public void ParseReportsAnEmptyPathAMissingFileABrokenArchiveAndAMissingDataFile()
        {
            TestLab.EnterPlayer();
            // Two crafted archives: one with no data file at all, and one whose main.ndlab holds
            // only a version field set to 3.0.0.
            var noData = Path.Combine(TestLab.NewTempDir(), "NoData.lab");
            var newer = Path.Combine(TestLab.NewTempDir(), "NewerVersion.lab");
            using (var zip = System.IO.Compression.ZipFile.Open(noData, System.IO.Compression.ZipArchiveMode.Create))
            {
                zip.CreateEntry("readme.txt");
            }
            using (var zip = System.IO.Compression.ZipFile.Open(newer, System.IO.Compression.ZipArchiveMode.Create))
            using (var writer = new StreamWriter(zip.CreateEntry("main.ndlab").Open()))
            {
                writer.Write("{\"version\":\"3.0.0\"}");
            }
            // Each early failure has its own message, and ParseCourseware and ParseCourseContent
            // must both return the same one.
            var cases = new[]
            {
                Tuple.Create("", "lab file path is empty or null."),
                Tuple.Create(Path.Combine(TestLab.NewTempDir(), "Missing.lab"), "lab file does not exist."),
                Tuple.Create(BrokenLab(), "unpack lab file error."),
            };
            foreach (var c in cases)
            {
                Assert.Equal(c.Item2, ParseError(c.Item1, false));
                Assert.Equal(c.Item2, ParseError(c.Item1, true));
            }
            // A readable archive without a usable data file fails one stage later with the data
            // file message. The 3.0.0 archive is checked only through ParseCourseContent.
            Assert.Equal("parse lab data file error.", ParseError(noData, true));
            Assert.Equal("parse lab data file error.", ParseError(noData, false));
            Assert.Equal("parse lab data file error.", ParseError(newer, true));
            Assert.False(Player.LoadCourseware(noData));
        }

        [Fact]
        public void SaveWritesTheLabWithProgressAndReopeningGivesTheEdits()
        {
            var model = TestLab.OpenSample();
            var dst = TestLab.NewTempDir();
            var errors = new List<string>();
            // An empty folder or an empty name is rejected through the error callback alone.
            // Neither the finished nor the progress callback runs, so errors ends up holding
            // exactly the two messages.
            Player.SaveCourseware("", "Saved", ok => errors.Add("finished"), p => errors.Add("progress"), errors.Add);
            Player.SaveCourseware(dst, "", ok => errors.Add("finished"), p => errors.Add("progress"), errors.Add);
            Assert.Equal(Enumerable.Repeat("dstDirPath or fileName for saving courseware is null or empty", 2), errors);

            // Each edit below touches a different part of the model: settings, a template count,
            // chart data, a step, a report, copied parameters, a deleted object and a moved scene
            // object. The reopen then checks each part was written.
            model.Settings.Common.XianShiDuShu = false;
            model.CurScene.EquipTemplateList.GetEquipTemplate(Sample.BatteryTemplate).NumCount = 5;
            model.ExperData.ChartData = "{\"Type\":\"Bar\"}";
            var step = model.StepRule.GetStep(Sample.ConnectStep);
            step.StepTitle = "接好电路";
            Assert.True(model.StepRule.ModifyStep(step));
            var report = model.Report.GetReport(Sample.Report);
            report.StepTitle = "开关闭合以后";
            model.Report.ModifyReport(report);
            // Copies the battery's extra parameters onto the switch; the reopen checks the
            // switch's Voltage IsShow value.
            model.CopyEquipExparam(Sample.Battery, Sample.Switch);
            var beaker = model.CurScene.EquipObjectList.GetEquipObject(Sample.Beaker);
            model.CurScene.EquipObjectList.UpdateEquipObject(beaker, SceneEditCommand.LabObjDelete.ToString(), Sample.Beaker);
            var battery = Singleton<LabObjectManager>.Instance.GetLabObjGoByID(Sample.Battery);
            // The scene object is moved directly, so the reopened position can only match movedTo
            // if the save reads positions back from the scene.
            battery.transform.position += new UnityEngine.Vector3(0.2f, 0, 0);
            var movedTo = battery.transform.position;
            Assert.True(model.IsDirty);

            // the application's Lua runtime hands the equipment's current state to the save
            var lua = TestLab.Resolve<IVLabLuaListener>();
            // Returns state for the switch only and an empty string for the others. The reopen
            // asserts that the switch's IsClosed flag came from here.
            Func<string, string> luaState = guid => guid == Sample.Switch ? "{\"LuaData\":{\"objectData\":{\"IsClosed\":true}}}" : string.Empty;
            var progress = new List<float>();
            bool? saved = null;
            lua.AddListenerOnGetEquipDataByID(luaState);
            // The listener is removed in finally so a failing save does not leave it attached.
            try
            {
                Player.SaveCourseware(dst, "SavedCircuit", ok => saved = ok, progress.Add, errors.Add);
            }
            finally
            {
                lua.RemoveListenerOnGetEquipDataByID(luaState);
            }
            Assert.True(TestLab.Until(() => saved.HasValue));
            Assert.True(saved.Value);
            // Progress is reported exactly twice, first 0.7 and then 1.0.
            Assert.Equal(new[] { 0.7f, 1.0f }, progress);
            // errors still holds only the two validation messages from the start, so the save
            // itself reported none.
            Assert.Equal(2, errors.Count);
            // The model stores the saved path with forward slashes.
            var savedPath = Path.Combine(dst, "SavedCircuit.lab").Replace("\\", "/");
            Assert.True(File.Exists(savedPath));
            // After a successful save the model points at the new file, takes its name and is no
            // longer dirty.
            Assert.Equal(savedPath, model.LabFilePath);
            Assert.Equal("SavedCircuit", model.LabName);
            Assert.False(model.IsDirty);

            TestLab.EnterPlayer();
            var reopened = TestLab.Open(savedPath);
            Assert.False(reopened.Settings.Common.XianShiDuShu);
            Assert.Equal("Physics", reopened.Settings.Common.Subject);
            Assert.Equal(5, reopened.CurScene.EquipTemplateList.GetEquipTemplate(Sample.BatteryTemplate).NumCount);
            Assert.Equal("{\"Type\":\"Bar\"}", reopened.ExperData.ChartData);
            // Page tables that were not edited come back unchanged.
            Assert.Equal(new[] { "table-voltage" }, reopened.ExperData.PageTableIds);
            Assert.Equal(new[] { "接好电路", "闭合开关" }, reopened.StepRule.Steps.Select(s => s.StepTitle));
            Assert.Equal("开关闭合以后", reopened.Report.GetReport(Sample.Report).StepTitle);
            Assert.Equal("True", ParaDataEditorManager.Instance.GetValue(Sample.Switch, "Voltage", "IsShow"));
            Assert.Equal(movedTo, Singleton<LabObjectManager>.Instance.GetLabObjGoByID(Sample.Battery).transform.position);
            var objects = reopened.CurScene.EquipObjectList;
            // The beaker is gone, and the bulb still holds the lamp holder as its only slave.
            Assert.Equal(new[] { Sample.Battery, Sample.Switch, Sample.Bulb }, objects.GetAllEquipObjects().Select(o => o.GUID).OrderBy(SampleOrder));
            Assert.Equal(Sample.LampHolder, objects.GetEquipObject(Sample.Bulb).GetAllSlaves().Single().GUID);
            Assert.True(objects.GetEquipObject(Sample.Switch).IsFixed);
            Assert.True((bool)objects.GetEquipObject(Sample.Switch).BaseJsonData["LuaData"]["objectData"]["IsClosed"]);
            // All four templates remain, including the beaker's, even though its object was
            // deleted.
            Assert.Equal(4, reopened.CurScene.EquipTemplateList.EquipTemplatesCount);
        }

        [Fact]
        public void CreateABlankCoursewareAddEquipmentSaveAndReopen()
        {
            TestLab.EnterPlayer();
            // A courseware is loaded first so that CreateCourseware can be seen replacing it with
            // a blank one.
            Assert.True(Player.LoadCourseware(TestLab.PackSample()));
            var manager = Manager;
            manager.CreateCourseware();
            var model = manager.CourseModel;
            // A blank model has a default name, no file path, an existing resource folder, an
            // empty unpack folder and no content.
            Assert.Equal("预览文档", model.LabName);
            Assert.Equal(string.Empty, model.LabFilePath);
            Assert.True(Directory.Exists(model.LabResourcePath));
            Assert.Empty(Directory.GetFiles(model.LabUnpackPath));
            Assert.Equal(0, model.CurScene.EquipObjectList.EquipObjectsCount);
            Assert.Equal(0, model.CurScene.EquipTemplateList.EquipTemplatesCount);
            Assert.Empty(model.StepRule.Steps);
            Assert.Empty(model.Report.Reports);
            Assert.Equal(0, model.ExperData.PageTableIdsCount);

            // The template is added to the scene before the object that refers to it by
            // TemplateGUID.
            var template = manager.CreateEquipTemplate("Switch", 102);
            model.CurScene.EquipTemplateList.UpdateEquipTemplate(template, SceneEditCommand.EquipToEditorParticleEquipCreate.ToString(), template.GUID);
            var guid = Guid.NewGuid().ToString();
            var equip = manager.CreateEquipObject(guid, template, "Switch", 102);
            model.CurScene.EquipObjectList.UpdateEquipObject(equip, SceneEditCommand.EquipToScene.ToString(), guid);
            Assert.True(model.IsDirty);

            var labPath = TestLab.Save(TestLab.NewTempDir(), "BlankCircuit");

            TestLab.EnterPlayer();
            var reopened = TestLab.Open(labPath);
            // Saving sets the name from the file name that was given.
            Assert.Equal("BlankCircuit", reopened.LabName);
            Assert.Equal(template.GUID, reopened.CurScene.EquipTemplateList.GetAllEquipTemplates().Single().GUID);
            var reopenedEquip = reopened.CurScene.EquipObjectList.GetAllEquipObjects().Single();
            Assert.Equal(guid, reopenedEquip.GUID);
            Assert.Equal("Switch", reopenedEquip.EquipCode);
            Assert.Equal(102, reopenedEquip.EquipTypeId);
            Assert.Equal(template.GUID, reopenedEquip.TemplateGUID);
            // The object also exists in the scene after the reopen.
            Assert.NotNull(Singleton<LabObjectManager>.Instance.GetLabObjGoByID(guid));
        }

        [Fact]
        public void CreateEquipTemplateBuildsTheBaseJsonForEachOverload()
        {
            TestLab.EnterPlayer();
            var manager = Manager;

            // This overload gives a fresh GUID and a count of 1. NumberText here is E1, S1 or B1
            // in an empty player, while the next test, with the sample open, gets E2, S2 or B2.
            var byCode = manager.CreateEquipTemplate("DryBattery", 101);
            Assert.True(Guid.TryParse(byCode.GUID, out _));
            Assert.Equal(1, byCode.NumCount);
            AssertBaseJson(byCode.EquipData, byCode.GUID, 101, true, "DryBatteryAgent", "E", "E1", "干电池");

            var equip = manager.CreateEquipObject("Switch", 102);
            // Builds a template from an existing object under a given GUID, taking the code and
            // type from that object.
            var fromObject = manager.CreateEquipTemplate("0f1e2d3c-0000-4000-8000-000000000001", equip);
            Assert.Equal("Switch", fromObject.EquipCode);
            AssertBaseJson(fromObject.EquipData, "0f1e2d3c-0000-4000-8000-000000000001", 102, true, "SwitchAgent", "S", "S1", "开关");

            // Copies the GUID and base JSON from the given data and sets the limit, count and
            // fixed flags from the arguments. Null data gives null.
            var fromData = manager.CreateEquipTemplate(CourseEquipTemplateType.TemplateEquip, true, 4, true, byCode.EquipData);
            Assert.True(fromData.IsNotLimit);
            Assert.Equal(4, fromData.NumCount);
            Assert.True(fromData.IsFixed);
            Assert.Equal(byCode.GUID, fromData.GUID);
            Assert.Equal(byCode.EquipData.CommonJsonData.BaseJsonStr, fromData.EquipData.CommonJsonData.BaseJsonStr);
            Assert.Null(manager.CreateEquipTemplate(CourseEquipTemplateType.ObjectEquip, false, 1, false, null));

            // A drug template takes its container's code and type (Beaker, 104). Null drug data
            // gives a template with an empty code instead of null.
            var drug = manager.CreateEquipTemplate(VLabResourceCenter.Instance.GetDrugByCode("NaClSolution"));
            Assert.Equal("Beaker", drug.EquipCode);
            Assert.Equal(104, drug.EquipTypeID);
            Assert.Equal("NaClSolution", drug.DrugCfg.Code);
            AssertBaseJson(drug.EquipData, drug.GUID, 104, true, "BeakerAgent", "B", "B1", "烧杯");
            Assert.True(string.IsNullOrEmpty(manager.CreateEquipTemplate((ModuleDrugData)null).EquipCode));
        }

        [Fact]
        public void CreateEquipObjectDrugObjectAndEquipDataBuildTheBaseJson()
        {
            TestLab.OpenSample();
            var manager = Manager;

            var byCode = manager.CreateEquipObject("DryBattery", 101);
            AssertBaseJson(byCode.EquipData, byCode.GUID, 101, true, "DryBatteryAgent", "E", "E2", "干电池");

            var template = manager.CourseModel.CurScene.EquipTemplateList.GetEquipTemplate(Sample.BatteryTemplate);
            // Built from the sample's battery template: NewCreate is false here, and the
            // template's Voltage of 1.5 is carried into the object's Lua data.
            var fromTemplate = manager.CreateEquipObject("5a5a5a5a-0000-4000-8000-000000000002", template, "DryBattery", 101);
            Assert.Equal(Sample.BatteryTemplate, fromTemplate.TemplateGUID);
            AssertBaseJson(fromTemplate.EquipData, "5a5a5a5a-0000-4000-8000-000000000002", 101, false, "DryBatteryAgent", "E", "E2", "干电池");
            Assert.Equal(1.5, (double)fromTemplate.EquipData.BaseJsonData["LuaData"]["objectData"]["Voltage"]);

            // An unknown code still yields base JSON with the type id and the extra string under
            // LuaData.ExtData, but without the agent and naming fields.
            var withExt = manager.CreateEquipObject("5a5a5a5a-0000-4000-8000-000000000003", "Unknown", 999, "{\"Wire\":2}");
            var ext = JsonMapper.ToObject(withExt.EquipData.CommonJsonData.BaseJsonStr);
            Assert.Equal("{\"Wire\":2}", (string)ext["LuaData"]["ExtData"]);
            Assert.Equal(999, (int)ext["LabObjectType"]);
            Assert.False(ext.ContainsKey("LuaAgent") || ext.ContainsKey("NumberName") || ext.ContainsKey("ObjName"));

            var drug = manager.CreateDrugObject(VLabResourceCenter.Instance.GetDrugByCode("NaClSolution"));
            Assert.Equal("Beaker", drug.EquipCode);
            Assert.Equal("NaClSolution", drug.DrugCfg.Code);
            AssertBaseJson(drug.EquipData, drug.GUID, 104, true, "BeakerAgent", "B", "B2", "烧杯");
            // Builds a drug object from a parsed config. A null config gives null, while null
            // module drug data gives an object with an empty code.
            var byCfg = manager.CreateDrugObject(AbstractDrugCfg.Parse("{\"Code\":\"NaClSolution\",\"ContainerCode\":\"Beaker\",\"DependentCodes\":[]}"));
            Assert.Equal("NaClSolution", byCfg.DrugCfg.Code);
            Assert.Null(manager.CreateDrugObject((AbstractDrugCfg)null));
            Assert.True(string.IsNullOrEmpty(manager.CreateDrugObject((ModuleDrugData)null).EquipCode));

            var data = manager.CreateEquipData("5a5a5a5a-0000-4000-8000-000000000004", VLabResourceCenter.Instance.GetEquipmentMetaDataByCode("Switch"));
            Assert.Equal("Switch", data.EquipCode);
            AssertBaseJson(data, "5a5a5a5a-0000-4000-8000-000000000004", 102, true, "SwitchAgent", "S", "S2", "开关");
            // Null metadata gives data with an empty code, not null.
            Assert.True(string.IsNullOrEmpty(manager.CreateEquipData("x", null).EquipCode));
        }

        [Fact]
        public void CheckEquipDataSameComparesCodeDrugObjectDataAndEditorFlags()
        {
            TestLab.EnterPlayer();
            var manager = Manager;
            Assert.True(manager.LoadCourseware(TestLab.PackSample()));
            var scene = manager.CourseModel.CurScene;
            var battery = scene.EquipObjectList.GetEquipObject(Sample.Battery).EquipData;
            var batteryTemplate = scene.EquipTemplateList.GetEquipTemplate(Sample.BatteryTemplate);

            Assert.True(manager.CheckEquipDataSame(battery, battery));
            // An object and its own template compare equal; a null, a different code or a fresh
            // object of the same code compare unequal.
            Assert.True(manager.CheckEquipDataSame(battery, batteryTemplate.EquipData));
            Assert.False(manager.CheckEquipDataSame(battery, null));
            Assert.False(manager.CheckEquipDataSame(battery, scene.EquipObjectList.GetEquipObject(Sample.Switch).EquipData));
            Assert.False(manager.CheckEquipDataSame(battery, manager.CreateEquipObject("DryBattery", 101).EquipData));
            var beaker = scene.EquipObjectList.GetEquipObject(Sample.Beaker).EquipData;
            // The sample beaker also differs from a fresh beaker of the same code.
            Assert.False(manager.CheckEquipDataSame(beaker, manager.CreateEquipObject("Beaker", 104).EquipData));

            // A copy built from the template starts out different and becomes equal only after
            // CopyEquipExparam copies the battery's extra parameters onto it.
            var copy = manager.CreateEquipObject(Guid.NewGuid().ToString(), batteryTemplate, "DryBattery", 101);
            Assert.False(manager.CheckEquipDataSame(battery, copy.EquipData));
            manager.CourseModel.CopyEquipExparam(Sample.Battery, copy.GUID);
            Assert.True(manager.CheckEquipDataSame(battery, copy.EquipData));
        }

        [Fact]
        public void ParseResListsEquipmentAndDrugsOnceByCourseAndByContent()
        {
            TestLab.EnterPlayer();
            var parser = TestLab.Resolve<ICoursewareParser>();
            var labPath = TestLab.PackSample();
            // Each resource is listed once by type and code, including the lamp holder held as a
            // slave and the drug in the beaker.
            var expected = new[]
            {
                "Equipment:DryBattery", "Equipment:Switch", "Equipment:SmallBulb", "Equipment:LampHolder",
                "Equipment:Beaker", "Drug:NaClSolution",
            };

            List<LabResource> byCourse;
            Assert.True(parser.ParseResByCourse(labPath, out byCourse));
            Assert.Equal(expected.OrderBy(s => s), Names(byCourse));
            List<LabResource> byContent;
            // The by-content form takes the data file path that GetLabDataFilePath derives from
            // the lab path, not the lab file itself.
            Assert.True(parser.ParseResByContent(CourseModel.GetLabDataFilePath(labPath), out byContent));
            Assert.Equal(expected.OrderBy(s => s), Names(byContent));

            List<LabResource> asyncCourse = null;
            List<LabResource> asyncContent = null;
            // Failure maps to an empty list so the wait still ends, and the name comparison then
            // fails.
            parser.ParseResByCourseAsync(labPath, (ok, res) => asyncCourse = ok ? res : new List<LabResource>());
            Assert.True(TestLab.Until(() => asyncCourse != null));
            parser.ParseResByContentAsync(CourseModel.GetLabDataFilePath(labPath), (ok, res) => asyncContent = ok ? res : new List<LabResource>());
            Assert.True(TestLab.Until(() => asyncContent != null));
            Assert.Equal(expected.OrderBy(s => s), Names(asyncCourse));
            Assert.Equal(expected.OrderBy(s => s), Names(asyncContent));

            List<LabResource> none;
            // On failure the out list is empty, not null.
            Assert.False(parser.ParseResByCourse(BrokenLab(), out none));
            Assert.Empty(none);
            Assert.False(parser.ParseResByContent(Path.Combine(TestLab.NewTempDir(), "main.ndlab"), out none));
            Assert.Empty(none);
        }

        [Fact]
        public void ResolveEquipmentsFromFileGivesEachTypeOnceAlsoOnASavedFile()
        {
            TestLab.OpenSample();
            // Five type ids, one per equipment type in the sample; 201 belongs to the lamp holder
            // slave.
            var expected = new[] { 101, 102, 103, 104, 201 };
            var fromSample = LabFileHelper.ResolveEquipmentsFromFile(Path.Combine(PlayerScene.SampleFolder, "main.ndlab"));
            Assert.Equal(expected, fromSample.Select(e => e.EquipTypeID).OrderBy(i => i));
            Assert.Equal("LampHolder", fromSample.Single(e => e.EquipTypeID == 201).EquipCode);

            // The file written by a save must resolve to the same set as the sample's data file.
            TestLab.Save(TestLab.NewTempDir(), "ResolvedCircuit");
            var fromSaved = LabFileHelper.ResolveEquipmentsFromFile(Player.CourseMgr.CourseModel.LabDataFilePath);
            Assert.Equal(expected, fromSaved.Select(e => e.EquipTypeID).OrderBy(i => i));
        }

        #region helpers

        /// <summary>
        /// Checks the values the sample is known to hold. withEditorData adds the parameter editor
        /// check, which the parsed model is not checked for.
        /// </summary>
        private static void AssertSampleModel(CourseModel model, string labPath, bool withEditorData)
        {
            Assert.Equal(Path.GetFileNameWithoutExtension(labPath), model.LabName);
            // LabFilePath is compared in its forward-slash form.
            Assert.Equal(labPath.Replace("\\", "/"), model.LabFilePath);
            Assert.Equal(Path.GetFileName(labPath), model.LabFileName);
            Assert.Equal("2.0.0", model.LabFileVersion);
            Assert.Equal(2, model.MajorVersion);
            Assert.Equal("Physics", model.Settings.Common.Subject);
            Assert.True(model.Settings.Common.XianShiDuShu);
            Assert.True(model.Settings.Circuit.XianShiDaoXianDianLiu);
            Assert.Equal(9.8f, model.Settings.Mechanics.ZhongLiJiaSuDu);
            Assert.True(model.Settings.Chemistry.GetChemContainerShowState(Sample.Beaker));
            Assert.Equal(1, model.CurScene.ID);
            Assert.Equal(45f, model.CurScene.CameraSetting.FieldOfView);
            AssertSampleEquipment(model.CurScene);
            if (withEditorData)
            {
                Assert.Equal("True", ParaDataEditorManager.Instance.GetValue(Sample.Battery, "Voltage", "IsEditor"));
            }
            Assert.Equal(new[] { "table-voltage" }, model.ExperData.PageTableIds);
            Assert.Contains("Points", model.ExperData.ChartData);
            Assert.Equal(new[] { "连接电路", "闭合开关" }, model.StepRule.Steps.Select(s => s.StepTitle));
            Assert.Equal("闭合开关", model.Report.GetReport(Sample.Report).StepTitle);
            Assert.Equal(2, model.Report.GetReport(Sample.Report).Questions.Single().AnswersCount);
        }

        private static void AssertSampleEquipment(CourseScene scene)
        {
            // Sorted by SampleOrder so indexes 0 to 3 are the battery, switch, bulb and beaker;
            // the indexed checks below rely on this.
            var objects = scene.EquipObjectList.GetAllEquipObjects().OrderBy(o => SampleOrder(o.GUID)).ToList();
            Assert.Equal(new[] { Sample.Battery, Sample.Switch, Sample.Bulb, Sample.Beaker }, objects.Select(o => o.GUID));
            Assert.Equal(new[] { "DryBattery", "Switch", "SmallBulb", "Beaker" }, objects.Select(o => o.EquipCode));
            Assert.Equal(new[] { false, true, false, false }, objects.Select(o => o.IsFixed));
            Assert.Equal(Sample.LampHolder, objects[2].GetAllSlaves().Single().GUID);
            Assert.Equal("LampHolder", objects[2].GetAllSlaves().Single().EquipCode);
            Assert.Equal("NaClSolution", objects[3].DrugCfg.Code);
            Assert.Equal(Sample.BatteryTemplate, objects[0].TemplateGUID);
            var templates = scene.EquipTemplateList.GetAllEquipTemplates().ToList();
            Assert.Equal(new[] { "Beaker", "DryBattery", "SmallBulb", "Switch" }, templates.Select(t => t.EquipCode).OrderBy(c => c));
            // Templates can also be looked up by type id; 104 is the beaker's.
            Assert.True(scene.EquipTemplateList.GetEquipTemplate(104).IsNotLimit);
        }

        /// <summary>
        /// Position in the fixed sample order. A GUID outside the four gives -1, so it sorts first.
        /// </summary>
        private static int SampleOrder(string guid)
        {
            return Array.IndexOf(new[] { Sample.Battery, Sample.Switch, Sample.Bulb, Sample.Beaker }, guid);
        }

        private static void AssertBaseJson(CourseEquipData data, string guid, int typeId, bool newCreate,
            string luaAgent, string numberName, string numberText, string objName)
        {
            // Requires the GUID on the data and the GUID inside its base JSON string to agree,
            // along with the type, the NewCreate flag and the naming fields.
            var json = JsonMapper.ToObject(data.CommonJsonData.BaseJsonStr);
            Assert.Equal(guid, data.GUID);
            Assert.Equal(guid, (string)json["GUID"]);
            Assert.Equal(typeId, (int)json["LabObjectType"]);
            Assert.Equal(newCreate, (bool)json["LuaData"]["NewCreate"]);
            Assert.Equal(luaAgent, (string)json["LuaAgent"]);
            Assert.Equal(numberName, (string)json["NumberName"]);
            Assert.Equal(numberText, (string)json["NumberText"]);
            Assert.Equal(objName, (string)json["ObjName"]);
        }

        /// <summary>
        /// Compares top-level file names and bytes only; subfolders are not compared.
        /// </summary>
        private static void AssertSameFiles(string expectedDir, string actualDir)
        {
            var expected = Directory.GetFiles(expectedDir).Select(Path.GetFileName).OrderBy(n => n).ToList();
            Assert.Equal(expected, Directory.GetFiles(actualDir).Select(Path.GetFileName).OrderBy(n => n));
            foreach (var name in expected)
            {
                Assert.Equal(File.ReadAllBytes(Path.Combine(expectedDir, name)), File.ReadAllBytes(Path.Combine(actualDir, name)));
            }
        }

        /// <summary>
        /// Turns the callback result into a return value by waiting until the callback has set it.
        /// </summary>
        private static bool UnpackAsync(string labPath)
        {
            bool? result = null;
            Player.UnpackCoursewareAsync(labPath, ok => result = ok);
            Assert.True(TestLab.Until(() => result.HasValue));
            return result.Value;
        }

        /// <summary>
        /// Runs either parse and returns its error message. It asserts the success callback never
        /// ran, so a parse that succeeds fails the test.
        /// </summary>
        private static string ParseError(string labPath, bool content)
        {
            string error = null;
            bool finished = false;
            if (content)
            {
                Player.ParseCourseContent(labPath, c => finished = true, e => error = e);
            }
            else
            {
                Player.ParseCourseware(labPath, m => finished = true, e => error = e);
            }
            Assert.True(TestLab.Until(() => finished || error != null));
            Assert.False(finished);
            return error;
        }

        /// <summary> A .lab file that is not a zip archive. </summary>
        private static string BrokenLab()
        {
            var path = Path.Combine(TestLab.NewTempDir(), "Broken.lab");
            File.WriteAllText(path, "not a zip archive");
            return path;
        }

        /// <summary>
        /// Renders each resource as type:code and sorts the result, so order is ignored but a
        /// duplicate shows up as an extra entry.
        /// </summary>
        private static IEnumerable<string> Names(IEnumerable<LabResource> resources)
        {
            return resources.Select(r => r.ResType + ":" + r.ResCode).OrderBy(s => s);
        }

        #endregion
    }
}

/*
 * Tests that open the sample courseware through TestLab, change one part of the resulting
 * CourseModel, and check the result. Some tests compare the model with the raw main.ndlab JSON of
 * the sample folder. Others save through ICoursewareManager and then read the saved .lab archive's
 * entries or reload it. The tests share TestLab's static player state, so each opens the sample
 * afresh, and every reload calls EnterPlayer before Open. The usual order of calls is change, Save
 * into a new temp folder, then Reload or ReadEntry on the returned path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using LabStepComponent.Model;
using Newtonsoft.Json.Linq;
using PlayerHost;
using RalvoRo.LabEvent;
using RalvoRo.PlayerCore.Courseware;
using RalvoRo.PlayerCore.Player;
using UnityEngine;
using Xunit;

namespace RalvoRo.PlayerCore.Tests
{
    /// <summary>
    /// The course model, loaded from the sample courseware as the player opens it: settings, equipment and
    /// groups, step rules, reports, teaching info, experiment data, resources, camera setting, the combination scene,
    /// and what a save through ICoursewareManager writes into the .lab.
    /// </summary>
    public class CourseModelTests
    {
        // GUIDs of the sample courseware (examples/PlayerHost/Sample/SimpleCircuit)
        private const string BeakerTemplate = "8d9c5de1-a71a-4fe2-8dbf-1b050881120d";
        /// <summary>
        /// Fixed GUIDs from the sample courseware, so tests can look up a step, sub-step, condition
        /// group, condition, knowledge card or faulty operation directly instead of by position.
        /// </summary>
        private const string ConnectSubStep = "6fddec11-d2f3-4a67-a226-6938e1dcc094";
        private const string CloseStep = "9bd98c34-5d86-4bb4-a232-ed53049274b7";
        private const string ConnectGroup = "d4222f2e-05a1-4181-a1c2-075ebdfee616";
        private const string CircuitCondition = "5b3c2e57-4f0e-4a8c-b0a1-7d2f0c9e6a11";
        private const string Card = "0c8e1f2a-3b4d-4e5f-8a9b-1c2d3e4f5a61";
        private const string SwitchFault = "8a0a321e-09ee-48c9-89cd-0139893bdb18";
        private const string AmmeterFault = "0477e3a7-3ae8-4892-bb59-806a9639c6ff";
        /// <summary>
        /// Leading token of a condition-group string; the AndOr test shows SetConitions keeps it at
        /// the front when it rewrites the group's conditions.
        /// </summary>
        private const string KeepConditionsGuid = "e4b7c731-82d9-4b6c-8316-123456789000";

        /// <summary>
        /// Resolved again on every read rather than cached, so it returns whatever TestLab has
        /// registered at the time of the call.
        /// </summary>
        private static ICoursewareManager Manager
        {
            get { return TestLab.Resolve<ICoursewareManager>(); }
        }

        #region Settings

        /// <summary>
        /// Each settings group is checked against the sample's values, then changed once; the two
        /// lists record listener events and the names passed to SettingChanged.
        /// </summary>
        [Fact]
        public void EachSettingGroupIsReadAsInTheFileAndItsChangeFiresTheChangeEvents()
        {
            var settings = TestLab.OpenSample().Settings;
            var changed = new List<string>();
            var events = new List<string>();
            // Held in a variable so that the same handler can be removed before the lists are
            // compared.
            Action<string> onChanged = changed.Add;
            settings.SettingChanged += onChanged;

            Assert.Equal("Physics", settings.Common.Subject);
            Assert.True(settings.Common.XianShiDuShu);
            settings.Common.OnXianShiDuShuChanged.AddListener(v => events.Add("DuShu " + v));
            settings.Common.XianShiDuShu = false;
            // A second assignment of the same value adds nothing: the expected lists hold a single
            // DuShu entry and a single XianShiDuShu entry.
            settings.Common.XianShiDuShu = false;

            Assert.True(settings.Circuit.XianShiDaoXianDianLiu);
            settings.Circuit.OnXianShiDaoXianDianLiuChange.AddListener(v => events.Add("DianLiu " + v));
            settings.Circuit.XianShiDaoXianDianLiu = false;

            Assert.False(settings.Optics.XianShiJiaoDu);
            settings.Optics.OnXianShiJiaoDuChanged.AddListener(v => events.Add("JiaoDu " + v));
            settings.Optics.XianShiJiaoDu = true;

            Assert.Equal(9.8f, settings.Mechanics.ZhongLiJiaSuDu);
            Assert.Equal(TrajactoryType.fullline, settings.Mechanics.TrajactoryType);
            Assert.Equal(TrajactoryColor.blue, settings.Mechanics.TrajactoryColorType);
            settings.Mechanics.OnZhongLiJiaSuDuChanged.AddListener(v => events.Add("ZhongLi " + v));
            settings.Mechanics.ZhongLiJiaSuDu = 1.6f;

            Assert.True(settings.Chemistry.XianShiNongDu);
            Assert.True(settings.Chemistry.GetChemContainerShowState(Sample.Beaker));
            // Built directly over data whose container setting is null, which makes
            // GetChemContainerShowState return false for any container.
            var noContainers = new LabModel_2_0_0.ChemistrySettingData { ChemContainerSetting = null };
            Assert.False(new CourseChemistrySettingV20(settings, noContainers).GetChemContainerShowState(Sample.Beaker));
            // No listener is attached here, so this change appears only in the SettingChanged
            // names and not in the events list.
            settings.Chemistry.XianShiNongDu = false;

            Assert.False(settings.Magnetism.XianShiCiGanXian);
            settings.Magnetism.OnXianShiCiGanXianChanged.AddListener(v => events.Add("CiGanXian " + v));
            settings.Magnetism.XianShiCiGanXian = true;

            Assert.Equal(1, settings.Time.Speed);
            // The speed change fires no SettingChanged name, as the expected names list at the end
            // shows.
            settings.Time.Speed = 4;
            Assert.Equal(4, settings.Time.Speed);

            settings.SettingChanged -= onChanged;
            // Entries come in the order the assignments were made, one for each real change.
            Assert.Equal(new[] { "DuShu False", "DianLiu False", "JiaoDu True", "ZhongLi 1.6", "CiGanXian True" }, events);
            Assert.Equal(new[] { "XianShiDuShu", "XianShiDaoXianDianLiu", "XianShiJiaoDu", "ZhongLiJiaSuDu", "XianShiNongDu", "XianShiCiGanXian" }, changed);
        }

        /// <summary>
        /// The dirty flag and the reset or recover pair are checked, together with the sequence of
        /// StateChangedHandler values.
        /// </summary>
        [Fact]
        public void ASettingChangeMakesTheCourseDirtyAndResetOrRecoverSetsTheSettingsBack()
        {
            var model = TestLab.OpenSample();
            var states = new List<bool>();
            EventHandler<CourseStateChangedEventArgs> onState = (s, e) => states.Add(e.IsDirty);
            model.StateChangedHandler += onState;
            Assert.False(model.IsDirty);

            model.Settings.Time.Speed = 4;
            Assert.True(model.IsDirty);
            // ResetState clears the dirty flag without touching the speed of 4, which
            // RecoverLastSettings later brings back.
            model.ResetState();
            Assert.False(model.IsDirty);

            model.Settings.Mechanics.ZhongLiJiaSuDu = 1.6f;
            // ResetSettings puts in defaults that differ from the sample file (speed 1,
            // XianShiDuShu false, container hidden) and marks the course dirty.
            model.ResetSettings();
            Assert.True(model.IsDirty);
            Assert.Equal(1, model.Settings.Time.Speed);
            Assert.False(model.Settings.Common.XianShiDuShu);
            Assert.False(model.Settings.Chemistry.GetChemContainerShowState(Sample.Beaker));

            // Recovery restores the values held at the ResetState call: the speed of 4 set before
            // it returns, while the gravity of 1.6 set after it is gone and 9.8 is back.
            model.RecoverLastSettings();
            Assert.Equal(4, model.Settings.Time.Speed);
            Assert.Equal(9.8f, model.Settings.Mechanics.ZhongLiJiaSuDu);
            Assert.True(model.Settings.Common.XianShiDuShu);
            Assert.True(model.Settings.Chemistry.GetChemContainerShowState(Sample.Beaker));

            model.StateChangedHandler -= onState;
            // Five changes give only three entries, because the event is raised only when IsDirty
            // flips; the gravity change and the reset hit an already dirty course.
            Assert.Equal(new[] { true, false, true }, states);
        }

        [Fact]
        public void ChangedSettingsAreInTheSavedMainNdlab()
        {
            var model = TestLab.OpenSample();
            // The reset comes first, so the saved XianShiDuShu is the default false instead of the
            // sample's true.
            model.ResetSettings();
            model.Settings.Mechanics.ZhongLiJiaSuDu = 1.6f;
            model.Settings.Time.Speed = 3;

            var lab = Save("SettingsSaved");
            // A successful save clears the dirty flag.
            Assert.False(model.IsDirty);
            // Settings are stored under settingModel in main.ndlab with camelCase keys; speed sits
            // one level deeper, under stateData.
            var settings = JObject.Parse(ReadEntry(lab, "main.ndlab"))["settingModel"];
            Assert.Equal(1.6f, (float)settings["dynamicsSetting"]["zhongLiJiaSuDu"]);
            Assert.Equal(3, (int)settings["timeControlSetting"]["stateData"]["speed"]);
            Assert.False((bool)settings["commonSetting"]["xianShiDuShu"]);

            var reloaded = Reload(lab).Settings;
            Assert.Equal(1.6f, reloaded.Mechanics.ZhongLiJiaSuDu);
            Assert.Equal(3, reloaded.Time.Speed);
            Assert.False(reloaded.Common.XianShiDuShu);
        }

        #endregion

        #region Equipment

        /// <summary>
        /// Every template and object in the sample file's first scene, including grouped slaves, is
        /// compared field by field with the loaded scene.
        /// </summary>
        [Fact]
        public void TheSceneEquipmentIsAsInTheSampleFile()
        {
            var scene = TestLab.OpenSample().CurScene;
            // Reads the sample's raw JSON, which gives the expected values independently of the
            // model loader.
            var file = JObject.Parse(File.ReadAllText(Path.Combine(PlayerScene.SampleFolder, "main.ndlab")))["labScenes"][0];
            // Needed because positions marked relative in the file are loaded with the table
            // height added; see AssertEquipData.
            var tableHeight = TestLab.Resolve<ISceneManager>().TableHeight;

            var templates = file["equipmentTemplateModel"]["listEquipTemplateData"];
            Assert.Equal(templates.Count(), scene.EquipTemplateList.EquipTemplatesCount);
            foreach (var data in templates)
            {
                var template = scene.EquipTemplateList.GetEquipTemplate((string)data["equipData"]["GUID"]);
                Assert.Equal((string)data["equipData"]["itemData"]["classAndABName"], template.EquipCode);
                Assert.Equal((int)data["equipData"]["itemData"]["labObjType"], template.EquipTypeID);
                Assert.Equal((int)data["numCount"], template.NumCount);
                Assert.Equal((bool)data["isNotLimit"], template.IsNotLimit);
            }

            var objects = file["equipObjectModel"]["listEquipObjectData"];
            Assert.Equal(objects.Count(), scene.EquipObjectList.EquipObjectsCount);
            foreach (var data in objects)
            {
                var equip = scene.EquipObjectList.GetEquipObject((string)data["equipData"]["GUID"]);
                AssertEquipData(data["equipData"], equip.EquipData, tableHeight);
                Assert.Equal((bool)data["isFixed"], equip.IsFixed);
                Assert.Equal((string)data["equipTemplateGUID"], equip.TemplateGUID);
                // Objects without groupData have no slave list, so the null-conditional chain
                // falls back to an empty array and an empty GetSlaveIds result is expected.
                var slaves = data["equipData"]["groupData"]?["listSlaveItem"] ?? new JArray();
                Assert.Equal(slaves.Select(s => (string)s["GUID"]), equip.GetSlaveIds());
                foreach (var slaveData in slaves)
                {
                    var slave = equip.GetSlave((string)slaveData["GUID"]);
                    AssertEquipData(slaveData, slave, tableHeight);
                    Assert.True(slave.IsSlave);
                    // A slave points back to the master whose list it came from.
                    Assert.Equal(equip.GUID, slave.MasterGuid);
                }
            }
            Assert.Equal(new[] { Sample.LampHolder }, scene.GetSlaveIds(Sample.Bulb));
            Assert.Contains(scene.GetSceneEquipments(), e => e.EquipCode == "LampHolder" && e.EquipTypeID == 201);
        }

        /// <summary>
        /// Adds, updates and removes objects and templates through the lists, checks the
        /// equipment-channel broadcasts, then saves and reloads.
        /// </summary>
        [Fact]
        public void EquipmentIsAddedUpdatedAndRemovedThroughTheListsAndSaved()
        {
            var model = TestLab.OpenSample();
            var objects = model.CurScene.EquipObjectList;
            var templates = model.CurScene.EquipTemplateList;
            // Registered before any change, so every broadcast made by the four updates below is
            // recorded.
            var messages = new EquipMessages();

            var battery = Manager.CreateEquipObject("DryBattery", 101);
            // The message name passed to UpdateEquipObject is the one broadcast on the equipment
            // channel, together with the GUID.
            objects.UpdateEquipObject(battery, "EquipToScene", battery.GUID);
            objects.GetEquipObject(battery.GUID).IsFixed = true;
            // A null object with a delete message removes the entry identified by the GUID.
            objects.UpdateEquipObject(null, "LabObjDelete", Sample.Beaker);
            var switchTemplate = Manager.CreateEquipTemplate("Switch", 102);
            templates.UpdateEquipTemplate(switchTemplate, "EquipToEditorParticleEquipCreate", switchTemplate.GUID);
            templates.GetEquipTemplate(switchTemplate.GUID).NumCount = 3;
            templates.UpdateEquipTemplate(null, "EditorEquipListDelete", BeakerTemplate);
            // Unregisters so that the save below cannot add messages to the recorded list.
            messages.Stop();

            Assert.True(model.IsDirty);
            Assert.Equal(new[]
            {
                "EquipToScene " + battery.GUID, "LabObjDelete " + Sample.Beaker,
                "EquipToEditorParticleEquipCreate " + switchTemplate.GUID, "EditorEquipListDelete " + BeakerTemplate,
            }, messages.Received);

            var scene = Reload(Save("EquipSaved")).CurScene;
            // Both sides are sorted, so only membership counts. LampHolder, still a slave of Bulb,
            // is not in the result, which shows GetAllEquipObjects lists top-level objects only.
            Assert.Equal(new[] { Sample.Battery, Sample.Switch, Sample.Bulb, battery.GUID }.OrderBy(g => g),
                scene.EquipObjectList.GetAllEquipObjects().Select(o => o.GUID).OrderBy(g => g));
            var savedBattery = scene.EquipObjectList.GetEquipObject(battery.GUID);
            Assert.Equal("DryBattery", savedBattery.EquipCode);
            Assert.Equal(101, savedBattery.EquipTypeId);
            Assert.True(savedBattery.IsFixed);
            // The removed Beaker template stays absent after reload, and the new switch template
            // keeps its NumCount of 3.
            Assert.Null(scene.EquipTemplateList.GetEquipTemplate(BeakerTemplate));
            Assert.Equal(4, scene.EquipTemplateList.EquipTemplatesCount);
            Assert.Equal(3, scene.EquipTemplateList.GetEquipTemplate(switchTemplate.GUID).NumCount);
            Assert.Equal("Switch", scene.EquipTemplateList.GetEquipTemplate(switchTemplate.GUID).EquipCode);
        }

        [Fact]
        public void TheSampleGroupsSlaveIsDeletedWithItsMaster()
        {
            var objects = TestLab.OpenSample().CurScene.EquipObjectList;
            Assert.True(objects.IsSlaveOfGroup(Sample.LampHolder));
            // Deleting the master Bulb lists only its slave, but deleting the slave lists master
            // and slave both, so removing any member takes the whole group.
            Assert.Equal(new[] { Sample.LampHolder }, objects.GetDeleteGroupObjects(Sample.Bulb));
            Assert.Equal(new[] { Sample.Bulb, Sample.LampHolder }, objects.GetDeleteGroupObjects(Sample.LampHolder));

            // One delete message for the master removes its slave as well, leaving three top-level
            // objects.
            objects.UpdateEquipObject(null, "LabObjDelete", Sample.Bulb);
            Assert.Null(objects.GetEquipObject(Sample.Bulb));
            Assert.Null(objects.GetEquipObject(Sample.LampHolder));
            Assert.Null(objects.GetSlave(Sample.LampHolder));
            Assert.Equal(3, objects.EquipObjectsCount);
        }

        /// <summary>
        /// Two slaves are created on Switch from JSON configurations. The one with delete strategy
        /// 1 is Related and goes with its master; the one with slave type 1 is Independent and
        /// stays.
        /// </summary>
        [Fact]
        public void SlavesMadeByTheSceneAreDeletedWithTheirMasterAsTheirStrategySays()
        {
            var scene = TestLab.OpenSample().CurScene;
            var objects = scene.EquipObjectList;
            var sceneMgr = TestLab.Resolve<ILabSceneMgr>();
            string related = null;
            string independent = null;
            // The callback receives the new slave's GUID; the test keeps it for the lookups below.
            sceneMgr.CreateSlaveEquipment(Sample.Switch, "LampHolder", 201, "{\"SlaveType\":0,\"SlaveDelStrategy\":1,\"DelStrategy\":1}",
                (guid, go, json) => related = guid);
            sceneMgr.CreateSlaveEquipment(Sample.Switch, "LampHolder", 201, "{\"SlaveType\":1,\"SlaveDelStrategy\":2,\"DelStrategy\":1}",
                (guid, go, json) => independent = guid);

            // After the slaves are created the master carries group id 2.
            Assert.Equal(2, objects.GetEquipObject(Sample.Switch).GroupID);
            Assert.Equal(new[] { related, independent }, scene.GetSlaveIds(Sample.Switch));
            Assert.Equal(SlaveEquipDelStrategy.Related, objects.GetSlave(related).SlaveDelStrategy);
            Assert.Equal(SlaveEquipType.Independent, objects.GetSlave(independent).SlaveType);
            // Only the Related slave is listed for deletion with Switch.
            Assert.Equal(new[] { related }, objects.GetDeleteGroupObjects(Sample.Switch));

            objects.UpdateEquipObject(null, "LabObjDelete", Sample.Switch);
            Assert.Null(objects.GetEquipObject(Sample.Switch));
            Assert.Null(objects.GetEquipObject(related));
            Assert.Equal("LampHolder", objects.GetEquipObject(independent).EquipCode);
            // The independent slave survives as an ordinary object that is no longer part of any
            // group.
            Assert.False(objects.IsSlaveOfGroup(independent));
        }

        #endregion

        #region Steps and rules

        /// <summary>
        /// Edits steps, sub-steps, conditions, knowledge cards and the selected faulty operations,
        /// then checks that each edit survives a save and reload.
        /// </summary>
        [Fact]
        public void StepsSubStepsConditionsCardsAndFaultyOperationsSurviveASaveAndAReload()
        {
            var rule = TestLab.OpenSample().StepRule;
            Assert.Equal(new[] { "连接电路", "闭合开关" }, rule.Steps.Select(s => s.StepTitle));

            var connect = rule.GetStep(Sample.ConnectStep);
            connect.StepTitle = "断开开关后连接电路";
            Assert.True(rule.ModifyStep(connect));
            Assert.True(rule.DeleteStep(CloseStep));
            // StepIndex 2 puts the new step after the remaining sample step, matching the saved
            // order checked below.
            var measure = new LabStepData { StepIndex = 2, StepTitle = "测量电压" };
            Assert.True(rule.AddStep(measure));

            // a deleted sub-step takes its condition group with it; the new sub-step gets a group of its own
            Assert.True(rule.DeleteSubStep(Sample.ConnectStep, ConnectSubStep));
            Assert.Null(rule.GetConditionGroup(ConnectGroup));
            var sub = new SubStepData { Type = AttentionType.BigText };
            Assert.True(rule.AddSubStep(measure.Id, sub));
            // A new object with the same SubID replaces the stored one, so GetSubStep returns this
            // exact instance.
            var modifiedSub = new SubStepData { SubID = sub.SubID, Type = AttentionType.Picture };
            Assert.True(rule.ModifySubStep(measure.Id, modifiedSub));
            Assert.Same(modifiedSub, rule.GetSubStep(sub.SubID));
            var group = new ConditionGroupData();
            Assert.True(rule.AddConditionGroup(group));
            // Links the sub-step to the group by GUID; the saved file keeps this link.
            Assert.True(rule.AddSubStepConditionGroup(sub, new ConditionGroupDesc { groupGuid = group.Id }));
            var condition = new ConditionData { ConditionType = ConditionType.ElectCircuitStatus, Content = "{\"ElectScreenShot\":\"\"}" };
            // SetConitions replaces the whole condition list of the group with the given items.
            rule.SetConitions(group.Id, new[] { condition });
            // The stored condition is changed in place before ModifyCondition; the reload checks
            // only its id.
            condition.Content = "{\"ElectScreenShot\":\"a.png\"}";
            Assert.True(rule.ModifyCondition(condition));
            Assert.True(rule.DeleteCondition(rule.GetCondition(CircuitCondition)));

            var card = rule.GetKnowledgeCard(Card);
            // Knowledge cards are kept in index order: the new card with index 1 comes before this
            // one with index 5 in the saved list.
            card.index = 5;
            Assert.True(rule.ModifyKnowledgeCard(card));
            var newCard = new KnowledgeCardData { index = 1 };
            Assert.True(rule.AddKnowledgeCard(newCard));
            // Added and then deleted, so it must not appear after the reload.
            var droppedCard = new KnowledgeCardData { index = 2 };
            Assert.True(rule.AddKnowledgeCard(droppedCard));
            Assert.True(rule.DeleteKnowledgeCard(droppedCard.Id));

            var switchFault = rule.FaultyOperations.Single(o => o.Id == SwitchFault);
            Assert.True(rule.IsSelectFaultyOperation(switchFault));
            // With the switch fault selected the score is 5. With nothing selected it is -1, and
            // with only the ammeter fault it is 10.
            Assert.Equal(5, rule.GetSelectFaultyOperationScore());
            rule.RemoveSelectFaultyOperation(switchFault);
            Assert.Equal(-1, rule.GetSelectFaultyOperationScore());
            rule.AddSelectFaultyOperation(rule.FaultyOperations.Single(o => o.Id == AmmeterFault));
            Assert.Equal(10, rule.GetSelectFaultyOperationScore());

            var saved = Reload(Save("StepsSaved")).StepRule;
            Assert.Equal(new[] { "断开开关后连接电路", "测量电压" }, saved.Steps.Select(s => s.StepTitle));
            // The connect step had only the deleted sub-step, so its list is empty after reload.
            Assert.Empty(saved.GetStep(Sample.ConnectStep).SubSteps);
            var savedSub = saved.GetStep(measure.Id).SubSteps.Single();
            Assert.Equal(sub.SubID, savedSub.SubID);
            Assert.Equal(group.Id, saved.GetSubStepConditionGroup(savedSub).groupGuid);
            Assert.Equal(new[] { group.Id }, saved.ConditionGroups.Select(g => g.Id));
            Assert.Equal(new[] { condition.Id }, saved.GetConditionsByGroup(group.Id).Select(c => c.Id));
            // Only the new condition remains: the circuit condition was deleted and the connect
            // group went with its sub-step.
            Assert.Single(saved.Conditions);
            Assert.Equal(new[] { newCard.Id, Card }, saved.KnowledgeCards.Select(c => c.Id));
            Assert.Equal(new[] { AmmeterFault }, saved.SelectFaultyOperations.Select(o => o.Id));
            Assert.Equal(10, saved.GetSelectFaultyOperationScore());
        }

        /// <summary>
        /// Checks how a condition-group string is parsed, and that SetConitions rewrites it behind
        /// the keep GUID.
        /// </summary>
        [Fact]
        public void ConditionGroupsJoinConditionsWithAndOrAndSettingThemKeepsTheKeepGuid()
        {
            var rule = TestLab.OpenSample().StepRule;
            var a = new ConditionData();
            var b = new ConditionData();
            var c = new ConditionData();
            Assert.True(rule.AddCondition(a));
            Assert.True(rule.AddCondition(b));
            Assert.True(rule.AddCondition(c));
            // The group string starts with the keep GUID and joins condition ids with '*' and '+';
            // here a and b are joined by '*' and c by '+'.
            var group = new ConditionGroupData { Conditions = KeepConditionsGuid + "*" + a.Id + "*" + b.Id + "+" + c.Id };
            Assert.True(rule.AddConditionGroup(group));
            // Adding the same group a second time is refused.
            Assert.False(rule.AddConditionGroup(group));

            // Parsing skips the keep token and returns the conditions in string order across both
            // separators.
            Assert.Equal(new[] { a.Id, b.Id, c.Id }, rule.GetConditionsByGroup(group.Id).Select(x => x.Id));
            Assert.Equal(new[] { a.Id, b.Id }, rule.GetConditionsByGuids(a.Id + "*" + b.Id).Select(x => x.Id));

            var d = new ConditionData();
            // Replacing the conditions with d, which was never added through AddCondition,
            // rewrites the string to the keep GUID plus d. It also drops the old conditions from
            // the rule, as the null lookups show.
            rule.SetConitions(group.Id, new[] { d });
            Assert.Equal(KeepConditionsGuid + "*" + d.Id, rule.GetConditionGroup(group.Id).Conditions);
            Assert.Null(rule.GetCondition(a.Id));
            Assert.Null(rule.GetCondition(c.Id));
            Assert.Equal(new[] { d.Id }, rule.GetConditionsByGroup(group.Id).Select(x => x.Id));
        }

        #endregion

        #region Reports

        /// <summary>
        /// Edits a sample question, changes its picture between two saves, adds a report with
        /// answers and deletes another, then reloads.
        /// </summary>
        [Fact]
        public void ReportsWithQuestionsAndAnswersSurviveASaveAndAReload()
        {
            var reports = TestLab.OpenSample().Report;
            var sample = reports.GetReport(Sample.Report);
            Assert.Equal("闭合开关", sample.StepTitle);
            var question = sample.GetQuestion(0);
            Assert.Equal(new[] { "A", "B" }, question.Answers.Select(x => x.Label));
            question.Question = "闭合开关后小灯泡为什么会发光？";
            question.Score = 20;
            reports.ModifyReport(sample);
            // Two separate temp folders let both pictures share one file name but hold different
            // text.
            var oldPicture = Path.Combine(TestLab.NewTempDir(), "circuit.png");
            var newPicture = Path.Combine(TestLab.NewTempDir(), "circuit.png");
            File.WriteAllText(oldPicture, "old");
            File.WriteAllText(newPicture, "new");
            question.SketchMap = oldPicture;
            // The first save packs the old picture; the question is then pointed at the new file.
            Save("ReportsPicture");
            question.SketchMap = newPicture;

            var added = CourseReport.Create();
            added.StepTitle = "测量电压";
            var newQuestion = CourseReportQuestion.Create();
            newQuestion.Question = "电压表应怎样接入电路？";
            newQuestion.RightLabel = "B";
            newQuestion.Score = 5;
            newQuestion.AddAnswer(Answer("A", "串联"));
            newQuestion.AddAnswer(Answer("B", "并联"));
            added.AddQuestion(newQuestion);
            reports.AddReport(added);
            var dropped = CourseReport.Create();
            reports.AddReport(dropped);
            reports.DeleteReport(dropped.Id);
            Assert.Null(reports.GetReport(dropped.Id));

            var labPath = Save("ReportsSaved");
            // The second save's resource/circuit.png holds the new file's text, so each save packs
            // the picture the question names at that moment.
            Assert.Equal("new", ReadEntry(labPath, "resource/circuit.png"));
            var saved = Reload(labPath).Report;
            // Sorted on both sides, because report order in the reloaded list is not part of the
            // check.
            Assert.Equal(new[] { Sample.Report, added.Id }.OrderBy(x => x), saved.Reports.Select(r => r.Id).OrderBy(x => x));
            var savedSample = saved.GetReport(Sample.Report).GetQuestion(0);
            Assert.Equal("闭合开关后小灯泡为什么会发光？", savedSample.Question);
            Assert.Equal(20f, savedSample.Score);
            // The edited sample question keeps its two original answers.
            Assert.Equal(2, savedSample.AnswersCount);
            var savedAdded = saved.GetReport(added.Id);
            Assert.Equal("测量电压", savedAdded.StepTitle);
            var savedQuestion = savedAdded.GetQuestion(0);
            Assert.Equal("电压表应怎样接入电路？", savedQuestion.Question);
            Assert.Equal("B", savedQuestion.RightLabel);
            Assert.Equal(5f, savedQuestion.Score);
            Assert.Equal(new[] { "A 串联", "B 并联" }, savedQuestion.Answers.Select(x => x.Label + " " + x.Content));
        }

        #endregion

        #region Teaching info, experiment data, resources, camera

        /// <summary>
        /// Reads the sample's teaching info, experiment data, resources and camera, changes each,
        /// and checks them after save and reload.
        /// </summary>
        [Fact]
        public void TeachingInfoExperimentDataResourcesAndCameraAreReadChangedAndSaved()
        {
            var model = TestLab.OpenSample();
            // IsAssignableFrom also returns the value cast to the 2.0 teaching-info type used
            // below.
            var teach = Assert.IsAssignableFrom<CourseTeachInfoModelV20>(model.CurScene.TeachInfoModel);
            Assert.Equal(new[] { "实验原理" }, teach.GetAllTeachInfoName());
            Assert.Equal("I=\\frac{U}{R}", teach.GetFormulaLatex("ohm"));
            Assert.Equal(new[] { "table-voltage" }, model.ExperData.PageTableIds);
            Assert.Contains("电压与亮度", model.ExperData.TableDatas.Single());
            Assert.StartsWith("{\"Type\":\"Line\"", model.ExperData.ChartData);
            // The sample has no resources of either kind, so the ones added below are the only
            // ones in the saved file.
            Assert.Empty(model.Resource.InterResources);
            Assert.Empty(model.Resource.ExterResources);
            var camera = model.CurScene.CameraSetting;
            Assert.True(camera.IsValid);
            Assert.Equal(1.2f, camera.Distance);
            Assert.Equal(45f, camera.FieldOfView);
            Assert.Equal(new Vector3(0, 1.6f, -1.1f), camera.Position);
            Assert.Equal(new Vector3(35, 0, 0), camera.EulerAngle);

            var principle = teach.TeachItemDatas.First().GetInfoContent(0);
            // Appends a sprite tag with s=1 so that the scaling calls below have a tag to change.
            principle.ContentText += "<sprite n=circuit w=120 h=40 s=1 c=white>";
            teach.UpdateSpriteSize(1.5f);
            teach.UpdateSpriteSize(2f);
            // After both calls only the s attribute has changed, to 4; the colour attribute is
            // kept.
            Assert.EndsWith(" s=4 c=white>", principle.ContentText);

            var item = CourseTeachInfoItemV20.Create();
            item.Title = "实验器材";
            var content = CourseTeachInfoContentV20.Create();
            content.ContentText = "干电池、开关、小灯泡";
            item.AddInfoContent(content);
            teach.AddTeachInfo(item);
            teach.UpdateTeachInfoTitle("实验原理", "实验原理与公式");
            // Append builds a new sequence, so the result must be assigned back for the change to
            // reach the model.
            model.ExperData.PageTableIds = model.ExperData.PageTableIds.Append("table-current");
            // The sample has a single table, so this leaves exactly one table entry, which is what
            // the reload expects.
            model.ExperData.TableDatas = model.ExperData.TableDatas.Select(t => "{\"Id\":\"table-current\"}");
            model.ExperData.ChartData = "{\"Type\":\"Bar\"}";
            model.Resource.AddInterResource("circuit", "circuit.png");
            model.Resource.AddExterResource("video", "https://example.com/circuit.mp4");
            camera.FieldOfView = 60;
            camera.Position = new Vector3(0, 1.5f, -1);
            Assert.True(model.IsDirty);

            var saved = Reload(Save("ContentSaved"));
            var savedTeach = (CourseTeachInfoModelV20)saved.CurScene.TeachInfoModel;
            Assert.Equal(new[] { "实验原理与公式", "实验器材" }, savedTeach.GetAllTeachInfoName());
            Assert.Equal("干电池、开关、小灯泡", savedTeach.TeachItemDatas.Last().GetInfoContent(0).ContentText);
            // The formula was not edited and must survive the save unchanged.
            Assert.Equal("I=\\frac{U}{R}", savedTeach.GetFormulaLatex("ohm"));
            Assert.Equal(new[] { "table-voltage", "table-current" }, saved.ExperData.PageTableIds);
            Assert.Equal(new[] { "{\"Id\":\"table-current\"}" }, saved.ExperData.TableDatas);
            Assert.Equal("{\"Type\":\"Bar\"}", saved.ExperData.ChartData);
            Assert.Equal("circuit.png", saved.Resource.GetInterResource("circuit"));
            Assert.Equal("https://example.com/circuit.mp4", saved.Resource.GetExterResource("video"));
            Assert.Equal(60f, saved.CurScene.CameraSetting.FieldOfView);
            Assert.Equal(new Vector3(0, 1.5f, -1), saved.CurScene.CameraSetting.Position);
        }

        /// <summary>
        /// Packs a 1.0.0 main.ndlab, opens it, checks the converted teaching info and equipment,
        /// and checks that saving writes the 2.0.0 layout.
        /// </summary>
        [Fact]
        public void AOneZeroCoursewareIsConvertedWithItsTeachingInfoAndSavedAsTwoZero()
        {
            var folder = Path.Combine(TestLab.NewTempDir(), "OldCircuit");
            Directory.CreateDirectory(folder);
            // Writes the 1.0 JSON below as the folder's main.ndlab; PackLab turns the folder into
            // a .lab in another temp folder.
            File.WriteAllText(Path.Combine(folder, "main.ndlab"), OneZeroLab);
            TestLab.EnterPlayer();
            var model = TestLab.Open(PlayerScene.PackLab(folder, TestLab.NewTempDir()));

            Assert.Equal("1.0.0", model.LabFileVersion);
            Assert.Equal(1, model.MajorVersion);
            // A 1.0 courseware has no step model.
            Assert.Null(model.CurScene.StepModel);
            var teach = Assert.IsAssignableFrom<CourseTeachInfoModelV10>(model.CurScene.TeachInfoModel);
            // The teaching item is looked up by its title; its order index and the content's width
            // of 320 come straight from the JSON below.
            var item = teach.GetTeachItemData("实验目的");
            Assert.Equal(2, item.OrderIndex);
            var content = item.GetContentList(0).Single();
            Assert.Equal("探究串联电路中的电流", content.ContentText);
            Assert.Equal(TeachInfoContentType.Text, content.ContentType);
            Assert.Equal(320f, content.ContentTransInfo.Width);
            // The GUID and transform come from the jsonData string nested in the 1.0 LabObjects
            // entry.
            var battery = model.CurScene.EquipObjectList.GetEquipObject("b3c1f6a0-2d4e-4f1a-9c8b-7a6d5e4f3a21");
            Assert.Equal("DryBattery", battery.EquipCode);
            Assert.Equal(101, battery.EquipTypeId);
            Assert.Equal(new Vector3(-0.2f, 0, 0.1f), battery.Position);

            content.ContentText = "探究串联电路中电流的规律";
            // Saving writes the 2.0.0 format even though the courseware was opened as 1.0.0.
            var main = JObject.Parse(ReadEntry(Save("OldCircuitSaved"), "main.ndlab"));
            Assert.Equal("2.0.0", (string)main["version"]);
            // induceData is stored as a JSON string keyed by item title, so it is parsed a second
            // time.
            var induce = JObject.Parse((string)main["labScenes"][0]["induceData"]);
            Assert.Equal("探究串联电路中电流的规律", (string)induce["实验目的"]["ContentDataList"][0][0]["ContentText"]);
            Assert.Equal("DryBattery", (string)main["labScenes"][0]["equipObjectModel"]["listEquipObjectData"][0]["equipData"]["itemData"]["classAndABName"]);
        }

        #endregion

        /// <summary>
        /// Creates the combination scene, fills it, reads it as JSON and destroys it, checking that
        /// the current scene is never touched.
        /// </summary>
        [Fact]
        public void ACombinationSceneIsCreatedReadAsJsonAndDestroyed()
        {
            var model = TestLab.OpenSample();
            Assert.Null(model.CombinationScene);
            // With no combination scene, the JSON is an empty string rather than null.
            Assert.Equal(string.Empty, model.GetCombinationJson());

            model.CreateCombinationScece();
            var combination = model.CombinationScene;
            // A new combination scene starts with no objects.
            Assert.Equal(0, combination.EquipObjectList.EquipObjectsCount);
            var battery = Manager.CreateEquipObject("DryBattery", 101);
            combination.EquipObjectList.UpdateEquipObject(battery, "EquipToScene", battery.GUID);
            var template = Manager.CreateEquipTemplate("Switch", 102);
            combination.EquipTemplateList.UpdateEquipTemplate(template, "EquipToEditorParticleEquipCreate", template.GUID);

            var json = JObject.Parse(model.GetCombinationJson());
            Assert.Equal(battery.GUID, (string)json["equipObjectModelInstance"]["listEquipObjectData"].Single()["equipData"]["GUID"]);
            Assert.Equal(template.GUID, (string)json["equipmentTemplateModelInstance"]["listEquipTemplateData"].Single()["equipData"]["GUID"]);
            // The current scene still has its four sample objects and not the battery added to the
            // combination scene.
            Assert.Equal(4, model.CurScene.EquipObjectList.EquipObjectsCount);
            Assert.Null(model.CurScene.EquipObjectList.GetEquipObject(battery.GUID));

            model.DestoryCombinationScence();
            Assert.Null(model.CombinationScene);
            // After destruction the model returns to the same state as before creation.
            Assert.Equal(string.Empty, model.GetCombinationJson());
        }

        #region helpers

        /// <summary>
        /// A 1.0 layout: PascalCase top-level keys, teaching info as an InduceData array with
        /// nested content lists, and each lab object's data as an escaped JSON string inside
        /// jsonData.
        /// </summary>
        private const string OneZeroLab = @"{
  ""LabScenes"": [
    {
      ""ID"": 1,
      ""InduceData"": [
        {
          ""Title"": ""实验目的"",
          ""orderIndex"": 2,
          ""ContentDataList"": [
            [
              {
                ""ContentText"": ""探究串联电路中的电流"",
                ""type"": 1,
                ""transform2D"": {
                  ""transInfo"": { ""PositionX"": 10.0, ""PositionY"": -20.0, ""PositionZ"": 0.0, ""RotateX"": 0.0, ""RotateY"": 0.0, ""RotateZ"": 0.0, ""RotateW"": 1.0, ""ScaleX"": 1.0, ""ScaleY"": 1.0, ""ScaleZ"": 1.0 },
                  ""AnchorsMaxX"": 0.5, ""AnchorsMaxY"": 1.0, ""AnchorsMinX"": 0.5, ""AnchorsMinY"": 1.0,
                  ""Height"": 60.0, ""Width"": 320.0, ""PivotX"": 0.5, ""PivotY"": 0.5
                }
              }
            ]
          ]
        }
      ],
      ""LabObjects"": [
        {
          ""labObjType"": 101,
          ""name"": ""干电池"",
          ""classAndABName"": ""DryBattery"",
          ""jsonData"": ""{\""GUID\"":\""b3c1f6a0-2d4e-4f1a-9c8b-7a6d5e4f3a21\"",\""LabObjectType\"":101,\""ClassAndABName\"":\""DryBattery\"",\""LuaAgent\"":\""DryBatteryAgent\"",\""NumberName\"":\""E\"",\""NumberText\"":\""E1\"",\""ObjName\"":\""干电池\"",\""LuaData\"":{\""NewCreate\"":false},\""TransformInfo\"":{\""PositionX\"":-0.2,\""PositionY\"":0.0,\""PositionZ\"":0.1,\""RotateX\"":0.0,\""RotateY\"":0.0,\""RotateZ\"":0.0,\""RotateW\"":1.0,\""ScaleX\"":1.0,\""ScaleY\"":1.0,\""ScaleZ\"":1.0}}""
        }
      ]
    }
  ]
}";

        /// <summary>
        /// Builds a report answer from a label and text, used by the reports test to fill a new
        /// question.
        /// </summary>
        private static CourseReportAnswer Answer(string label, string content)
        {
            var answer = CourseReportAnswer.Create();
            answer.Label = label;
            answer.Content = content;
            return answer;
        }

        /// <summary>
        /// Compares one equipment entry of the raw file with its loaded CourseEquipData. For
        /// example, posY 0.1 with releativeHeight 1 and a table height of 0.8 expects 0.9, while
        /// any other releativeHeight expects 0.1. A missing groupData expects GroupID 0.
        /// </summary>
        private static void AssertEquipData(JToken data, CourseEquipData equip, float tableHeight)
        {
            var t = data["transformInfo"];
            var height = (int)t["releativeHeight"] == 1 ? tableHeight : 0f;
            Assert.Equal((string)data["GUID"], equip.GUID);
            Assert.Equal((string)data["itemData"]["classAndABName"], equip.EquipCode);
            Assert.Equal((int)data["itemData"]["labObjType"], equip.EquipTypeId);
            Assert.Equal((int?)data["groupData"]?["groupID"] ?? 0, equip.GroupID);
            Assert.Equal(new Vector3((float)t["posX"], (float)t["posY"] + height, (float)t["posZ"]), equip.Position);
            Assert.Equal(new Quaternion((float)t["rotateX"], (float)t["rotateY"], (float)t["rotateZ"], (float)t["rotateW"]), equip.LocalRotation);
        }

        /// <summary> Saves the open courseware through ICoursewareManager into a fresh folder, running frames until done. </summary>
        private static string Save(string labName)
        {
            // Returns the path of the written .lab, which ReadEntry and Reload take as input.
            return TestLab.Save(TestLab.NewTempDir(), labName);
        }

        /// <summary>
        /// Re-enters the player before opening, as the 1.0 test does, so the reloaded model does
        /// not share state with the one that was saved.
        /// </summary>
        private static CourseModel Reload(string labPath)
        {
            TestLab.EnterPlayer();
            return TestLab.Open(labPath);
        }

        /// <summary>
        /// Reads one archive entry as text. A missing entry makes GetEntry return null, so the call
        /// throws and the test fails.
        /// </summary>
        private static string ReadEntry(string labPath, string entryName)
        {
            using (var archive = ZipFile.OpenRead(labPath))
            using (var reader = new StreamReader(archive.GetEntry(entryName).Open()))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary> Records what the equipment lists broadcast on MsgChannel.Equip. </summary>
        private class EquipMessages : IMsgReceiver
        {
            /// <summary>
            /// Holds each broadcast as the message name, a space, then the data, matching the
            /// expected strings in the equipment test.
            /// </summary>
            public readonly List<string> Received = new List<string>();

            public EquipMessages()
            {
                // Listens to every message on the equipment channel from construction on.
                this.RegisterMsgByChannel(MsgChannel.Equip, MsgBus.AnyMsg, (name, data) => Received.Add(name + " " + data));
            }

            public void Stop()
            {
                // Unregisters the same any-message subscription, so later broadcasts are no longer
                // recorded.
                MsgBus.GetChannel(MsgChannel.Equip).UnRegister(this, MsgBus.AnyMsg);
            }
        }

        #endregion
    }
}

/*
 * Keeps version 2.0 course reports in memory and moves them to and from a directory through the
 * shared BuiltReportDataController singleton. Load fills the controller from disk, rewrites
 * picture paths to files under the source's resource folder, then wraps each report in a
 * CourseReportV20 keyed by Id. Add, Modify, Delete and Clear keep reportDict and the controller in
 * step and raise the state-change callbacks. Pack rebuilds the controller from reportDict, copies
 * pictures into the destination resource folder, saves bare file names, then points in-memory
 * paths at the copies.
 */
using BuildLabStepData.Controller;
using LabStepComponent.Model;
using RalvoRo.PlayerCore.RedSys;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace RalvoRo.PlayerCore.Courseware
{
    /// <summary>
    /// Wraps an AnswerData; each setter writes through to it and marks the answer dirty only when
    /// the value actually differs, so assigning the same string leaves IsDirty false.
    /// </summary>
    class CourseReportAnswerV20 : CourseReportAnswer
    {
        /// <summary>
        /// Edits go straight to this AnswerData; nothing here keeps a separate copy of the values.
        /// </summary>
        internal readonly AnswerData answerData;

        private bool isDirty = false;

        public CourseReportAnswerV20(AnswerData answerData)
        {
            this.answerData = answerData;
            this.isDirty = false;
        }

        #region property
        public override string Label
        {
            get
            {
                return answerData.Label;
            }
            set
            {
                if (answerData.Label != value)
                {
                    answerData.Label = value;
                    this.isDirty = true;
                }
            }
        }

        public override string Content
        {
            get
            {
                return answerData.Content;
            }
            set
            {
                if (answerData.Content != value)
                {
                    answerData.Content = value;
                    this.isDirty = true;
                }
            }
        }

        public override string PicPath
        {
            get
            {
                return answerData.PicPath;
            }
            set
            {
                if (answerData.PicPath != value)
                {
                    answerData.PicPath = value;
                    this.isDirty = true;
                }
            }
        }

        public override bool IsDirty
        {
            get
            {
                return this.isDirty;
            }
            // The internal setter lets the owning assembly clear the flag once a change has been
            // taken up, since the property setters above only ever set it to true.
            internal set
            {
                this.isDirty = value;
            }
        }
        #endregion
    }

    /// <summary>
    /// reportDict is the editable view and the controller singleton is the one that gets saved;
    /// Add, Modify, Delete and Clear update both.
    /// </summary>
    class CourseReportModelV20 : CourseReportModel, ICourseDataModel, IRedStateNode
    {

        /// <summary>
        /// Raised with true after each Add, Modify, Delete or Clear; Load and Pack raise none.
        /// </summary>
        private Action<bool> stateChangeAction;
        /// <summary>
        /// Keys come from the controller's dictionary on Load and from report.Id on AddReport.
        /// </summary>
        private readonly Dictionary<string, CourseReportV20> reportDict = new Dictionary<string, CourseReportV20>();

        public CourseReportModelV20()
        {
            // no-implement here
        }

        #region interface
        public bool Load(string srcDir)
        {
            // Both stores are reset before reading, so nothing from a previous course remains; the
            // boolean from the file load is returned as is, even though the picture pass and
            // wrapping still run afterwards.
            LabStepSingleton<BuiltReportDataController>.Instance.Clear();
            reportDict.Clear();
            bool result = LabStepSingleton<BuiltReportDataController>.Instance.LoadReportDataFromFile(srcDir);

            // load picture model
            LoadPicModel(srcDir);

            // Wrapping happens after LoadPicModel, so each CourseReportV20 is built from data
            // whose picture paths are already absolute or emptied.
            if (LabStepSingleton<BuiltReportDataController>.Instance.ReportDataDict != null)
            {
                foreach (var item in LabStepSingleton<BuiltReportDataController>.Instance.ReportDataDict)
                {
                    this.reportDict.Add(item.Key, new CourseReportV20(item.Value));
                }
            }
            return result;
        }

        public bool Pack(string dstDir)
        {
            Flush();
            // The controller is cleared and refilled from reportDict, so reportDict decides what
            // gets saved.
            LabStepSingleton<BuiltReportDataController>.Instance.Clear();
            foreach (var item in reportDict)
            {
                LabStepSingleton<BuiltReportDataController>.Instance.AddLabReportData(item.Value.reportData);
            }

            // pack picture model
            PackPicModel(dstDir);

            // pack report data
            bool result = LabStepSingleton<BuiltReportDataController>.Instance.SavaReportDataToFile(dstDir);
            // The saved files hold bare picture names from PackPicModel; this turns the in-memory
            // paths back into full paths under dstDir/resource/ so the model keeps using the
            // copies. Example: with dstDir D:\out, a PicPath of C:\p\a.png is saved as a.png and
            // then held as D:/out/resource/a.png.
            TempPicPath(dstDir);
            return result;
        }

        public void Clear()
        {
            // Unlike Load, this raises a state change after emptying both stores.
            this.reportDict.Clear();
            LabStepSingleton<BuiltReportDataController>.Instance.Clear();
            InvokeStateChange(true);
        }
        #endregion

        #region property
        public override ICollection<CourseReport> Reports
        {
            get
            {
                // Builds a new list on each call, so adding to or removing from it does not touch
                // reportDict; the order follows dictionary enumeration.
                List<CourseReport> result = new List<CourseReport>();
                foreach (var item in reportDict)
                {
                    result.Add(item.Value);
                }
                return result;
            }
        }

        public override void AddReport(CourseReport report)
        {
            // A report of another CourseReport type becomes null through the as-cast and is then
            // ignored by the overload.
            AddReport(report as CourseReportV20);
        }

        public override void ModifyReport(CourseReport report)
        {
            ModifyReport(report as CourseReportV20);
        }

        public override void DeleteReport(CourseReport report)
        {
            if(report == null)
            {
                return;
            }
            // Removal goes by Id, so a different object with the same Id removes the stored one.
            DeleteReport(report.Id);
        }

        public override void DeleteReport(string reportId)
        {
            if (string.IsNullOrEmpty(reportId))
            {
                return;
            }
            // Only an existing Id touches the controller and raises a state change; unknown Ids do
            // nothing.
            if (reportDict.ContainsKey(reportId))
            {
                this.reportDict.Remove(reportId);
                LabStepSingleton<BuiltReportDataController>.Instance.DeleLabReportData(reportId);
                InvokeStateChange(true);
            }
        }

        public override CourseReport GetReport(string reportId)
        {
            // The early return is needed because Dictionary lookups throw on a null key.
            if (string.IsNullOrEmpty(reportId))
            {
                return null;
            }
            if (reportDict.ContainsKey(reportId))
            {
                return reportDict[reportId];
            }
            return null;
        }

        public void AddReport(CourseReportV20 report)
        {
            if (report == null)
            {
                return;
            }
            // An empty Id is replaced with a fresh Guid string on the passed-in report itself, so
            // the caller's object carries the key after the call.
            if (string.IsNullOrEmpty(report.Id))
            {
                report.Id = Guid.NewGuid().ToString();
            }
            // An existing Id turns the add into a replace; ModifyReport then finds the key and
            // does not call back here, so the two methods cannot loop.
            if (reportDict.ContainsKey(report.Id))
            {
                ModifyReport(report);
            }
            else
            {
                reportDict.Add(report.Id, report);
                // Flush is called before the controller takes reportData, the same order
                // ModifyReport and Pack use.
                report.Flush();
                LabStepSingleton<BuiltReportDataController>.Instance.AddLabReportData(report.reportData);
                InvokeStateChange(true);
            }
        }

        public void ModifyReport(CourseReportV20 report)
        {
            if (report == null)
            {
                return;
            }
            // Unlike AddReport, this does not fill in an empty Id; the call is simply dropped.
            if (string.IsNullOrEmpty(report.Id))
            {
                return;
            }
            if (reportDict.ContainsKey(report.Id))
            {
                // The passed object replaces the stored one even if it is a different instance,
                // and the controller is updated from its reportData.
                reportDict[report.Id] = report;
                report.Flush();
                LabStepSingleton<BuiltReportDataController>.Instance.ModifyLabReportData(report.reportData);
                InvokeStateChange(true);
            }
            else
            {
                // A missing Id falls through to AddReport, which takes its add branch because the
                // key is absent.
                AddReport(report);
            }
        }
        #endregion

        private void Flush()
        {
            foreach (var item in reportDict)
            {
                item.Value.Flush();
            }
        }

        /// <summary>
        /// Rewrites the controller's report data in place; a thrown exception stops the pass where
        /// it is and is only logged, so earlier questions stay rewritten and later ones are
        /// untouched.
        /// </summary>
        private void LoadPicModel(string srcDir)
        {
            try
            {
                // Example: srcDir D:\course gives D:/course/resource/ after the slash swap; a
                // PicPath of old/dir/a.png becomes D:/course/resource/a.png, or empty if no such
                // file exists.
                string resPath = Path.Combine(srcDir, "resource/");   // directory
                resPath = resPath.Replace("\\", "/");

                // judge files in the file
                // is contain answer picpath or sketchmap
                if (LabStepSingleton<BuiltReportDataController>.Instance.ReportDataDict != null)
                {
                    foreach (var item in LabStepSingleton<BuiltReportDataController>.Instance.ReportDataDict)
                    {
                        if (item.Value.Questions != null)
                        {
                            for (int i = 0; i < item.Value.Questions.Length; i++)
                            {
                                QuestionData question = item.Value.Questions[i];
                                // change old version to new version
                                // problem
                                if (question != null && !String.IsNullOrEmpty(question.AnswerLabel))
                                {
                                    // Migrates older data: the text in AnswerLabel moves to
                                    // Analysis and AnswerLabel is emptied, so a second load does
                                    // not copy it again.
                                    question.Analysis = question.AnswerLabel;
                                    question.AnswerLabel = string.Empty;
                                }
                                // answer
                                if (item.Value.Questions[i].Answers != null)
                                {
                                    for (int j = 0; j < item.Value.Questions[i].Answers.Length; j++)
                                    {
                                        AnswerData answer = item.Value.Questions[i].Answers[j];
                                        if (!string.IsNullOrEmpty(answer.PicPath))
                                        {
                                            var fileName = resPath + Path.GetFileName(answer.PicPath);
                                            fileName = IsHaveFile(fileName);
                                            answer.PicPath = fileName;
                                        }
                                    }
                                }
                                // sketchmap
                                if (!string.IsNullOrEmpty(question.SketchMap))
                                {
                                    var fileName = resPath + Path.GetFileName(question.SketchMap);
                                    fileName = IsHaveFile(fileName);
                                    question.SketchMap = fileName;
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                Debug.LogErrorFormat("[CourseReportModelV20] load picture model exception: {0}", ex.Message);
            }
        }

        /// <summary>
        /// Normalizes backslashes and returns the path only if the file exists, else an empty
        /// string; null or empty input is returned unchanged.
        /// </summary>
        private string IsHaveFile(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return filePath;
            }
            filePath = filePath.Replace("\\", "/");
            if (!File.Exists(filePath))
            {
                filePath = string.Empty;
            }
            return filePath;
        }

        /// <summary>
        /// Copies each existing picture into dstDir/resource/ and replaces its path with the bare
        /// file name the saved data will hold; a picture whose file is missing gets an empty path
        /// and is not copied.
        /// </summary>
        private void PackPicModel(string dstDir)
        {
            try
            {
                string mediaPath = Path.Combine(dstDir, "resource/");   // directory
                mediaPath = mediaPath.Replace("\\", "/");
                if (!Directory.Exists(mediaPath))
                {
                    Directory.CreateDirectory(mediaPath);
                }

                // copy files to the directory and change label
                if (LabStepSingleton<BuiltReportDataController>.Instance.ReportDataDict != null)
                {
                    foreach (var item in LabStepSingleton<BuiltReportDataController>.Instance.ReportDataDict)
                    {
                        if (item.Value.Questions != null)
                        {
                            for (int i = 0; i < item.Value.Questions.Length; i++)
                            {
                                QuestionData question = item.Value.Questions[i];
                                // answer
                                if (item.Value.Questions[i].Answers != null)
                                {
                                    for (int j = 0; j < item.Value.Questions[i].Answers.Length; j++)
                                    {
                                        AnswerData answer = item.Value.Questions[i].Answers[j];
                                        if (!string.IsNullOrEmpty(answer.PicPath))
                                        {
                                            try
                                            {
                                                if (File.Exists(answer.PicPath))
                                                {
                                                    var newPath = mediaPath + Path.GetFileName(answer.PicPath);
                                                    var oldPath = answer.PicPath;
                                                    // The path is shortened before the copy, and
                                                    // CopyFile works from oldPath; CopyFile logs rather
                                                    // than throws, so a failed copy still leaves the
                                                    // bare name.
                                                    answer.PicPath = Path.GetFileName(answer.PicPath);

                                                    CopyFile(newPath, oldPath);
                                                }
                                                else
                                                {
                                                    answer.PicPath = string.Empty;
                                                }
                                            }
                                            catch
                                            {
                                                // If the check itself throws, the picture still
                                                // keeps its bare file name rather than being
                                                // cleared.
                                                answer.PicPath = Path.GetFileName(answer.PicPath);
                                            }
                                        }
                                    }
                                }
                                // sketchmap
                                if (!string.IsNullOrEmpty(question.SketchMap))
                                {
                                    try
                                    {
                                        if (File.Exists(question.SketchMap))
                                        {
                                            var newPath = mediaPath + Path.GetFileName(question.SketchMap);
                                            var oldPath = question.SketchMap;
                                            question.SketchMap = Path.GetFileName(question.SketchMap);

                                            CopyFile(newPath, oldPath);
                                        }
                                        else
                                        {
                                            question.SketchMap = string.Empty;
                                        }
                                    }
                                    catch
                                    {
                                        question.SketchMap = Path.GetFileName(question.SketchMap);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                UnityEngine.Debug.LogErrorFormat("[CourseReportModelV20] pack picture model exception: {0}", ex.Message);
            }
        }

        /// <summary>
        /// Runs after saving, on the same controller data that PackPicModel shortened; each
        /// non-empty bare name is prefixed with dstDir/resource/, and emptied paths stay empty.
        /// </summary>
        private void TempPicPath(string dstDir)
        {
            string mediaPath = Path.Combine(dstDir, "resource/");   // directory
            mediaPath = mediaPath.Replace("\\", "/");
            // copy files to the directory and change label
            if (LabStepSingleton<BuiltReportDataController>.Instance.ReportDataDict != null)
            {
                foreach (var item in LabStepSingleton<BuiltReportDataController>.Instance.ReportDataDict)
                {
                    if (item.Value.Questions != null)
                    {
                        for (int i = 0; i < item.Value.Questions.Length; i++)
                        {
                            QuestionData question = item.Value.Questions[i];
                            // answer
                            if (item.Value.Questions[i].Answers != null)
                            {
                                for (int j = 0; j < item.Value.Questions[i].Answers.Length; j++)
                                {
                                    AnswerData answer = item.Value.Questions[i].Answers[j];
                                    if (!string.IsNullOrEmpty(answer.PicPath))
                                    {
                                        answer.PicPath = mediaPath + Path.GetFileName(answer.PicPath);
                                    }
                                }
                            }
                            if (!string.IsNullOrEmpty(question.SketchMap))
                            {
                                if (!string.IsNullOrEmpty(question.SketchMap))
                                {
                                    question.SketchMap = mediaPath + Path.GetFileName(question.SketchMap);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Takes the destination first, then the source. Returns true only when File.Copy ran; an
        /// existing destination is overwritten.
        /// </summary>
        private bool CopyFile(string dstPath, string srcPath)
        {
            try
            {
                // Covers a picture that already lives in dstDir/resource/, as when a course is
                // loaded from and packed to the same directory: LoadPicModel made the path
                // D:/out/resource/a.png, which matches the target exactly after slash
                // normalization, and File.Copy onto the same file would fail.
                if (File.Exists(srcPath) && File.Exists(dstPath))
                {
                    srcPath = srcPath.Replace("\\", "/");
                    dstPath = dstPath.Replace("\\", "/");
                    if (srcPath == dstPath)
                    {
                        return false;
                    }
                }

                if (File.Exists(srcPath))
                {
                    File.Copy(srcPath, dstPath, true);
                    return true;
                }
            }
            catch (Exception ex)
            {
                Debug.LogErrorFormat("[CourseReportModelV20] copy files from {0} to {1} exception: {2}", srcPath, dstPath, ex.Message);
                return false;
            }
            return false;
        }

        #region IRedStateManager
        public void RegisterStateChange(Action<bool> action)
        {
            // Uses delegate combination: registering the same handler twice makes it run twice,
            // and UnRegisterStateChange removes one registration.
            this.stateChangeAction += action;
        }

        public void UnRegisterStateChange(Action<bool> action)
        {
            this.stateChangeAction -= action;
        }

        /// <summary>
        /// Incoming notifications are ignored; this node only emits changes.
        /// </summary>
        public void NotifyStateChanged(bool isRed)
        {
            // do nothing here
        }

        protected void InvokeStateChange(bool isDirty = true)
        {
            if (this.stateChangeAction != null)
            {
                this.stateChangeAction.Invoke(isDirty);
            }
        }
        #endregion
    }
}

/*
 * Keeps report entries in memory keyed by Id, with a separate list that records the order they
 * were added, so SavaReportDataToFile writes them in insertion order rather than in dictionary
 * order. LoadReportDataFromFile clears both collections, then passes each deserialized entry
 * through AddLabReportData, so file data gets the same null and duplicate checks as callers do.
 * Add and delete update both collections together. Modify replaces the stored object and keeps its
 * position. Saving first brings the order list in line with the dictionary, because the dictionary
 * is exposed directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LabStepComponent.Controller;
using LabStepComponent.Model;
using Newtonsoft.Json;

namespace BuildLabStepData.Controller
{
    /// <summary>
    /// 实验报告数据的管理
    /// </summary>
    public class BuiltReportDataController
    {
        private readonly Dictionary<string, ReportData> reportDataDict = new Dictionary<string, ReportData>();
        // 报告的添加顺序，保存时按此顺序
        private readonly List<string> reportOrder = new List<string>();

        /// <summary>
        /// Returns the live dictionary, not a copy, so entries added or removed through it bypass
        /// reportOrder until SavaReportDataToFile reconciles the two.
        /// </summary>
        public Dictionary<string, ReportData> ReportDataDict
        {
            get { return reportDataDict; }
        }

        public void Clear()
        {
            reportDataDict.Clear();
            reportOrder.Clear();
        }

        /// <summary>
        /// 从课件解包目录加载报告文件，文件不存在返回false
        /// </summary>
        public bool LoadReportDataFromFile(string dir)
        {
            // Clearing runs before any check, so a null dir, a missing file or bad JSON still
            // leaves the controller empty.
            Clear();
            if (string.IsNullOrEmpty(dir))
            {
                return false;
            }
            string path = Path.Combine(dir, LabStepDataManager.LabReportFileName);
            if (!File.Exists(path))
            {
                return false;
            }

            List<ReportData> reports;
            try
            {
                reports = JsonConvert.DeserializeObject<List<ReportData>>(File.ReadAllText(path));
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogErrorFormat("[BuiltReportDataController] load {0} exception: {1}", path, ex.Message);
                return false;
            }
            // A file holding only JSON null deserializes to null without throwing, and counts as a
            // failed load.
            if (reports == null)
            {
                return false;
            }
            // Entries with a null or empty Id, or a repeated Id, are skipped, and the first entry
            // for an Id wins; the load still returns true.
            foreach (var report in reports)
            {
                AddLabReportData(report);
            }
            return true;
        }

        /// <summary>
        /// 保存报告文件到课件解包目录
        /// </summary>
        public bool SavaReportDataToFile(string dir)
        {
            if (string.IsNullOrEmpty(dir))
            {
                return false;
            }
            string path = Path.Combine(dir, LabStepDataManager.LabReportFileName);
            // ReportDataDict 可被直接修改，先与添加顺序同步
            reportOrder.RemoveAll(id => !reportDataDict.ContainsKey(id));
            // Ids put straight into the dictionary are appended after the known ones, so order
            // [a,b] with dictionary {b,c} becomes [b,c].
            foreach (var id in reportDataDict.Keys)
            {
                if (!reportOrder.Contains(id))
                {
                    reportOrder.Add(id);
                }
            }
            List<ReportData> reports = new List<ReportData>(reportOrder.Count);
            foreach (var id in reportOrder)
            {
                reports.Add(reportDataDict[id]);
            }
            try
            {
                // Creates the folder when it is absent so the write does not fail on a new
                // directory.
                Directory.CreateDirectory(dir);
                File.WriteAllText(path, JsonConvert.SerializeObject(reports, Formatting.Indented));
                return true;
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogErrorFormat("[BuiltReportDataController] save {0} exception: {1}", path, ex.Message);
                return false;
            }
        }

        public bool AddLabReportData(ReportData report)
        {
            if (report == null || string.IsNullOrEmpty(report.Id) || reportDataDict.ContainsKey(report.Id))
            {
                return false;
            }
            reportDataDict.Add(report.Id, report);
            reportOrder.Add(report.Id);
            return true;
        }

        public bool ModifyLabReportData(ReportData report)
        {
            if (report == null || string.IsNullOrEmpty(report.Id) || !reportDataDict.ContainsKey(report.Id))
            {
                return false;
            }
            // Only the stored object changes; reportOrder keeps the entry where it was.
            reportDataDict[report.Id] = report;
            return true;
        }

        public bool DeleLabReportData(string reportId)
        {
            // Remove returns false for an unknown Id, so reportOrder is left untouched in that
            // case.
            if (string.IsNullOrEmpty(reportId) || !reportDataDict.Remove(reportId))
            {
                return false;
            }
            reportOrder.Remove(reportId);
            return true;
        }
    }
}

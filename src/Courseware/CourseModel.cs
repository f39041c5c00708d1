/*
 * Defines the abstract surface of a loaded course and static helpers that map a lab file or lab
 * name to working locations under the system temp directory. A lab named X unpacks to temp/X/,
 * keeps its resources in temp/X/resource/ and its data file at temp/X/main.ndlab, all with forward
 * slashes. The abstract members expose versions, paths, scenes, settings and report data, and
 * leave creating, refreshing and packing to subclasses.
 */
using System;
using System.IO;

using RalvoRo.PlayerCore.Player;
using RalvoRo.PlayerCore.Utility;

using LabDataConvert;

namespace RalvoRo.PlayerCore.Courseware
{
    public abstract class CourseModel : CourseStateNode
    {
        public static string GetLabDataFilePath(string labFilePath)
        {
            if (string.IsNullOrEmpty(labFilePath))
                return string.Empty;
            // The extension check is case-sensitive, so a path ending in .LAB yields an empty
            // result.
            if (!labFilePath.EndsWith(".lab"))
                return string.Empty;
            string fileNameWithoutEx = Path.GetFileNameWithoutExtension(labFilePath);
            if (string.IsNullOrEmpty(fileNameWithoutEx))
                return string.Empty;
            // Example: C:\work\demo.lab with a temp path of C:\Temp gives C:/Temp/demo/main.ndlab
            // after the slash replacement below.
            string dataPath = $"{DirectoryUtility.GetSystemTempPath()}/{fileNameWithoutEx}/main.ndlab";
            // Backslashes from the temp path are normalised so this path has the same form as the
            // one GetLabUnpackPath builds.
            dataPath = dataPath.Replace("\\", "/");
            return dataPath;
        }
            
        public static string GetLabUnpackPath(string labName)
        {
            if (string.IsNullOrEmpty(labName))
                return string.Empty;
            // The trailing slash lets callers append subfolders directly, as GetLabResourcePath
            // does with resource/.
            string unpackPath = $"{DirectoryUtility.GetSystemTempPath()}/{labName}/";
            unpackPath = unpackPath.Replace("\\", "/");
            return unpackPath;
        }
        public static string GetLabResourcePath(string labName)
        {
            string unpackPath = GetLabUnpackPath(labName);
            // An empty lab name gives an empty resource path rather than a bare resource/ folder.
            if (string.IsNullOrEmpty(unpackPath))
            {
                return string.Empty;
            }
            return $"{unpackPath}resource/";
        }


        public abstract string          LabFileVersion { get; }
        public abstract int             MajorVersion { get; }
        public abstract string          LabFilePath { get; internal set;}
        public abstract string          LabFileName { get; internal set;}
        public abstract string          LabName { get; internal set;}
        public abstract string          LabUnpackPath { get; }
        public abstract string          LabDataFilePath { get; }
        public abstract string          LabResourcePath { get; }


        public abstract CourseSetting   Settings { get; }
        public abstract CourseScene     CurScene { get; }
        public abstract CourseScene     CombinationScene { get; }
        public abstract CourseResource  Resource { get; }
        public abstract CourseExperData ExperData { get; }
        public abstract CourseReportModel   Report { get; }
        public abstract CourseStepRuleModel  StepRule { get; }


        public abstract void CopyEquipExparam(string oldGuid, string newGuid);
        public abstract bool SetEquipExparamValue(string guid,string paramKey1,string paramKey2,string paramValue);
        public abstract string GetContentJson();

        public abstract void SwitchFirstScene();
        public abstract void Clear();
        public abstract void ClearNoSetting();
        public abstract void ClearNotHaveSteps();
        public abstract void ClearState();
        public abstract void ResetSettings();
        public abstract void RecoverLastSettings();

        public abstract void CreateCombinationScece();
        public abstract void DestoryCombinationScence();
        public abstract string GetCombinationJson();

        protected CourseModel() {}


        internal abstract void Create();

        internal abstract void Refresh();
        internal abstract void Pack();

        internal abstract CustomEnvironment Environment { get; }
    }
}

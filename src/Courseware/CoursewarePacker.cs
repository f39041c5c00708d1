/*
 * Moves courseware between a .lab zip archive and an unpack directory on disk. Unpack empties the
 * course's unpack directory and extracts the entries into it. Each Pack method writes one part of
 * the current course (parameter config, experiment data, main data or report) into a directory,
 * and CompressFolder zips such a directory back into a .lab file. Unpack, PackCoursewareData and
 * CompressFolder report problems as a logged warning and a false result. The void pack methods
 * either return silently or let exceptions from their writes propagate.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using RalvoRo.PlayerCore.Player;
using RalvoRo.PlayerCore.Utility;

namespace RalvoRo.PlayerCore.Courseware
{
    /// <summary>
    /// 课件打包器：.lab文件是解包目录的zip压缩包（目录内容位于压缩包根部）
    /// Unpack与CompressFolder会在工作线程中调用，不使用Unity接口
    /// </summary>
    internal class CoursewarePacker
    {
        /// <summary>
        /// 解包课件到 {GetSystemTempPath()}/{课件名}/，先清空该目录；文件不存在或压缩包损坏时返回false
        /// </summary>
        public bool Unpack(string labFilePath)
        {
            if (string.IsNullOrEmpty(labFilePath) || !File.Exists(labFilePath))
            {
                PlayerLogger.LogWarning("[CoursewarePacker] lab file {0} does not exist.", labFilePath);
                return false;
            }

            // Example: C:/labs/demo.lab gives the name demo, which selects the unpack directory,
            // so two archives with the same file name share one directory.
            var labName = Path.GetFileNameWithoutExtension(labFilePath);
            var unpackDir = CourseModel.GetLabUnpackPath(labName);
            if (string.IsNullOrEmpty(unpackDir))
            {
                PlayerLogger.LogWarning("[CoursewarePacker] invalid lab file name {0}.", labFilePath);
                return false;
            }

            try
            {
                // The archive is opened before the directory is emptied, so a file that cannot be
                // read as a zip returns false and leaves the previous unpack directory intact.
                using (var archive = ZipFile.OpenRead(labFilePath))
                {
                    DirectoryUtility.CreateEmptyDirectory(unpackDir);
                    var rootDir = Path.GetFullPath(unpackDir);
                    foreach (var entry in archive.Entries)
                    {
                        // Backslashes are normalized so that entries written with Windows
                        // separators land in subdirectories and pass the trailing-slash directory
                        // check.
                        var entryName = entry.FullName.Replace("\\", "/");
                        var dstPath = Path.GetFullPath(Path.Combine(rootDir, entryName));
                        // An entry whose resolved path leaves the unpack root throws, and the
                        // catch turns that into false. Entries already extracted before it stay on
                        // disk.
                        if (!dstPath.StartsWith(rootDir, StringComparison.Ordinal))
                        {
                            throw new IOException(string.Format("entry {0} is outside of the unpack directory.", entry.FullName));
                        }

                        if (entryName.EndsWith("/"))
                        {
                            Directory.CreateDirectory(dstPath);
                            continue;
                        }

                        // Parent directories are created here because an archive need not contain
                        // explicit directory entries.
                        var dstDir = Path.GetDirectoryName(dstPath);
                        if (!string.IsNullOrEmpty(dstDir))
                        {
                            Directory.CreateDirectory(dstDir);
                        }
                        // Overwrite is on, so when entry names repeat, the last one extracted
                        // wins.
                        entry.ExtractToFile(dstPath, true);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                PlayerLogger.LogWarning("[CoursewarePacker] unpack {0} exception: {1}", labFilePath, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 保存器材参数编辑配置(ParaDataConf.json)
        /// </summary>
        public void PackEquipExparams(string unpackDir)
        {
            // When the directory check fails only a warning is logged, and the caller gets no
            // result to test.
            if (!DirectoryUtility.CheckDirectory(unpackDir))
            {
                PlayerLogger.LogWarning("[CoursewarePacker] pack equipment parameters: invalid directory {0}.", unpackDir);
                return;
            }
            ParaDataEditorManager.Instance.Save(unpackDir);
        }

        /// <summary>
        /// 保存实验数据(experdatas.json)
        /// </summary>
        public void PackExperDatas(string unpackDir, CourseExperData experData)
        {
            // A null model is skipped without a warning, unlike an invalid directory.
            if (experData == null)
            {
                return;
            }
            if (!DirectoryUtility.CheckDirectory(unpackDir))
            {
                PlayerLogger.LogWarning("[CoursewarePacker] pack experiment data: invalid directory {0}.", unpackDir);
                return;
            }

            var content = experData.Serialize();
            // Empty output leaves any existing file in the directory unchanged instead of writing
            // an empty one.
            if (string.IsNullOrEmpty(content))
            {
                PlayerLogger.LogWarning("[CoursewarePacker] experiment data is empty, {0} is not written.", CoursewareConstants.ExperDataFileName);
                return;
            }
            File.WriteAllText(Path.Combine(unpackDir, CoursewareConstants.ExperDataFileName), content);
        }

        /// <summary>
        /// 打包当前课件模型并保存课件数据(main.ndlab)
        /// </summary>
        public bool PackCoursewareData(string unpackDir)
        {
            if (!DirectoryUtility.CheckDirectory(unpackDir))
            {
                PlayerLogger.LogWarning("[CoursewarePacker] pack courseware data: invalid directory {0}.", unpackDir);
                return false;
            }

            try
            {
                // This reads the global course model rather than taking one as a parameter, so it
                // saves whatever model is current when called.
                var courseModel = PlayerCoreEntry.CourseModel;
                if (courseModel == null)
                {
                    PlayerLogger.LogWarning("[CoursewarePacker] pack courseware data: course model is null.");
                    return false;
                }

                // 先把场景、器材等数据写回数据模型
                courseModel.Pack();
                var content = courseModel.GetContentJson();
                if (string.IsNullOrEmpty(content))
                {
                    PlayerLogger.LogWarning("[CoursewarePacker] pack courseware data: content is empty.");
                    return false;
                }

                File.WriteAllText(Path.Combine(unpackDir, CoursewareConstants.CourseDataFileName), content);
                return true;
            }
            catch (Exception ex)
            {
                PlayerLogger.LogWarning("[CoursewarePacker] pack courseware data exception: {0}", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 保存报告数据
        /// </summary>
        public void PackReportModel(string unpackDir, CourseReportModel report)
        {
            (report as ICourseDataModel)?.Pack(unpackDir);
        }

        /// <summary>
        /// 把srcDir中的内容压缩为 {dstDirPath}/{labFileName}，已存在则覆盖
        /// </summary>
        public bool CompressFolder(string srcDir, string dstDirPath, string labFileName)
        {
            if (string.IsNullOrEmpty(srcDir) || string.IsNullOrEmpty(dstDirPath) || string.IsNullOrEmpty(labFileName))
            {
                PlayerLogger.LogWarning("[CoursewarePacker] compress folder: argument is null or empty.");
                return false;
            }
            if (!Directory.Exists(srcDir))
            {
                PlayerLogger.LogWarning("[CoursewarePacker] compress folder: {0} does not exist.", srcDir);
                return false;
            }
            if (!DirectoryUtility.CheckDirectory(dstDirPath))
            {
                PlayerLogger.LogWarning("[CoursewarePacker] compress folder: can not create {0}.", dstDirPath);
                return false;
            }

            // Trailing separators are trimmed so the root has one form. The destination is
            // resolved to a full path because CollectEntries compares it against full file paths.
            var srcRoot = Path.GetFullPath(srcDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            var dstFile = Path.GetFullPath(Path.Combine(dstDirPath, labFileName));
            string tempFile = null;
            try
            {
                // 先取出要压缩的内容，压缩包本身（目标位于源目录中时）不被打包
                var entries = new List<KeyValuePair<string, string>>();
                // Entries are gathered before the temp file exists, so the temp archive, which can
                // sit inside srcDir, is never collected.
                CollectEntries(srcRoot, string.Empty, dstFile, entries);

                // 先写临时文件，成功后再替换目标文件
                tempFile = Path.Combine(Path.GetDirectoryName(dstFile), string.Format(".{0}.{1}.tmp", labFileName, Guid.NewGuid().ToString("N")));
                // The leading dot and the random GUID give each attempt a distinct name, and
                // CreateNew fails rather than overwrite a file that already exists.
                using (var stream = new FileStream(tempFile, FileMode.CreateNew, FileAccess.Write))
                using (var archive = new ZipArchive(stream, ZipArchiveMode.Create, false, Encoding.UTF8))
                {
                    foreach (var pair in entries)
                    {
                        if (pair.Value == null)
                        {
                            archive.CreateEntry(pair.Key);
                        }
                        else
                        {
                            archive.CreateEntryFromFile(pair.Value, pair.Key, CompressionLevel.Optimal);
                        }
                    }
                }

                // The using blocks have closed the archive by this point, so only a complete file
                // replaces the target. Clearing tempFile then tells the finally block there is
                // nothing left to remove.
                File.Move(tempFile, dstFile, true);
                tempFile = null;
                return true;
            }
            catch (Exception ex)
            {
                PlayerLogger.LogWarning("[CoursewarePacker] compress {0} to {1} exception: {2}", srcDir, dstFile, ex.Message);
                return false;
            }
            finally
            {
                // This runs on every failure path, including an exception during Move. A failed
                // delete is swallowed so that it cannot replace the outcome already decided.
                if (tempFile != null && File.Exists(tempFile))
                {
                    try
                    {
                        File.Delete(tempFile);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// 收集压缩条目：key为包内路径，value为文件路径（空目录为null）
        /// </summary>
        private static void CollectEntries(string dir, string prefix, string excludeFile, List<KeyValuePair<string, string>> entries)
        {
            // Files are added before subdirectories, and keys always use forward slashes. Example:
            // a.txt, sub/b.txt and an empty folder e give the keys a.txt, sub/b.txt and e/, with
            // e/ paired to null.
            var files = Directory.GetFiles(dir);
            var subDirs = Directory.GetDirectories(dir);
            foreach (var file in files)
            {
                // An ordinal comparison of full paths keeps the output archive out of its own
                // contents when it sits inside the source tree.
                if (string.Equals(Path.GetFullPath(file), excludeFile, StringComparison.Ordinal))
                {
                    continue;
                }
                entries.Add(new KeyValuePair<string, string>(prefix + Path.GetFileName(file), file));
            }
            foreach (var subDir in subDirs)
            {
                var subPrefix = prefix + Path.GetFileName(subDir) + "/";
                // Only empty subdirectories get their own entry; non-empty ones are implied by
                // their files' paths. An empty source root yields no entries and an archive with
                // nothing in it.
                if (Directory.GetFileSystemEntries(subDir).Length == 0)
                {
                    entries.Add(new KeyValuePair<string, string>(subPrefix, null));
                    continue;
                }
                CollectEntries(subDir, subPrefix, excludeFile, entries);
            }
        }
    }
}

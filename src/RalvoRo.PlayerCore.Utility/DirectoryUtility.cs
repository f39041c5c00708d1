/*
 * Directory helpers: a temp root for unpacked courseware, and creating, emptying and recursively
 * copying directories. CopyDirectory compares normalized full paths, then walks the source tree
 * through CopyDirectoryInternal, passing the normalized destination root along so the walk can
 * skip it when the destination lies inside the source.
 */
using System;
using System.IO;

namespace RalvoRo.PlayerCore.Utility
{
    /// <summary>
    /// 目录工具
    /// </summary>
    public static class DirectoryUtility
    {
        /// <summary> 课件解包目录（位于系统临时目录下）的名称 </summary>
        private const string LabTempDirName = "RalvoRoPlayerCore";

        /// <summary>
        /// 课件解包的根目录，不带末尾的'/'，不存在时创建
        /// </summary>
        public static string GetSystemTempPath()
        {
            string tempPath = Path.Combine(Path.GetTempPath(), LabTempDirName);
            if (!Directory.Exists(tempPath))
            {
                Directory.CreateDirectory(tempPath);
            }
            // Backslashes become '/' and a trailing '/' is removed, so the result ends without a
            // separator.
            return tempPath.Replace("\\", "/").TrimEnd('/');
        }

        /// <summary>
        /// 确保目录存在，不存在则创建
        /// </summary>
        public static bool CheckDirectory(string dir)
        {
            if (string.IsNullOrEmpty(dir))
            {
                return false;
            }

            try
            {
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                return true;
            }
            catch (Exception)
            {
                // Any failure to create, such as an invalid path or missing permission, is
                // reported as false instead of thrown.
                return false;
            }
        }

        /// <summary>
        /// 递归复制目录（覆盖同名文件），源目录与目标目录相同时不做任何事；出错时抛出异常
        /// </summary>
        public static void CopyDirectory(string srcDir, string dstDir)
        {
            if (string.IsNullOrEmpty(srcDir))
            {
                throw new ArgumentException("source directory is null or empty.", nameof(srcDir));
            }
            if (string.IsNullOrEmpty(dstDir))
            {
                throw new ArgumentException("destination directory is null or empty.", nameof(dstDir));
            }

            string srcFull = NormalizePath(srcDir);
            string dstFull = NormalizePath(dstDir);
            // The comparison is ordinal on normalized full paths, so "a/" and "a" count as the
            // same directory while paths differing only in letter case do not.
            if (string.Equals(srcFull, dstFull, StringComparison.Ordinal))
            {
                return;
            }
            if (!Directory.Exists(srcFull))
            {
                throw new DirectoryNotFoundException(string.Format("source directory {0} does not exist.", srcDir));
            }

            // The normalized destination is passed twice: once as where to write, once as the root
            // to skip.
            CopyDirectoryInternal(srcFull, dstFull, dstFull);
        }

        /// <summary>
        /// 创建空目录：不存在则创建，存在则清空其中内容
        /// </summary>
        public static void CreateEmptyDirectory(string dir)
        {
            if (string.IsNullOrEmpty(dir))
            {
                return;
            }

            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
                return;
            }

            var dirInfo = new DirectoryInfo(dir);
            foreach (var file in dirInfo.GetFiles())
            {
                // Clearing attributes first lets read-only files be deleted.
                file.Attributes = FileAttributes.Normal;
                file.Delete();
            }
            foreach (var subDir in dirInfo.GetDirectories())
            {
                // Subdirectories are deleted recursively with their contents.
                subDir.Delete(true);
            }
        }

        private static void CopyDirectoryInternal(string srcDir, string dstDir, string rootDstDir)
        {
            // 先取出源目录内容，目标目录位于源目录之中时也不会复制到自身
            string[] files = Directory.GetFiles(srcDir);
            string[] subDirs = Directory.GetDirectories(srcDir);

            Directory.CreateDirectory(dstDir);
            foreach (var file in files)
            {
                string dstFile = Path.Combine(dstDir, Path.GetFileName(file));
                File.Copy(file, dstFile, true);
            }
            foreach (var subDir in subDirs)
            {
                string subFull = NormalizePath(subDir);
                // Deeper levels can still reach the destination: copying "/a" to "/a/b/c" lists
                // "/a/b" at the top, then finds "/a/b/c" inside it, which matches the root and is
                // skipped.
                if (string.Equals(subFull, rootDstDir, StringComparison.Ordinal))
                {
                    continue;
                }
                CopyDirectoryInternal(subFull, Path.Combine(dstDir, Path.GetFileName(subFull)), rootDstDir);
            }
        }

        private static string NormalizePath(string dir)
        {
            string full = Path.GetFullPath(dir);
            string trimmed = full.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            // Trimming separators off a root such as "/" leaves nothing, so the untrimmed full
            // path is kept.
            return trimmed.Length > 0 ? trimmed : full;
        }
    }
}

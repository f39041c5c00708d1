/*
 * Reads a whole text file as UTF-8, rejecting a null or empty path with ArgumentException before
 * File.ReadAllText, which picks up a byte order mark if present.
 */
using System;
using System.IO;
using System.Text;

namespace RalvoRo.Core.Common
{
    public static class FileReader
    {
        /// <summary>
        /// 读取整个文本文件（UTF-8，带 BOM 时按 BOM 识别编码）
        /// </summary>
        public static string ReadAllText(string path)
        {
            if (string.IsNullOrEmpty(path))
                throw new ArgumentException("file path is empty", nameof(path));

            return File.ReadAllText(path, Encoding.UTF8);
        }
    }
}

/*
 * Reads a whole text file as UTF-8. A null or empty path, or a file that does not exist, gives an
 * empty string instead of an exception.
 */
using System.IO;
using System.Text;

namespace RalvoRo.PlayerCore.Utility
{
    /// <summary>
    /// 文件工具
    /// </summary>
    public static class FileUtility
    {
        /// <summary>
        /// 读取文本文件的全部内容（UTF-8），文件不存在时返回空字符串
        /// </summary>
        public static string ReadAllText(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return string.Empty;
            }
            return File.ReadAllText(path, Encoding.UTF8);
        }
    }
}

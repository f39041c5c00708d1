/*
 * Flattens a title onto one line by replacing each run of control characters with one space and
 * trimming the ends; null or empty input comes back unchanged.
 */
using System.Text;

namespace RalvoRo.LabFramework
{
    public static class NDUtil
    {
        /// <summary>
        /// 标题在界面上单行显示：换行、制表等控制字符替换为一个空格，去掉首尾空白
        /// </summary>
        public static string TitleReplaceSpecialCharacters(string title)
        {
            if (string.IsNullOrEmpty(title))
                return title;

            var builder = new StringBuilder(title.Length);
            bool lastIsControl = false;
            foreach (char c in title)
            {
                // "A\r\n\tB\n" builds "A B " and returns "A B".
                if (char.IsControl(c))
                {
                    // 连续的控制字符（如 \r\n）只替换为一个空格
                    if (!lastIsControl)
                        builder.Append(' ');

                    lastIsControl = true;
                    continue;
                }

                builder.Append(c);
                lastIsControl = false;
            }

            return builder.ToString().Trim();
        }
    }
}

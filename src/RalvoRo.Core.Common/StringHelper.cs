/*
 * Splits delimited text through one private Split that returns an empty array for null or empty
 * text, and the whole text as one item when the separator is null or empty.
 */
using System;
using System.Globalization;

namespace RalvoRo.Core.Common
{
    public static class StringHelper
    {
        /// <summary>
        /// 按分隔符拆分为整数数组，空项忽略；空串返回空数组
        /// </summary>
        public static int[] SplitInts(string text, string separator)
        {
            string[] items = Split(text, separator, StringSplitOptions.RemoveEmptyEntries);
            var result = new int[items.Length];
            for (int i = 0; i < items.Length; i++)
            {
                // Entries are trimmed before parsing, so "1, 2,,3" with "," gives [1, 2, 3]; a
                // blank entry like " " survives RemoveEmptyEntries, trims to empty and makes
                // int.Parse throw.
                result[i] = int.Parse(items[i].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture);
            }

            return result;
        }

        /// <summary>
        /// 按分隔符拆分为字符串数组；空串返回空数组
        /// </summary>
        public static string[] SplitStrings(string text, string separator)
        {
            // Empty entries are kept: "a,,b" gives ["a", "", "b"].
            return Split(text, separator, StringSplitOptions.None);
        }

        private static string[] Split(string text, string separator, StringSplitOptions options)
        {
            if (string.IsNullOrEmpty(text))
                return new string[0];

            if (string.IsNullOrEmpty(separator))
                return new[] { text };

            return text.Split(new[] { separator }, options);
        }
    }
}

/*
 * Turns subscript and superscript markup into Unicode characters: two regexes find tag or brace
 * markers, and each captured character is looked up in a map built from paired strings, falling
 * back to the original character. Markers are removed even when nothing converts, so "_{Q}" yields
 * plain "Q" because uppercase letters have no entry.
 */
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace RalvoRo.LabFramework
{
    /// <summary>
    /// 把参数标签中的上下标标记转换为显示文本：
    /// &lt;sub&gt;x&lt;/sub&gt; 或 _{x} 为下标，&lt;sup&gt;x&lt;/sup&gt; 或 ^{x} 为上标。
    /// 有 Unicode 上下标字符的字符被替换，没有的保持原样
    /// </summary>
    public static class SubSupReplace
    {
        private static readonly Regex subPattern = new Regex(@"<sub>(.*?)</sub>|_\{(.*?)\}", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        private static readonly Regex supPattern = new Regex(@"<sup>(.*?)</sup>|\^\{(.*?)\}", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        private static readonly Dictionary<char, char> subscripts = CreateMap(
            "0123456789+-=()aehijklmnoprstuvx",
            "₀₁₂₃₄₅₆₇₈₉₊₋₌₍₎ₐₑₕᵢⱼₖₗₘₙₒₚᵣₛₜᵤᵥₓ");

        private static readonly Dictionary<char, char> superscripts = CreateMap(
            "0123456789+-=()abcdefghijklmnoprstuvwxyz",
            "⁰¹²³⁴⁵⁶⁷⁸⁹⁺⁻⁼⁽⁾ᵃᵇᶜᵈᵉᶠᵍʰⁱʲᵏˡᵐⁿᵒᵖʳˢᵗᵘᵛʷˣʸᶻ");

        public static string Replace(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;

            // Subscripts are replaced before superscripts; "H_{2}O" becomes "H₂O" and "x^{n+1}"
            // becomes "xⁿ⁺¹".
            string result = subPattern.Replace(text, m => Convert(GroupValue(m), subscripts));
            result = supPattern.Replace(result, m => Convert(GroupValue(m), superscripts));
            return result;
        }

        private static string GroupValue(Match match)
        {
            // Group 1 holds the tag form and group 2 the brace form; exactly one branch matches
            // per match.
            return match.Groups[1].Success ? match.Groups[1].Value : match.Groups[2].Value;
        }

        private static string Convert(string value, Dictionary<char, char> map)
        {
            var builder = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                char mapped;
                builder.Append(map.TryGetValue(c, out mapped) ? mapped : c);
            }

            return builder.ToString();
        }

        private static Dictionary<char, char> CreateMap(string from, string to)
        {
            var map = new Dictionary<char, char>();
            for (int i = 0; i < from.Length; i++)
            {
                map[from[i]] = to[i];
            }

            // 减号的另一种写法
            if (map.ContainsKey('-'))
                map['−'] = map['-'];

            // Both maps include '-', so each also accepts the Unicode minus sign.
            return map;
        }
    }
}

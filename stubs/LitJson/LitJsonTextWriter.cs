// Stand-in replacement of LitJSON (with this project's fork additions) built on Newtonsoft.Json.
// Not the real LitJSON library: a Newtonsoft JsonTextWriter that writes strings and numbers the way
// LitJSON's JsonWriter does.

using System.Globalization;
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace LitJson
{
    /// <summary>
    /// Compact writer with LitJSON's text rules: strings keep printable ASCII as is and escape the rest
    /// (\n \r \t \f \b \" \\ and \uXXXX with upper-case hex), a real number without '.' or 'E' in its
    /// round-trip text gets ".0".
    /// </summary>
    internal sealed class LitJsonTextWriter : JsonTextWriter
    {
        public LitJsonTextWriter(TextWriter textWriter)
            : base(textWriter)
        {
            Formatting = Formatting.None;
            Culture = CultureInfo.InvariantCulture;
        }

        public override void WritePropertyName(string name)
        {
            base.WritePropertyName(Escape(name), false);
        }

        /// <summary>
        /// The escape flag is ignored: names always get LitJSON's escaping, unlike Newtonsoft's
        /// JsonTextWriter, which writes the name raw when the flag is false.
        /// </summary>
        public override void WritePropertyName(string name, bool escape)
        {
            base.WritePropertyName(Escape(name), false);
        }

        public override void WriteValue(string value)
        {
            if (value == null)
                WriteNull();
            else
                WriteRawValue("\"" + Escape(value) + "\"");
        }

        public override void WriteValue(char value)
        {
            WriteValue(value.ToString());
        }

        public override void WriteValue(char? value)
        {
            if (value == null)
                WriteNull();
            else
                WriteValue(value.Value.ToString());
        }

        public override void WriteValue(double value)
        {
            WriteRawValue(FormatReal(value.ToString("R", CultureInfo.InvariantCulture)));
        }

        public override void WriteValue(double? value)
        {
            if (value == null)
                WriteNull();
            else
                WriteValue(value.Value);
        }

        public override void WriteValue(float value)
        {
            WriteRawValue(FormatReal(value.ToString("R", CultureInfo.InvariantCulture)));
        }

        public override void WriteValue(float? value)
        {
            if (value == null)
                WriteNull();
            else
                WriteValue(value.Value);
        }

        /// <summary>LitJSON: a real written without '.' or 'E' gets ".0" (1 -> 1.0).</summary>
        private static string FormatReal(string text)
        {
            if (text.IndexOf('.') == -1 && text.IndexOf('E') == -1)
                return text + ".0";
            return text;
        }

        /// <summary>The string escaping of LitJSON's JsonWriter.PutString (without the quotes).</summary>
        internal static string Escape(string str)
        {
            StringBuilder sb = new StringBuilder(str.Length + 8);
            foreach (char c in str)
            {
                switch (c)
                {
                    case '\n':
                        sb.Append("\\n");
                        continue;
                    case '\r':
                        sb.Append("\\r");
                        continue;
                    case '\t':
                        sb.Append("\\t");
                        continue;
                    case '"':
                    case '\\':
                        sb.Append('\\').Append(c);
                        continue;
                    case '\f':
                        sb.Append("\\f");
                        continue;
                    case '\b':
                        sb.Append("\\b");
                        continue;
                }

                if (c >= 32 && c <= 126)
                {
                    sb.Append(c);
                    continue;
                }

                sb.Append("\\u").Append(((int)c).ToString("X4", CultureInfo.InvariantCulture));
            }
            return sb.ToString();
        }
    }
}

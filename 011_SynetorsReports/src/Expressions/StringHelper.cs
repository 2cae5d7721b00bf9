using System;
using System.Globalization;
using System.Text;

namespace Synetors.Reports.Expressions
{
    /// <summary>
    /// Reads the text of string and character literals, without their quotes.
    /// </summary>
    internal static class StringHelper
    {
        /// <summary>
        /// Resolves the escapes \\ \" \' \0 \a \b \f \n \r \t \v and \uXXXX. A backslash before
        /// any other character keeps that character.
        /// </summary>
        internal static string ParseLiteral(string value)
        {
            var builder = new StringBuilder(value.Length);
            for (int i = 0; i < value.Length; i++)
            {
                char c = value[i];
                if (c != '\\' || i == value.Length - 1)
                {
                    builder.Append(c);
                    continue;
                }

                c = value[++i];
                switch (c)
                {
                    case '0': builder.Append('\0'); break;
                    case 'a': builder.Append('\a'); break;
                    case 'b': builder.Append('\b'); break;
                    case 'f': builder.Append('\f'); break;
                    case 'n': builder.Append('\n'); break;
                    case 'r': builder.Append('\r'); break;
                    case 't': builder.Append('\t'); break;
                    case 'v': builder.Append('\v'); break;
                    case 'u':
                        builder.Append((char)int.Parse(value.Substring(i + 1, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                        i += 4;
                        break;
                    default: builder.Append(c); break;
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// In a verbatim string only a doubled quote stands for one quote.
        /// </summary>
        internal static string ParseVerbatimStringLiteral(string value)
        {
            return value.Replace("\"\"", "\"");
        }

        /// <summary>
        /// The one character that the literal text stands for.
        /// </summary>
        internal static char ToChar(string value)
        {
            var text = ParseLiteral(value);
            if (text.Length != 1)
                throw new FormatException(SR.StringToCharConversionErrorMsg);

            return text[0];
        }
    }
}

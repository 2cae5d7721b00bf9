using System;
using System.Text;

namespace Synetors.Models.Data.Serialization
{
	/// <summary>
	/// Escapes text for the XML that <see cref="DataXmlWriter"/> builds by hand, and undoes the
	/// brace escaping of binding expressions for <see cref="DataXmlReader"/>.
	/// </summary>
	internal static class XmlUtility
	{
		/// <summary>
		/// Turns each "{{" into "{" and each "}}" into "}", undoing
		/// <see cref="XmlEncodeAttributeNoBraces"/>. For example, "a{{b}}" gives "a{b}".
		/// </summary>
		public static string RemoveDoubleBraces(string value)
		{
			if (value.IndexOf("{{", StringComparison.Ordinal) == -1 &&
				value.IndexOf("}}", StringComparison.Ordinal) == -1)
				return value;

			StringBuilder result = new StringBuilder(value.Length);
			for (int i = 0; i < value.Length; i++)
			{
				char character = value[i];
				result.Append(character);
				if ((character == '{' || character == '}') && i + 1 < value.Length && value[i + 1] == character)
					i++;
			}

			return result.ToString();
		}

		/// <summary>
		/// Appends a value for a double-quoted attribute. Tabs and line breaks are written as
		/// character references, because the XML reader turns them into spaces otherwise. A null
		/// value appends nothing.
		/// </summary>
		public static void XmlEncodeAttribute(string value, StringBuilder output)
		{
			Encode(value, output, true, false);
		}

		/// <summary>
		/// Appends a value like <see cref="XmlEncodeAttribute"/> and doubles every brace, so the
		/// value can stand inside the braces of a binding expression.
		/// </summary>
		public static void XmlEncodeAttributeNoBraces(string value, StringBuilder output)
		{
			Encode(value, output, true, true);
		}

		/// <summary>
		/// Appends a value as element text. Line breaks are kept as they are: the reader restores
		/// the "\r\n" that XML parsing turns into "\n".
		/// </summary>
		public static void XmlEncodeElement(string value, StringBuilder output)
		{
			Encode(value, output, false, false);
		}

		private static void Encode(string value, StringBuilder output, bool attribute, bool doubleBraces)
		{
			if (value == null)
				return;

			for (int i = 0; i < value.Length; i++)
			{
				char character = value[i];
				switch (character)
				{
					case '&':
						output.Append("&amp;");
						break;
					case '<':
						output.Append("&lt;");
						break;
					case '>':
						output.Append("&gt;");
						break;
					case '"':
						if (attribute)
							output.Append("&quot;");
						else
							output.Append(character);
						break;
					case '\t':
						if (attribute)
							output.Append("&#x9;");
						else
							output.Append(character);
						break;
					case '\n':
						if (attribute)
							output.Append("&#xA;");
						else
							output.Append(character);
						break;
					case '\r':
						if (attribute)
							output.Append("&#xD;");
						else
							output.Append(character);
						break;
					case '{':
					case '}':
						output.Append(character);
						if (doubleBraces)
							output.Append(character);
						break;
					default:
						output.Append(character);
						break;
				}
			}
		}
	}
}

namespace Synetors.Reports
{
    using System;
    using System.Globalization;

    /// <summary>
    /// A colour by its alpha, red, green and blue bytes, as <see cref="Utilities.ParseColor"/> reads
    /// it. It needs none of the presentation assemblies, so the exporters run where they are
    /// missing; the viewer's brushes take it as a <see cref="System.Windows.Media.Color"/>.
    /// </summary>
    internal struct ArgbColor
    {
        public byte A, R, G, B;

        internal ArgbColor(byte a, byte r, byte g, byte b)
        {
            A = a;
            R = r;
            G = g;
            B = b;
        }

        /// <summary>
        /// Reads a colour name ("Black", in any case) or "#RGB", "#ARGB", "#RRGGBB", "#AARRGGBB";
        /// any other text is a <see cref="FormatException"/>.
        /// </summary>
        internal static ArgbColor Parse(string color)
        {
            string text = color == null ? string.Empty : color.Trim();
            uint value;
            if (text.StartsWith("#", StringComparison.Ordinal) && (text.Length == 4 || text.Length == 5 || text.Length == 7 || text.Length == 9)
                && uint.TryParse(text.Substring(1), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out value))
            {
                int digits = text.Length - 1;
                if (digits <= 4)
                {
                    // One digit a channel stands for the digit twice: #F80 is #FF8800.
                    uint wide = 0;
                    for (int shift = 0; shift < 16; shift += 4)
                        wide |= ((value >> shift) & 0xF) * 0x11u << (shift * 2);
                    value = wide | (digits == 3 ? 0xFF000000u : 0u);
                }
                else if (digits == 6)
                {
                    value |= 0xFF000000u;
                }
                return new ArgbColor((byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value);
            }

            System.Drawing.KnownColor known;
            if (text.Length > 0 && char.IsLetter(text[0]) && text.IndexOf(',') < 0 && Enum.TryParse(text, true, out known))
            {
                System.Drawing.Color named = System.Drawing.Color.FromKnownColor(known);
                if (!named.IsSystemColor)
                    return new ArgbColor(named.A, named.R, named.G, named.B);
            }
            throw new FormatException("The colour '" + color + "' is not a colour name or a hexadecimal colour.");
        }

        public static implicit operator System.Windows.Media.Color(ArgbColor color)
        {
            return System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
        }
    }
}

using System;

namespace Synetors.Documents.Reports.Graphics
{
    /// <summary>
    /// Style flags of a <see cref="Font"/>; Normal and Regular both mean no flag set.
    /// </summary>
    [Flags]
    public enum FontStyle
    {
        Regular = 0,
        Normal = Regular,
        Bold = 1,
        Italic = 2,
        BoldItalic = Bold | Italic,
        Underline = 4,
        Strikeout = 8,
        DoubleUnderline = 16,
        DoubleStrikeout = 32
    }
}

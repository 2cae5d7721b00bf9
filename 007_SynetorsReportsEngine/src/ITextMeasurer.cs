namespace Synetors.Reports.Engine
{
    /// <summary>
    /// Measures the height in pixels that a text takes at a width in pixels, in a font given by
    /// family, size in points, weight and style, wrapped at the width or on one line.
    /// </summary>
    internal interface ITextMeasurer
    {
        double GetHeight(string text, string fontFamily, double fontSize, bool bold, bool italic, double width, bool wrap);
    }
}

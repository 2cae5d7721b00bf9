namespace Synetors.Reports.Instance
{
    using System.Drawing;
    using FontStyle = System.Drawing.FontStyle;
    using FontFamily = System.Drawing.FontFamily;

    /// <summary>
    /// Measures text with System.Drawing at 96 pixels per inch, the unit of the report's pixels.
    /// One drawing surface serves all sessions, one measure at a time.
    /// </summary>
    internal class TextMeasurer : Synetors.Reports.Engine.ITextMeasurer
    {
        private static readonly object SurfaceLock = new object();

        private static Graphics _surface;

        public double GetHeight(string text, string fontFamily, double fontSize, bool bold, bool italic, double width, bool wrap)
        {
            var style = (bold ? FontStyle.Bold : FontStyle.Regular) | (italic ? FontStyle.Italic : FontStyle.Regular);
            lock (SurfaceLock)
            {
                if (_surface == null)
                {
                    var bitmap = new Bitmap(1, 1);
                    bitmap.SetResolution(96, 96);
                    _surface = Graphics.FromImage(bitmap);
                    _surface.PageUnit = GraphicsUnit.Pixel;
                }

                using (var font = new Font(string.IsNullOrEmpty(fontFamily) ? FontFamily.GenericSansSerif.Name : fontFamily, (float)fontSize, style, GraphicsUnit.Point))
                using (var format = new StringFormat(wrap ? 0 : StringFormatFlags.NoWrap))
                {
                    // An empty text still takes one line.
                    var measured = _surface.MeasureString(string.IsNullOrEmpty(text) ? " " : text, font, new SizeF((float)width, float.MaxValue), format);
                    return measured.Height;
                }
            }
        }
    }
}

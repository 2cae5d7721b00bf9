using System.Globalization;
using System.Text;

namespace Synetors.Documents.Reports.Utils
{
    /// <summary>
    /// Culture-free text forms of numbers, dates, matrices and paths, as XML attributes and the
    /// plain-text writer take them.
    /// </summary>
    internal static class Converter
    {
        public static readonly NumberFormatInfo NumberFormatInfo = CultureInfo.InvariantCulture.NumberFormat;

        public static readonly DateTimeFormatInfo DateTimeFormatInfo = CultureInfo.InvariantCulture.DateTimeFormat;

        /// <summary>
        /// At most the given number of decimals, trailing zeros dropped: 1.5 gives "1.5", 2 gives "2".
        /// </summary>
        public static string ToString(float value, int decimals)
        {
            return System.Math.Round(value, decimals).ToString("0." + new string('#', decimals), NumberFormatInfo);
        }

        /// <summary>
        /// "M11,M12,M21,M22,Dx,Dy", an XPS RenderTransform.
        /// </summary>
        public static string ToString(Graphics.Matrix matrix)
        {
            return ToString(matrix.M11, 5) + "," + ToString(matrix.M12, 5) + "," + ToString(matrix.M21, 5) + ","
                + ToString(matrix.M22, 5) + "," + ToString(matrix.Dx, 3) + "," + ToString(matrix.Dy, 3);
        }

        /// <summary>
        /// The path in XPS's abbreviated geometry syntax: F0 (even-odd) or F1 (non-zero), then M, L,
        /// C and Z commands.
        /// </summary>
        public static string ToString(Graphics.Path path)
        {
            PathData data = new PathData(path.Mode == Graphics.FillMode.Alternate ? "F0" : "F1");
            path.Playback(data);
            return data.ToString();
        }

        /// <summary>
        /// The byte as two upper-case hexadecimal digits.
        /// </summary>
        public static string ToHex(byte value)
        {
            return value.ToString("X2", NumberFormatInfo);
        }

        private class PathData : Graphics.IGraphics
        {
            private readonly StringBuilder _data;

            public PathData(string fillRule)
            {
                this._data = new StringBuilder(fillRule);
            }

            public void MoveTo(float x, float y)
            {
                this._data.Append(" M ").Append(Point(x, y));
            }

            public void LineTo(float x, float y)
            {
                this._data.Append(" L ").Append(Point(x, y));
            }

            public void CurveTo(float x1, float y1, float x2, float y2, float x3, float y3)
            {
                this._data.Append(" C ").Append(Point(x1, y1)).Append(' ').Append(Point(x2, y2)).Append(' ').Append(Point(x3, y3));
            }

            public void ClosePath()
            {
                this._data.Append(" Z");
            }

            public override string ToString()
            {
                return this._data.ToString();
            }

            private static string Point(float x, float y)
            {
                return Converter.ToString(x, 3) + "," + Converter.ToString(y, 3);
            }
        }
    }
}

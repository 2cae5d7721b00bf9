/*
 * Holds an ARGB colour that cannot change once built, with equality by channel; it is made from
 * separate channels or a System.Drawing colour and turned back into one by ToNative.
 */
namespace Synetors.Documents.Reports.Graphics
{
    /// <summary>
    /// An ARGB colour.
    /// </summary>
    public class Color
    {
        public Color(byte a, byte r, byte g, byte b)
        {
            this.A = a;
            this.R = r;
            this.G = g;
            this.B = b;
        }

        /// <summary>
        /// An opaque colour.
        /// </summary>
        public Color(byte r, byte g, byte b)
            : this(255, r, g, b)
        {
        }

        public Color(System.Drawing.Color color)
            : this(color.A, color.R, color.G, color.B)
        {
        }

        public byte A { get; private set; }

        public byte R { get; private set; }

        public byte G { get; private set; }

        public byte B { get; private set; }

        internal System.Drawing.Color ToNative()
        {
            return System.Drawing.Color.FromArgb(this.A, this.R, this.G, this.B);
        }

        public override bool Equals(object obj)
        {
            Color other = obj as Color;
            // A null or a non-Color argument gives false, so two colours are equal only when all
            // four channels match.
            return other != null && other.A == this.A && other.R == this.R && other.G == this.G && other.B == this.B;
        }

        public override int GetHashCode()
        {
            // Packs each channel into its own byte of the int, alpha highest; opaque black (255,
            // 0, 0, 0) gives 0xFF000000, a negative int.
            return (this.A << 24) | (this.R << 16) | (this.G << 8) | this.B;
        }
    }
}

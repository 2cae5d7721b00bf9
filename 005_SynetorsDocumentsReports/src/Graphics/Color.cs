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

        public byte A { get; private set; }

        public byte R { get; private set; }

        public byte G { get; private set; }

        public byte B { get; private set; }

        public override bool Equals(object obj)
        {
            Color other = obj as Color;
            return other != null && other.A == this.A && other.R == this.R && other.G == this.G && other.B == this.B;
        }

        public override int GetHashCode()
        {
            return (this.A << 24) | (this.R << 16) | (this.G << 8) | this.B;
        }
    }
}

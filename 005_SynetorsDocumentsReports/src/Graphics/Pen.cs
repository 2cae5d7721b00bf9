namespace Synetors.Documents.Reports.Graphics
{
    /// <summary>
    /// The dash pattern of a <see cref="Pen"/>.
    /// </summary>
    public enum DashStyle
    {
        Solid,
        Dash,
        Dot,
        DashDot,
        DashDotDot
    }

    /// <summary>
    /// Colour, width in points and dash pattern of a stroked line.
    /// </summary>
    public class Pen
    {
        public Pen(Color color, float width)
            : this(color, width, DashStyle.Solid)
        {
        }

        public Pen(Color color, float width, DashStyle dashStyle)
        {
            this.Color = color;
            this.Width = width;
            this.DashStyle = dashStyle;
        }

        public Color Color { get; private set; }

        public float Width { get; private set; }

        public DashStyle DashStyle { get; private set; }
    }
}

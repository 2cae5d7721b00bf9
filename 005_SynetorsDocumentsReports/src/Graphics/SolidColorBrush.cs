/*
 * A brush of one colour that copies itself and turns into a System.Drawing solid brush with the
 * same alpha, red, green and blue.
 */
namespace Synetors.Documents.Reports.Graphics
{
    /// <summary>
    /// A brush of one colour.
    /// </summary>
    public class SolidColorBrush : DirectBrush
    {
        public SolidColorBrush(Color color)
        {
            this.Color = color;
        }

        public Color Color { get; private set; }

        public override BrushType Type
        {
            get { return BrushType.SolidColor; }
        }

        public override Brush Clone()
        {
            return new SolidColorBrush(this.Color);
        }

        /// <summary>
        /// Builds a new native brush on each call; FromArgb takes the channels in alpha, red,
        /// green, blue order.
        /// </summary>
        internal override System.Drawing.Brush ToNative()
        {
            return new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(this.Color.A, this.Color.R, this.Color.G, this.Color.B));
        }
    }
}

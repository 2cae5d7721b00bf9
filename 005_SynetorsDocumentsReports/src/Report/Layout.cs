using Synetors.Documents.Reports.Graphics;

namespace Synetors.Documents.Reports.Report
{
    /// <summary>
    /// Horizontal or vertical place of content within its box.
    /// </summary>
    public enum Alignment
    {
        Left,
        Center,
        Right,
        Top,
        Middle,
        Bottom
    }

    /// <summary>
    /// Where content lies within the box that holds it; the default is top left.
    /// </summary>
    public class ContentAlignment
    {
        private Alignment _horizontal = Alignment.Left;
        private Alignment _vertical = Alignment.Top;

        public Alignment Horizontal
        {
            get { return this._horizontal; }
            set { this._horizontal = value; }
        }

        public Alignment Vertical
        {
            get { return this._vertical; }
            set { this._vertical = value; }
        }
    }

    /// <summary>
    /// The width of an element: fixed in points, or <see cref="AutoWidth"/>, which takes the room the
    /// element's container leaves (an image's own size).
    /// </summary>
    public abstract class Width
    {
    }

    public class FixedWidth : Width
    {
        public FixedWidth(float value)
        {
            this.Value = value;
        }

        public float Value { get; private set; }
    }

    public sealed class AutoWidth : Width
    {
        public static readonly AutoWidth Instance = new AutoWidth();

        private AutoWidth()
        {
        }
    }

    /// <summary>
    /// The height of an element, as <see cref="Width"/> is its width.
    /// </summary>
    public abstract class Height
    {
    }

    public class FixedHeight : Height
    {
        public FixedHeight(float value)
        {
            this.Value = value;
        }

        public float Value { get; private set; }
    }

    public sealed class AutoHeight : Height
    {
        public static readonly AutoHeight Instance = new AutoHeight();

        private AutoHeight()
        {
        }
    }

    /// <summary>
    /// A line along one side of a box, stroked centred on the box's edge, so that half its width lies inside.
    /// </summary>
    public class Border
    {
        public Border(Pen pen)
        {
            this.Pen = pen;
        }

        public Pen Pen { get; private set; }
    }

    /// <summary>
    /// The four sides' borders of a box; a side without a border is null.
    /// </summary>
    public class Borders
    {
        public Border Left { get; set; }

        public Border Top { get; set; }

        public Border Right { get; set; }

        public Border Bottom { get; set; }

        public Border All
        {
            set
            {
                this.Left = value;
                this.Top = value;
                this.Right = value;
                this.Bottom = value;
            }
        }
    }

    /// <summary>
    /// The fill of a box.
    /// </summary>
    public class Background
    {
        public Background(Color color)
        {
            this.Color = color;
        }

        public Color Color { get; private set; }
    }

    /// <summary>
    /// Space in points on each side: inside a text's box, around a site's box.
    /// </summary>
    public class Paddings
    {
        public float Left { get; set; }

        public float Top { get; set; }

        public float Right { get; set; }

        public float Bottom { get; set; }
    }

    /// <summary>
    /// Page size in points.
    /// </summary>
    public class PageSize
    {
        public PageSize(float width, float height)
        {
            this.Width = width;
            this.Height = height;
        }

        public float Width { get; private set; }

        public float Height { get; private set; }
    }

    /// <summary>
    /// Page margins in points: the page's content starts at Left, Top and is cut at Right and Bottom.
    /// </summary>
    public class PageMargins
    {
        public float Left { get; set; }

        public float Top { get; set; }

        public float Right { get; set; }

        public float Bottom { get; set; }
    }
}

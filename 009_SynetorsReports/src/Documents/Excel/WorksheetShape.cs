namespace Synetors.Documents.Excel
{
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Windows;
    using System.Windows.Media.Imaging;
    using Synetors.Imaging;

    /// <summary>
    /// How a shape follows the cells under it when they are moved or resized.
    /// </summary>
    public enum ShapePositioningMode
    {
        MoveAndSizeWithCells,
        DontMoveOrSizeWithCells
    }

    /// <summary>
    /// A solid fill of a shape.
    /// </summary>
    public class ShapeFill
    {
        private ShapeFill(Color color)
        {
            Color = color;
        }

        internal Color Color { get; private set; }

        public static ShapeFill FromColor(Color color)
        {
            return new ShapeFill(color);
        }
    }

    /// <summary>
    /// A solid outline of a shape.
    /// </summary>
    public class ShapeOutline
    {
        private ShapeOutline(Color color)
        {
            Color = color;
        }

        internal Color Color { get; private set; }

        public static ShapeOutline FromColor(Color color)
        {
            return new ShapeOutline(color);
        }
    }

    /// <summary>
    /// A shape placed over a worksheet by its bounds in twips. A shape without a fill or an
    /// outline has none.
    /// </summary>
    public abstract class WorksheetShape
    {
        public ShapeFill Fill { get; set; }

        public ShapeOutline Outline { get; set; }

        public ShapePositioningMode PositioningMode { get; set; }

        internal Rect BoundsInTwips { get; private set; }

        /// <summary>
        /// Places the shape over the worksheet at the bounds, in twips from the top left corner
        /// of the first cell.
        /// </summary>
        public void SetBoundsInTwips(Worksheet worksheet, Rect bounds)
        {
            BoundsInTwips = bounds;
        }
    }

    /// <summary>
    /// The shapes of a worksheet, each drawn over the ones added before it.
    /// </summary>
    public class WorksheetShapeCollection : IEnumerable<WorksheetShape>
    {
        private readonly List<WorksheetShape> _shapes = new List<WorksheetShape>();

        internal WorksheetShapeCollection()
        {
        }

        public void Add(WorksheetShape shape)
        {
            _shapes.Add(shape);
        }

        public IEnumerator<WorksheetShape> GetEnumerator()
        {
            return _shapes.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// A picture, kept as the PNG file that the encoder makes of the bitmap.
    /// </summary>
    public class WorksheetImage : WorksheetShape
    {
        public WorksheetImage(BitmapSource image, PngImageEncoder encoder, List<EncodingProperty> properties)
        {
            using (var stream = new MemoryStream())
            {
                encoder.Encode(image, properties, stream);
                Png = stream.ToArray();
            }
        }

        internal byte[] Png { get; set; }
    }

    /// <summary>
    /// Text whose characters from given positions on take given fonts.
    /// </summary>
    public class FormattedString
    {
        private readonly SortedDictionary<int, WorkbookFont> _fonts = new SortedDictionary<int, WorkbookFont>();

        public FormattedString(string value)
        {
            Value = value ?? string.Empty;
        }

        internal string Value { get; private set; }

        /// <summary>
        /// The font of the characters from the start index to the end of the text.
        /// </summary>
        public IWorkbookFont GetFont(int startIndex)
        {
            WorkbookFont font;
            if (!_fonts.TryGetValue(startIndex, out font))
            {
                font = new WorkbookFont();
                _fonts.Add(startIndex, font);
            }
            return font;
        }

        /// <summary>
        /// The fonts by the start index of the characters they take.
        /// </summary>
        internal IEnumerable<KeyValuePair<int, WorkbookFont>> Fonts { get { return _fonts; } }
    }
}

namespace Synetors.Documents.Excel.PredefinedShapes
{
    /// <summary>
    /// A rectangle with text.
    /// </summary>
    public class RectangleShape : WorksheetShape
    {
        public FormattedString Text { get; set; }
    }
}

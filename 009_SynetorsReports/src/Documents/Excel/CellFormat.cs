namespace Synetors.Documents.Excel
{
    using System.Drawing;

    /// <summary>
    /// A boolean format setting that may be left to the default.
    /// </summary>
    public enum ExcelDefaultableBoolean
    {
        Default,
        True,
        False
    }

    public enum FillPatternStyle
    {
        None,
        Solid
    }

    public enum CellBorderLineStyle
    {
        None,
        Thin,
        Medium,
        Thick
    }

    public enum HorizontalCellAlignment
    {
        /// <summary>Text to the left, numbers to the right.</summary>
        Default,
        Left,
        Center,
        Right
    }

    public enum VerticalCellAlignment
    {
        /// <summary>At the bottom.</summary>
        Default,
        Top,
        Center,
        Bottom
    }

    public enum FontUnderlineStyle
    {
        None,
        Single
    }

    /// <summary>
    /// The format of a cell or merged region. Colours are written without their alpha; a fill
    /// whose colour is fully transparent is no fill.
    /// </summary>
    public interface IWorksheetCellFormat
    {
        IWorkbookFont Font { get; }
        FillPatternStyle FillPattern { get; set; }
        Color FillPatternForegroundColor { get; set; }
        CellBorderLineStyle TopBorderStyle { get; set; }
        CellBorderLineStyle LeftBorderStyle { get; set; }
        CellBorderLineStyle BottomBorderStyle { get; set; }
        CellBorderLineStyle RightBorderStyle { get; set; }
        Color TopBorderColor { get; set; }
        Color LeftBorderColor { get; set; }
        Color BottomBorderColor { get; set; }
        Color RightBorderColor { get; set; }
        HorizontalCellAlignment Alignment { get; set; }
        VerticalCellAlignment VerticalAlignment { get; set; }
        ExcelDefaultableBoolean WrapText { get; set; }
    }

    /// <summary>
    /// A font of a cell format or of formatted text. A colour left empty is the automatic one.
    /// </summary>
    public interface IWorkbookFont
    {
        string Name { get; set; }

        /// <summary>The size in twips.</summary>
        int Height { get; set; }

        Color Color { get; set; }
        ExcelDefaultableBoolean Bold { get; set; }
        ExcelDefaultableBoolean Italic { get; set; }
        FontUnderlineStyle UnderlineStyle { get; set; }
    }

    /// <summary>
    /// A cell format that knows which settings were made, so that a merged region's format can be
    /// laid over its cells' own formats setting by setting.
    /// </summary>
    internal sealed class WorksheetCellFormat : IWorksheetCellFormat
    {
        private readonly WorkbookFont _font = new WorkbookFont();
        private FillPatternStyle? _fillPattern;
        private Color? _fillPatternForegroundColor;
        private CellBorderLineStyle? _topBorderStyle, _leftBorderStyle, _bottomBorderStyle, _rightBorderStyle;
        private Color? _topBorderColor, _leftBorderColor, _bottomBorderColor, _rightBorderColor;
        private HorizontalCellAlignment? _alignment;
        private VerticalCellAlignment? _verticalAlignment;
        private ExcelDefaultableBoolean? _wrapText;

        public IWorkbookFont Font { get { return _font; } }

        internal WorkbookFont OwnFont { get { return _font; } }

        public FillPatternStyle FillPattern { get { return _fillPattern ?? FillPatternStyle.None; } set { _fillPattern = value; } }
        public Color FillPatternForegroundColor { get { return _fillPatternForegroundColor ?? Color.Empty; } set { _fillPatternForegroundColor = value; } }
        public CellBorderLineStyle TopBorderStyle { get { return _topBorderStyle ?? CellBorderLineStyle.None; } set { _topBorderStyle = value; } }
        public CellBorderLineStyle LeftBorderStyle { get { return _leftBorderStyle ?? CellBorderLineStyle.None; } set { _leftBorderStyle = value; } }
        public CellBorderLineStyle BottomBorderStyle { get { return _bottomBorderStyle ?? CellBorderLineStyle.None; } set { _bottomBorderStyle = value; } }
        public CellBorderLineStyle RightBorderStyle { get { return _rightBorderStyle ?? CellBorderLineStyle.None; } set { _rightBorderStyle = value; } }
        public Color TopBorderColor { get { return _topBorderColor ?? Color.Empty; } set { _topBorderColor = value; } }
        public Color LeftBorderColor { get { return _leftBorderColor ?? Color.Empty; } set { _leftBorderColor = value; } }
        public Color BottomBorderColor { get { return _bottomBorderColor ?? Color.Empty; } set { _bottomBorderColor = value; } }
        public Color RightBorderColor { get { return _rightBorderColor ?? Color.Empty; } set { _rightBorderColor = value; } }
        public HorizontalCellAlignment Alignment { get { return _alignment ?? HorizontalCellAlignment.Default; } set { _alignment = value; } }
        public VerticalCellAlignment VerticalAlignment { get { return _verticalAlignment ?? VerticalCellAlignment.Default; } set { _verticalAlignment = value; } }
        public ExcelDefaultableBoolean WrapText { get { return _wrapText ?? ExcelDefaultableBoolean.Default; } set { _wrapText = value; } }

        /// <summary>
        /// This format with the settings made on the other laid over it. The other's borders are
        /// taken only on the sides named, the outer edges of a merged region.
        /// </summary>
        internal WorksheetCellFormat Overlay(WorksheetCellFormat other, bool top, bool left, bool bottom, bool right)
        {
            var result = new WorksheetCellFormat();
            result._font.CopyFrom(_font);
            result._font.CopyFrom(other._font);
            result._fillPattern = other._fillPattern ?? _fillPattern;
            result._fillPatternForegroundColor = other._fillPatternForegroundColor ?? _fillPatternForegroundColor;
            result._topBorderStyle = top ? other._topBorderStyle ?? _topBorderStyle : _topBorderStyle;
            result._topBorderColor = top ? other._topBorderColor ?? _topBorderColor : _topBorderColor;
            result._leftBorderStyle = left ? other._leftBorderStyle ?? _leftBorderStyle : _leftBorderStyle;
            result._leftBorderColor = left ? other._leftBorderColor ?? _leftBorderColor : _leftBorderColor;
            result._bottomBorderStyle = bottom ? other._bottomBorderStyle ?? _bottomBorderStyle : _bottomBorderStyle;
            result._bottomBorderColor = bottom ? other._bottomBorderColor ?? _bottomBorderColor : _bottomBorderColor;
            result._rightBorderStyle = right ? other._rightBorderStyle ?? _rightBorderStyle : _rightBorderStyle;
            result._rightBorderColor = right ? other._rightBorderColor ?? _rightBorderColor : _rightBorderColor;
            result._alignment = other._alignment ?? _alignment;
            result._verticalAlignment = other._verticalAlignment ?? _verticalAlignment;
            result._wrapText = other._wrapText ?? _wrapText;
            return result;
        }

        /// <summary>
        /// A text that is equal for two formats exactly when they give the same cell style.
        /// </summary>
        internal string Key
        {
            get
            {
                return string.Join("|", _font.Key, FillPattern, FillPatternForegroundColor.ToArgb(),
                    TopBorderStyle, TopBorderColor.ToArgb(), LeftBorderStyle, LeftBorderColor.ToArgb(),
                    BottomBorderStyle, BottomBorderColor.ToArgb(), RightBorderStyle, RightBorderColor.ToArgb(),
                    Alignment, VerticalAlignment, WrapText);
            }
        }
    }

    /// <summary>
    /// A font that knows which settings were made.
    /// </summary>
    internal sealed class WorkbookFont : IWorkbookFont
    {
        private string _name;
        private int? _height;
        private Color? _color;
        private ExcelDefaultableBoolean? _bold, _italic;
        private FontUnderlineStyle? _underlineStyle;

        public string Name { get { return _name; } set { _name = value; } }
        public int Height { get { return _height ?? 0; } set { _height = value; } }
        public Color Color { get { return _color ?? Color.Empty; } set { _color = value; } }
        public ExcelDefaultableBoolean Bold { get { return _bold ?? ExcelDefaultableBoolean.Default; } set { _bold = value; } }
        public ExcelDefaultableBoolean Italic { get { return _italic ?? ExcelDefaultableBoolean.Default; } set { _italic = value; } }
        public FontUnderlineStyle UnderlineStyle { get { return _underlineStyle ?? FontUnderlineStyle.None; } set { _underlineStyle = value; } }

        /// <summary>
        /// Takes the settings made on the other font.
        /// </summary>
        internal void CopyFrom(WorkbookFont other)
        {
            _name = other._name ?? _name;
            _height = other._height ?? _height;
            _color = other._color ?? _color;
            _bold = other._bold ?? _bold;
            _italic = other._italic ?? _italic;
            _underlineStyle = other._underlineStyle ?? _underlineStyle;
        }

        internal string Key
        {
            get { return string.Join("|", Name, Height, Color.ToArgb(), Bold, Italic, UnderlineStyle); }
        }
    }
}

using System.Collections.Generic;

namespace Synetors.Documents.Reports.Report.Grid
{
    /// <summary>
    /// A table of rows of cells over columns; a cell may span columns and rows. The grid's borders
    /// are drawn around it, each cell's on the cell's edges.
    /// </summary>
    public interface IGrid
    {
        Width Width { get; set; }

        Height Height { get; set; }

        Borders Borders { get; }

        IGridColumn AddColumn();

        IGridRow AddRow();
    }

    /// <summary>
    /// A column; columns without a fixed width share the room the fixed ones leave.
    /// </summary>
    public interface IGridColumn
    {
        Width Width { get; set; }
    }

    /// <summary>
    /// A row; without a fixed height it is as high as its highest cell of one row.
    /// </summary>
    public interface IGridRow
    {
        Height Height { get; set; }

        IGridCell AddCell();
    }

    /// <summary>
    /// A cell: takes the next column its row leaves free. Its sites and groups stand one under
    /// another, placed as a block by its alignment.
    /// </summary>
    public interface IGridCell
    {
        int ColSpan { get; set; }

        int RowSpan { get; set; }

        Height Height { get; set; }

        Background Background { get; set; }

        Borders Borders { get; }

        ContentAlignment Alignment { get; }

        ISite AddSite();

        IGroup AddGroup();
    }

    internal class Grid : Element, IGrid
    {
        private readonly List<GridColumn> _columns = new List<GridColumn>();
        private readonly List<GridRow> _rows = new List<GridRow>();

        internal List<GridColumn> Columns
        {
            get { return this._columns; }
        }

        internal List<GridRow> Rows
        {
            get { return this._rows; }
        }

        public IGridColumn AddColumn()
        {
            GridColumn column = new GridColumn();
            this._columns.Add(column);
            return column;
        }

        public IGridRow AddRow()
        {
            GridRow row = new GridRow();
            this._rows.Add(row);
            return row;
        }

        public override void Process(Visitor visitor)
        {
            visitor.Process(this);
            foreach (GridRow row in this._rows)
            {
                foreach (GridCell cell in row.Cells)
                {
                    cell.Process(visitor);
                }
            }
            visitor.Exit(this);
        }
    }

    internal class GridColumn : IGridColumn
    {
        private Width _width = AutoWidth.Instance;

        public Width Width
        {
            get { return this._width; }
            set { this._width = value ?? AutoWidth.Instance; }
        }
    }

    internal class GridRow : IGridRow
    {
        private Height _height = AutoHeight.Instance;
        private readonly List<GridCell> _cells = new List<GridCell>();

        public Height Height
        {
            get { return this._height; }
            set { this._height = value ?? AutoHeight.Instance; }
        }

        internal List<GridCell> Cells
        {
            get { return this._cells; }
        }

        public IGridCell AddCell()
        {
            GridCell cell = new GridCell();
            this._cells.Add(cell);
            return cell;
        }
    }

    internal class GridCell : Element, IGridCell
    {
        private int _colSpan = 1;
        private int _rowSpan = 1;
        private readonly ContentAlignment _alignment = new ContentAlignment();
        private readonly List<Element> _elements = new List<Element>();

        /// <summary>
        /// Columns the cell takes; less than one counts as one.
        /// </summary>
        public int ColSpan
        {
            get { return this._colSpan; }
            set { this._colSpan = value < 1 ? 1 : value; }
        }

        /// <summary>
        /// Rows the cell takes; less than one counts as one.
        /// </summary>
        public int RowSpan
        {
            get { return this._rowSpan; }
            set { this._rowSpan = value < 1 ? 1 : value; }
        }

        public ContentAlignment Alignment
        {
            get { return this._alignment; }
        }

        internal List<Element> Elements
        {
            get { return this._elements; }
        }

        public ISite AddSite()
        {
            Site site = new Site();
            this._elements.Add(site);
            return site;
        }

        public IGroup AddGroup()
        {
            Group group = new Group();
            this._elements.Add(group);
            return group;
        }

        public override void Process(Visitor visitor)
        {
            visitor.Process(this);
            foreach (Element element in this._elements)
            {
                element.Process(visitor);
            }
            visitor.Exit(this);
        }
    }
}

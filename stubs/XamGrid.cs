// Stand-in for the suite maker's grid control, XamGrid (Synetors.Controls.Grids), which no folder
// holds: a plain grid with the members that the 012 sample calls. It shows ItemsSource as rows of
// cells under a row of column keys, groups the rows by the columns in GroupBySettings.GroupByColumns
// (by each column's GroupByComparer, headed by its GroupByItemTemplate), pages every level of rows
// at the bottom when PagerSettings.AllowPaging is Bottom, and raises GroupByCollectionChanged and
// RowExpansionChanged. All rows, child rows and pagers included, stand in one RowsPanel.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Synetors.Controls.Grids.Primitives;

namespace Synetors.Controls.Grids
{
    /// <summary>
    /// Data and display are kept apart: BuildRows discards the whole row tree and builds it again,
    /// and Refresh only lays the existing rows out again. BuildRows runs whenever ItemsSource, the
    /// columns, the group-by columns or InvalidateData change, and it clears the active cell, the
    /// selection and the top level's page. Its Fill step takes one group-by column per level, adds
    /// a group row with one child band for each distinct value, and puts the data rows at the last
    /// level. Refresh empties the RowsPanel, adds a header of the column keys, and lets Place walk
    /// the levels: with paging on, each level shows just its current page (its PageIndex clamped to
    /// the last page), then expanded rows' bands, then that level's pager. Expanding a row, a page
    /// button and a change of AllowPaging each call Refresh, which reuses the rows' cached
    /// controls, so pages and expansion last until the next rebuild.
    /// </summary>
    public class XamGrid : ContentControl, INotifyPropertyChanged
    {
        internal const double CellWidth = 120, Indent = 20;

        private readonly RowsPanel panel = new RowsPanel();
        private readonly RowsManagerBase manager;
        private IEnumerable itemsSource;
        private Row selectedRow;

        public XamGrid()
        {
            ColumnLayout = new ColumnLayout(this);
            manager = new RowsManagerBase(this, null);
            Columns = new ObservableCollection<Column>();
            Columns.CollectionChanged += Columns_CollectionChanged;
            GroupBySettings = new GroupBySettings(this);
            GroupBySettings.GroupByColumns.CollectionChanged += (s, e) =>
            {
                BuildRows();
                GroupByCollectionChanged?.Invoke(this, new GroupByCollectionChangedEventArgs(GroupBySettings.GroupByColumns.ToList()));
            };
            Content = new ScrollViewer { Content = panel, HorizontalScrollBarVisibility = ScrollBarVisibility.Auto };
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler<GroupByCollectionChangedEventArgs> GroupByCollectionChanged;
        public event EventHandler<RowExpansionChangedEventArgs> RowExpansionChanged;

        public ObservableCollection<Column> Columns { get; }
        internal ColumnLayout ColumnLayout { get; }
        public GroupBySettings GroupBySettings { get; }
        public PagerSettings PagerSettings => ColumnLayout.PagerSettings;
        public RowCollection Rows => manager.Rows;
        public CellBase ActiveCell { get; private set; }

        public IEnumerable ItemsSource
        {
            get { return itemsSource; }
            set
            {
                itemsSource = value;
                BuildRows();
            }
        }

        /// <summary>
        /// Builds the rows anew from ItemsSource, so changed values show and rows regroup; rows
        /// built before are dropped, and with them their expansion.
        /// </summary>
        public void InvalidateData()
        {
            BuildRows();
        }

        public void ScrollCellIntoView(CellBase cell)
        {
            // Each level shows the page that holds the row, and each parent row is expanded.
            bool moved = false;
            for (Row row = cell.Row; row != null; row = row.Manager.ParentRow)
            {
                int page = row.Manager.Rows.IndexOf(row) / PagerSettings.PageSize;
                if (PagerSettings.AllowPaging == PagingLocation.Bottom && row.Manager.PageIndex != page)
                {
                    row.Manager.PageIndex = page;
                    moved = true;
                }
                if (row != cell.Row)
                    row.IsExpanded = true;
            }
            if (moved)
                Refresh();
            cell.Control.BringIntoView();
        }

        protected virtual void OnActiveCellChanged()
        {
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        internal void Activate(CellBase cell)
        {
            if (ActiveCell == cell)
                return;
            ActiveCell = cell;
            OnActiveCellChanged();
        }

        internal void Select(Row row)
        {
            if (selectedRow != null && selectedRow != row)
                selectedRow.IsSelected = false;
            selectedRow = row;
        }

        internal void OnRowExpansionChanged(Row row)
        {
            Refresh();
            RowExpansionChanged?.Invoke(this, new RowExpansionChangedEventArgs(row));
        }

        private void Columns_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (Column column in e.NewItems ?? new Column[0])
            {
                column.Grid = this;
                if (column.IsGroupBy)
                    GroupBySettings.GroupByColumns.Add(column);
            }
            BuildRows();
        }

        private void BuildRows()
        {
            ActiveCell = null;
            selectedRow = null;
            manager.Rows.Clear();
            manager.PageIndex = 0;
            Fill(manager, itemsSource == null ? new List<object>() : itemsSource.Cast<object>().ToList(), 0);
            Refresh();
        }

        private void Fill(RowsManagerBase rows, List<object> items, int level)
        {
            if (level < GroupBySettings.GroupByColumns.Count)
            {
                Column column = GroupBySettings.GroupByColumns[level];
                foreach (var group in items.GroupBy(column.GetValue, new GroupComparer(column.GroupByComparer)))
                {
                    var row = new Row(this, rows, new GroupByDataContext(group.Key));
                    row.Cells.Add(new CellBase(row, column));
                    var band = new ChildBand(new RowsManagerBase(this, row));
                    row.ChildBands.Add(band);
                    Fill(band.Manager, group.ToList(), level + 1);
                    rows.Rows.Add(row);
                }
                return;
            }
            foreach (object item in items)
            {
                var row = new Row(this, rows, item);
                foreach (Column column in Columns)
                    row.Cells.Add(new CellBase(row, column));
                rows.Rows.Add(row);
            }
        }

        internal void Refresh()
        {
            panel.Children.Clear();
            var header = new CellsPanel(null);
            foreach (Column column in Columns)
                header.Children.Add(new TextBlock { Text = column.Key, FontWeight = FontWeights.Bold, Width = CellWidth });
            panel.Children.Add(header);
            Place(manager, 0);
        }

        private void Place(RowsManagerBase rows, int depth)
        {
            int size = PagerSettings.PageSize;
            bool paged = PagerSettings.AllowPaging == PagingLocation.Bottom;
            int pages = paged ? Math.Max(1, (rows.Rows.Count + size - 1) / size) : 1;
            rows.PageIndex = Math.Min(rows.PageIndex, pages - 1);
            foreach (Row row in paged ? rows.Rows.Skip(rows.PageIndex * size).Take(size) : rows.Rows)
            {
                row.Control.Margin = new Thickness(depth * Indent, 0, 0, 0);
                panel.Children.Add(row.Control);
                if (row.IsExpanded)
                    foreach (ChildBand band in row.ChildBands)
                        Place(band.Manager, depth + 1);
            }
            if (paged)
            {
                PagerCellsPanel pager = rows.Pager;
                pager.Show(rows.PageIndex, pages);
                pager.Margin = new Thickness(depth * Indent, 0, 0, 0);
                pager.Visibility = pages > 1 ? Visibility.Visible : Visibility.Collapsed;
                panel.Children.Add(pager);
            }
        }

        /// <summary>
        /// Compares group values with a column's GroupByComparer, an IEqualityComparer&lt;T&gt; of
        /// the column's value type; without one, values group by their own equality.
        /// </summary>
        private sealed class GroupComparer : IEqualityComparer<object>
        {
            private readonly object comparer;
            private readonly Type type;

            public GroupComparer(object comparer)
            {
                this.comparer = comparer;
                type = comparer?.GetType().GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEqualityComparer<>));
            }

            public new bool Equals(object x, object y)
            {
                return type == null ? object.Equals(x, y) : (bool)type.GetMethod("Equals").Invoke(comparer, new[] { x, y });
            }

            public int GetHashCode(object obj)
            {
                return type == null ? (obj == null ? 0 : obj.GetHashCode()) : (int)type.GetMethod("GetHashCode").Invoke(comparer, new[] { obj });
            }
        }
    }

    /// <summary>A column: the property of each item named by Key.</summary>
    public abstract class Column
    {
        private bool isGroupBy;

        public string Key { get; set; }
        public object GroupByComparer { get; set; }
        public DataTemplate GroupByItemTemplate { get; set; }
        internal XamGrid Grid { get; set; }

        public bool IsGroupBy
        {
            get { return isGroupBy; }
            set
            {
                isGroupBy = value;
                if (Grid == null)
                    return;
                if (value && !Grid.GroupBySettings.GroupByColumns.Contains(this))
                    Grid.GroupBySettings.GroupByColumns.Add(this);
                else if (!value)
                    Grid.GroupBySettings.GroupByColumns.Remove(this);
            }
        }

        internal object GetValue(object item)
        {
            return item == null ? null : item.GetType().GetProperty(Key)?.GetValue(item, null);
        }

        internal abstract FrameworkElement CreateElement(Row row);
    }

    public class TextColumn : Column
    {
        internal override FrameworkElement CreateElement(Row row)
        {
            return new TextBlock { Text = Convert.ToString(GetValue(row.Data)), Width = XamGrid.CellWidth };
        }
    }

    /// <summary>A column bound to no property: ItemTemplate shows each row's UnboundColumnDataContext.</summary>
    public class UnboundColumn : Column
    {
        public DataTemplate ItemTemplate { get; set; }

        internal override FrameworkElement CreateElement(Row row)
        {
            return new ContentPresenter { Content = new UnboundColumnDataContext(row.Data), ContentTemplate = ItemTemplate, Width = XamGrid.CellWidth };
        }
    }

    public class UnboundColumnDataContext
    {
        internal UnboundColumnDataContext(object value)
        {
            Value = value;
        }

        /// <summary>The row's data item.</summary>
        public object Value { get; }
    }

    /// <summary>The data of a group row: the group's value, that of its first item.</summary>
    public class GroupByDataContext
    {
        internal GroupByDataContext(object value)
        {
            Value = value;
        }

        public object Value { get; }
    }

    public class ColumnLayout
    {
        internal ColumnLayout(XamGrid grid)
        {
            PagerSettings = new PagerSettings(grid);
        }

        public PagerSettings PagerSettings { get; }
    }

    public enum PagingLocation
    {
        None,
        Bottom
    }

    public class PagerSettings
    {
        private readonly XamGrid grid;
        private PagingLocation allowPaging;

        internal PagerSettings(XamGrid grid)
        {
            this.grid = grid;
        }

        internal int PageSize { get; } = 10;

        public PagingLocation AllowPaging
        {
            get { return allowPaging; }
            set
            {
                if (allowPaging == value)
                    return;
                allowPaging = value;
                grid.Refresh();
            }
        }
    }

    public class GroupBySettings
    {
        internal GroupBySettings(XamGrid grid)
        {
            GroupByColumns = new GroupByColumnsCollection(grid);
        }

        public GroupByColumnsCollection GroupByColumns { get; }
    }

    public class GroupByColumnsCollection : ObservableCollection<Column>
    {
        internal GroupByColumnsCollection(XamGrid grid)
        {
            Grid = grid;
        }

        public XamGrid Grid { get; }
    }

    public class GroupByCollectionChangedEventArgs : EventArgs
    {
        public GroupByCollectionChangedEventArgs(IList<Column> newGroupedColumns)
        {
            NewGroupedColumns = newGroupedColumns;
        }

        public IList<Column> NewGroupedColumns { get; }
    }

    public class RowExpansionChangedEventArgs : EventArgs
    {
        public RowExpansionChangedEventArgs(Row row)
        {
            Row = row;
        }

        public Row Row { get; }
    }

    /// <summary>The rows of one level: the grid's own, or a group row's children.</summary>
    public class RowsManagerBase
    {
        private readonly XamGrid grid;
        private PagerCellsPanel pager;

        internal RowsManagerBase(XamGrid grid, Row parentRow)
        {
            this.grid = grid;
            ParentRow = parentRow;
        }

        public Row ParentRow { get; }
        public RowCollection Rows { get; } = new RowCollection();
        internal ColumnLayout ColumnLayout => grid.ColumnLayout;
        internal int PageIndex { get; set; }
        internal PagerCellsPanel Pager => pager ?? (pager = (PagerCellsPanel)new RowBase(grid, this).Control);
    }

    public class RowCollection : Collection<Row>
    {
    }

    public class ChildBand
    {
        internal ChildBand(RowsManagerBase manager)
        {
            Manager = manager;
        }

        internal RowsManagerBase Manager { get; }
        public RowCollection Rows => Manager.Rows;
    }

    /// <summary>A row of a level; as such, the pager row at the bottom of the level.</summary>
    public class RowBase
    {
        private CellsPanel control;
        private bool isExpanded;

        internal RowBase(XamGrid grid, RowsManagerBase manager)
        {
            Grid = grid;
            Manager = manager;
        }

        internal XamGrid Grid { get; }
        public RowsManagerBase Manager { get; }
        public ColumnLayout ColumnLayout => Manager.ColumnLayout;
        public CellsPanel Control => control ?? (control = CreateControl());

        public bool IsExpanded
        {
            get { return isExpanded; }
            set
            {
                if (isExpanded == value)
                    return;
                isExpanded = value;
                OnExpansionChanged();
            }
        }

        internal virtual CellsPanel CreateControl()
        {
            return new PagerCellsPanel(this);
        }

        internal virtual void OnExpansionChanged()
        {
        }
    }

    /// <summary>A data row, or a group row whose one child band holds the group's rows.</summary>
    public class Row : RowBase
    {
        private bool isSelected;
        private ToggleButton expander;

        internal Row(XamGrid grid, RowsManagerBase manager, object data)
            : base(grid, manager)
        {
            Data = data;
        }

        public object Data { get; }
        public List<CellBase> Cells { get; } = new List<CellBase>();
        public List<ChildBand> ChildBands { get; } = new List<ChildBand>();

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                Control.Background = value ? Brushes.LightSteelBlue : null;
                if (value)
                    Grid.Select(this);
            }
        }

        internal override CellsPanel CreateControl()
        {
            var panel = new CellsPanel(this);
            if (ChildBands.Count > 0)
            {
                expander = new ToggleButton { Content = "+", Width = XamGrid.Indent, IsChecked = IsExpanded };
                expander.Click += (s, e) => IsExpanded = expander.IsChecked == true;
                panel.Children.Add(expander);
            }
            foreach (CellBase cell in Cells)
                panel.Children.Add(cell.Control);
            return panel;
        }

        internal override void OnExpansionChanged()
        {
            if (expander != null)
                expander.IsChecked = IsExpanded;
            Grid.OnRowExpansionChanged(this);
        }
    }

    public class CellBase
    {
        private FrameworkElement control;

        internal CellBase(Row row, Column column)
        {
            Row = row;
            Column = column;
        }

        public Row Row { get; }
        internal Column Column { get; }

        /// <summary>The cell's element; a click on it makes the cell active.</summary>
        public FrameworkElement Control
        {
            get
            {
                if (control != null)
                    return control;
                var group = Row.Data as GroupByDataContext;
                control = group != null
                    ? new ContentPresenter { Content = group, ContentTemplate = Column.GroupByItemTemplate }
                    : Column.CreateElement(Row);
                control.AddHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler((s, e) => Row.Grid.Activate(this)), true);
                return control;
            }
        }
    }
}

namespace Synetors.Controls.Grids.Primitives
{
    /// <summary>The panel that stacks the grid's rows.</summary>
    public class RowsPanel : StackPanel
    {
    }

    /// <summary>The cells of one row, side by side.</summary>
    public class CellsPanel : StackPanel
    {
        public CellsPanel(RowBase row)
        {
            Row = row;
            Orientation = Orientation.Horizontal;
        }

        public RowBase Row { get; }

        /// <summary>The RowsPanel that shows this row.</summary>
        public Panel Owner => Parent as Panel;
    }

    /// <summary>The pager row of a level: which page shows, and a button for each page.</summary>
    public class PagerCellsPanel : CellsPanel
    {
        private readonly PagerCellControl cell = new PagerCellControl();
        private readonly PagerControl pager = new PagerControl();

        public PagerCellsPanel(RowBase row)
            : base(row)
        {
            Children.Add(cell);
            Children.Add(pager);
        }

        internal void Show(int pageIndex, int pages)
        {
            cell.Content = "Page " + (pageIndex + 1) + " of " + pages;
            var buttons = new StackPanel { Orientation = Orientation.Horizontal };
            for (int i = 0; i < pages; i++)
            {
                int page = i;
                var button = new Button { Content = (i + 1).ToString(), IsEnabled = i != pageIndex, MinWidth = XamGrid.Indent };
                button.Click += (s, e) =>
                {
                    Row.Manager.PageIndex = page;
                    Row.Grid.Refresh();
                };
                buttons.Children.Add(button);
            }
            pager.Content = buttons;
        }
    }

    public class PagerCellControl : ContentControl
    {
    }

    public class PagerControl : ContentControl
    {
    }
}

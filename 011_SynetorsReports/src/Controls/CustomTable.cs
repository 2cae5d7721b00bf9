using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Rect = System.Windows.Rect;
using Size = System.Windows.Size;

namespace Synetors.Reports.Controls
{
    using Thickness = System.Windows.Thickness;

    /// <summary>
    ///     Class that is used to render a table with specified dimensions and cell spanning.
    /// </summary>
    /// <remarks>The positions and sizes of the cells are specified by setting the <see cref="CellRects"/> property. 
    /// The child elements are collected in the <see cref="Children"/> property.  
    /// </remarks>
    public sealed class CustomTable : ContentControl
    {
        /// <summary>
        /// Children is never placed in the visual tree directly; RenderInternal reparents each
        /// element into a cell canvas.
        /// </summary>
        private ObservableCollection<UIElement> _children;
        private Canvas _mainPanel;
        /// <summary>
        ///     Identifies the row dependency property. The row index of the cell in which the child is to be displayed.
        /// </summary>
        public static readonly DependencyProperty RowProperty = DependencyProperty.RegisterAttached("Row", typeof(int), typeof(CustomTable), new PropertyMetadata(0));

        /// <summary>
        ///     Identifies the rowspan dependency property. The number of rows a child occupies.
        /// </summary>
        public static readonly DependencyProperty RowSpanProperty = DependencyProperty.RegisterAttached("RowSpan", typeof(int), typeof(CustomTable), new PropertyMetadata(1));

        /// <summary>
        ///     Identifies the Column dependency property.
        /// </summary>
        public static readonly DependencyProperty ColumnProperty = DependencyProperty.RegisterAttached("Column", typeof(int), typeof(CustomTable), new PropertyMetadata(0));

        /// <summary>
        ///     Identifies the ColumnSpan dependency property.
        /// </summary>
        public static readonly DependencyProperty ColumnSpanProperty = DependencyProperty.RegisterAttached("ColumnSpan", typeof(int), typeof(CustomTable), new PropertyMetadata(1));

        /// <summary>
        ///     Identifies the CellBackground dependency property.
        /// </summary>
        public static readonly DependencyProperty CellBackgroundProperty = DependencyProperty.RegisterAttached("CellBackground"
            , typeof(Brush)
            , typeof(CustomTable)
            , new PropertyMetadata(new SolidColorBrush(Colors.Transparent)));


        /// <summary>
        ///     Identifies the CellBorderBrush dependency property.
        /// </summary>
        public static readonly DependencyProperty CellBorderBrushProperty = DependencyProperty.Register("CellBorderBrush"
            , typeof(Brush)
            , typeof(CustomTable)
            , new PropertyMetadata(new SolidColorBrush(Colors.Black)));
        /// <summary>
        ///     Identifies the <see cref="CellBorderThicknessProperty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CellBorderThicknessProperty = DependencyProperty.Register("CellBorderThickness"
            , typeof(double)
            , typeof(CustomTable)
            , new PropertyMetadata(Tabular.DefaultCellBorderThickness.InPixels));

        /// <summary>
        ///     Identifies the <see cref="GridLinesBrushProperty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty GridLinesBrushProperty = DependencyProperty.Register("GridLinesBrush"
            , typeof(Brush)
            , typeof(CustomTable)
            , new PropertyMetadata(new SolidColorBrush(Colors.Black)));
        /// <summary>
        ///     Identifies the <see cref="GridLinesThicknessProperty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty GridLinesThicknessProperty = DependencyProperty.Register("GridLinesThickness"
            , typeof(double)
            , typeof(CustomTable)
            , new PropertyMetadata(Tabular.DefaultCellBorderThickness.InPixels));
        /// <summary>
        ///      Identifies the <see cref="CellRectsProperty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CellRectsProperty = DependencyProperty.Register("CellRects"
                        , typeof(Collection<Rect>)
                        , typeof(CustomTable)
                        , new PropertyMetadata(OnCellRectsPropertyChanged));


        /// <summary>
        ///     Gets the CellBackground dependency property.
        /// </summary>
        /// <param name="obj">The DependencyProperty identifier of the property for which the property value is being returned.</param>
        /// <returns>The property value of the dependency property that is being checked.</returns>
		public static Brush GetCellBackground(DependencyObject obj)
		{
            // A null object yields the registered default instead of throwing, and the other
            // attached getters follow the same pattern.
            return obj != null ? (Brush)obj.GetValue(CellBackgroundProperty)
                               : (Brush)CellBackgroundProperty.GetMetadata(typeof(CustomTable)).DefaultValue;
		}
        /// <summary>
        ///     Sets the CellBackground dependency property for a given object this is used to set the attached property.       
        /// </summary>
        /// <param name="obj">The DependencyProperty identifier of the property for which the property value is being returned.</param>
        /// <param name="value">property value of the dependency property that is being checked.</param>
        public static void SetCellBackground(DependencyObject obj, Brush value)
        {
            // A null object is ignored silently, as in the other attached setters.
            if (obj != null)
                obj.SetValue(CellBackgroundProperty, value);
        }

        /// <summary>
        ///     Gets the row dependency property.
        /// </summary>
        /// <param name="obj">The DependencyProperty identifier of the property for which the value is being returned.</param>
        /// <returns>The value of the property.</returns>
        public static int GetRow(DependencyObject obj)
        {
            return obj != null ? (int)obj.GetValue(RowProperty)
                               : (int)RowProperty.GetMetadata(typeof(CustomTable)).DefaultValue;
        }

        /// <summary>
        ///     Sets the row dependency property.
        /// </summary>
        /// <param name="obj">The DependencyProperty identifier of the property for which the value is being returned.</param>
        /// <param name="value">Property value of the dependency property that is being checked.</param>
        public static void SetRow(DependencyObject obj, int value)
        {
            if (obj != null)
                obj.SetValue(RowProperty, value);
        }

        /// <summary>
        ///     Gets the rowspan dependency property.
        /// </summary>
        /// <param name="obj">The DependencyProperty identifier of the property for which the value is being returned.</param>
        /// <returns>The value of the property</returns>
        public static int GetRowSpan(DependencyObject obj)
        {
            return obj != null ? (int)obj.GetValue(RowSpanProperty)
                               : (int)RowSpanProperty.GetMetadata(typeof(CustomTable)).DefaultValue;
        }

        /// <summary>
        ///     Sets the rowspan dependency property.
        /// </summary>
        /// <param name="obj">The DependencyProperty identifier of the property for which the value is being returned.</param>
        /// <param name="value">Property value of the dependency property that is being checked.</param>
        public static void SetRowSpan(DependencyObject obj, int value)
        {
            if (obj != null)
                obj.SetValue(RowSpanProperty, value);
        }

        /// <summary>
        ///     Gets the col dependency property.
        /// </summary>
        /// <param name="obj">The DependencyProperty identifier of the property for which the value is being returned.</param>
        /// <returns>The value of the property.</returns>
        public static int GetColumn(DependencyObject obj)
        {
            return obj != null ? (int)obj.GetValue(ColumnProperty)
                               : (int)ColumnProperty.GetMetadata(typeof(CustomTable)).DefaultValue;
        }

        /// <summary>
        ///     Sets the col dependency property.
        /// </summary>
        /// <param name="obj">The DependencyProperty identifier of the property for which the value is being returned.</param>
        /// <param name="value">Property value of the dependency property that is being checked.</param>
        public static void SetColumn(DependencyObject obj, int value)
        {
            if (obj != null)
                obj.SetValue(ColumnProperty, value);
        }

        /// <summary>
        ///     Gets the colspan dependency property.
        /// </summary>
        /// <param name="obj">The DependencyProperty identifier of the property for which the value is being returned.</param>
        /// <returns>The value of the property</returns>
        public static int GetColumnSpan(DependencyObject obj)
        {
            return obj != null ? (int)obj.GetValue(ColumnSpanProperty)
                               : (int)ColumnSpanProperty.GetMetadata(typeof(CustomTable)).DefaultValue;
        }

        /// <summary>
        ///     Sets the colspan dependency property.
        /// </summary>
        /// <param name="obj">The DependencyProperty identifier of the property for which the value is being returned.</param>
        /// <param name="value">Property value of the dependency property that is being checked.</param>
        public static void SetColumnSpan(DependencyObject obj, int value)
        {
            if (obj != null)
                obj.SetValue(ColumnSpanProperty, value);
        }
        
        /// <summary>
        ///     Gets or sets cell border brush that will be applied to all items' borders. 
        /// </summary>
        /// <value>Modifies the <see cref="CellBorderBrushProperty"/> dependency property.</value>
        public Brush CellBorderBrush
        {
            get { return (Brush)GetValue(CellBorderBrushProperty); }
            set { SetValue(CellBorderBrushProperty, value); }
        }

        /// <summary>
        ///     Gets or sets cell border thickness that will be used for rendering items' borders.
        /// </summary>
        /// <value>Modifies the <see cref="CellBorderThicknessProperty"/> dependency property.</value>
        public double CellBorderThickness
        {
            get { return (double)GetValue(CellBorderThicknessProperty); }
            set { SetValue(CellBorderThicknessProperty, value); }
        }

        /// <summary>
        ///     Gets or sets grid lines brush that determines the color of grid lines.
        /// </summary>
        /// <value>Modifies the <see cref="GridLinesBrushProperty"/> dependency property.</value>
        public Brush GridLinesBrush
        {
            get { return (Brush)GetValue(GridLinesBrushProperty); }
            set { SetValue(GridLinesBrushProperty, value); }
        }


        /// <summary>
        ///     Gets or sets grid lines thickness that determines the height of grid lines.
        /// </summary>
        /// <value>Modifies the <see cref="GridLinesThicknessProperty"/> dependency property.</value>
        public double GridLinesThickness
        {
            get { return (double)GetValue(GridLinesThicknessProperty); }
            set { SetValue(GridLinesThicknessProperty, value); }
        }

        /// <summary>
        ///     Gets or sets rectangular coordinates that will be used to position grid lines and child items.
        /// </summary>
        /// <value>Modifies the <see cref="CellRectsProperty"/> dependency property.</value>
        public Collection<Rect> CellRects
        {
            get { return (Collection<Rect>)GetValue(CellRectsProperty); }
            set { SetValue(CellRectsProperty, value); }
        }

        /// <summary>
        ///     Gets a filtered list items added to the <see cref="CustomTable" /> parent.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification="We need it for binding setup")]
        public ObservableCollection<UIElement> Children
        {
            get { return _children; }
            // Replacing the collection moves the CollectionChanged handler onto the new
            // instance, so additions to the new collection trigger rendering.
            set
            {
                if (_children != null) _children.CollectionChanged -= OnChildrenCollectionChanged;
                _children = value;
                if (_children != null) _children.CollectionChanged += OnChildrenCollectionChanged;
            }
        }

        /// <summary>
        ///     Initializes a new instance of the CustomTable class.
        /// </summary>
        public CustomTable()
        {
            // The collection and its handler are set up before CellRects, because assigning
            // CellRects raises the change callback, which calls Render, which reads Children.
            _children = new ObservableCollection<UIElement>();
            this._children.CollectionChanged += OnChildrenCollectionChanged;
            // With both collections empty the counts match, so this assignment renders an empty
            // table with just the outer border.
            CellRects = new Collection<Rect>();
            IsTabStop = false;
            DesignerProperties.GetIsInDesignMode(this);
        }

        /// <summary>
        ///     Called when a <see cref="CellRectsProperty"/>  changes.
        /// </summary>
        /// <param name="d">The DependencyObject on which the property has changed value.</param>
        /// <param name="e">Event data that is issued by any event that tracks changes to the effective value of this property.</param>
        private static void OnCellRectsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
			CustomTable table = (CustomTable)d;
			table.Render();
        }

        /// <summary>
        ///     Called when the collection with child elements changes.  Causes the rendering to be refreshed.  This allows binding to a collection to be preserved.
        /// </summary>
        /// <param name="sender">Object that owns the collection.</param>
        /// <param name="e">Provides data about the change.</param>
        private void OnChildrenCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Only additions can trigger rendering, and only once the child count reaches the rect
            // count; for example, with 4 rects, the fourth Add renders and the first three do
            // nothing.
            if ((e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
                && (this.Children.Count == CellRects.Count))
            {
                this.Render();
            }
        }

        /// <summary>
        /// Only the left edge of BorderThickness is read here.
        /// </summary>
        private double TableBorderThickness
        {
            get
            {
                return this.BorderThickness.Left;
            }
        }


        /// <summary>
        /// Renders the table.
        /// </summary>
        private void Render()
        {
            // Nothing is drawn until every child has a rect; a count mismatch leaves the previous
            // rendering as it was.
            if (CellRects == null
                || Children == null)
            {
                return;
            }
            if (CellRects.Count != this.Children.Count)
            {
                return;
            }
            RenderInternal();
        }
        private void RenderInternal()
        {
            // The canvas is created once and kept as the content; later renders clear and refill
            // it.
            if (this._mainPanel == null)
            {
                this._mainPanel = new Canvas { Background = new SolidColorBrush(Colors.Transparent) };
                this.Content = _mainPanel;
            }
            // The table's own Width and Height size the canvas, the clip and the border, so an
            // unset size yields NaN values here.
            _mainPanel.Width = this.Width;
            _mainPanel.Height = this.Height;
            // Clearing the canvas first discards the cells from the previous pass; each child is
            // detached from its old cell before it is reparented below.
            _mainPanel.Children.Clear();

            // need clipping to depict the shrinking
            _mainPanel.Clip = new RectangleGeometry
            {
                Rect = new Rect(0
                , 0
                , this.Width
                , this.Height)
            };
            Border tableBorder = new Border
            {
                BorderThickness = this.BorderThickness,
                BorderBrush = this.BorderBrush,
                Width = this.Width,
                Height = this.Height
            };
        // Children are matched to rects by position: the i-th element gets the i-th rect.
        int i = 0;
        _mainPanel.Children.Add(tableBorder);

			// Non-FrameworkElement children are skipped without using a rect, so every later child
			// shifts onto an earlier rect.
			foreach (FrameworkElement child in this.Children.OfType<FrameworkElement>())
            {
                var ctrl = child as Control;
                if (ctrl != null)
                {
                    ctrl.IsTabStop = false;
                }
                // The tableBorder added above is the first canvas child, so every cell draws on
                // top of it.
                Rect rect = this.CellRects[i++];
                Canvas cell;

                cell = new Canvas
                {
                    Width = rect.Width
                        , Height = rect.Height
                };
                Canvas.SetLeft(cell, rect.X);
                Canvas.SetTop(cell, rect.Y);
                this._mainPanel.Children.Add(cell);

                // The negative margin and enlarged size centre the line on the cell edge; for
                // example, with a thickness of 1 and a 100x20 cell, the border is 102x22 and
                // starts 1 pixel outside on each side.
                Border lineContainer = new Border
                {
                    Margin = new Thickness(-GridLinesThickness),
                    BorderThickness = new Thickness(GridLinesThickness),
                    BorderBrush = GridLinesBrush,                    
                    Width = rect.Width + 2 * GridLinesThickness,
                    Height = rect.Height + 2 * GridLinesThickness
                };
                cell.Children.Add(lineContainer);

                // Each child is forced to the exact size of its cell, replacing any size it had.
                child.Width = rect.Width;
                child.Height = rect.Height;
                // The child is added after the line container so the content draws above the grid
                // lines.
                var oldCell = child.Parent as Panel;
                if (oldCell != null) oldCell.Children.Remove(child);
                cell.Children.Add(child);
            }
        }
    }
}

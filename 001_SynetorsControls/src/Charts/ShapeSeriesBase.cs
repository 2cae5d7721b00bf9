using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace Synetors.Controls.Charts
{
    /// <summary>
    /// An abstract base class for shape series.
    /// </summary>
    [TemplatePart(Name = RootImageElementName, Type = typeof(Image))]
    [StyleTypedProperty(Property = "ShapeStyle", StyleTargetType = typeof(Path))]
    public abstract class ShapeSeriesBase : Series
    {
        #region Private members
        /// <summary>
        /// Name the template part looked up in OnApplyTemplate. When the template has no Image by
        /// this name, RootImage stays null and the bitmap is built but never shown.
        /// </summary>
        private const string RootImageElementName = "RootImage";
        private const string ShapeMemberPathPropertyName = "ShapeMemberPath";
        private const string ShapeColumnPropertyName = "ShapeColumn";
        
        /// <summary>
        /// These names are internal because they must match the strings the XAxis and YAxis change
        /// callbacks raise. PropertyUpdatedOverride switches on those strings.
        /// </summary>
        internal const string XAxisPropertyName = "XAxis";
        internal const string YAxisPropertyName = "YAxis";

        private const string FillScalePropertyName = "FillScale";
        private const string FillMemberPathPropertyName = "FillMemberPath";
        private const string FillColumnPropertyName = "FillColumn";
		private const string ShapeStyleSelectorPropertyName = "ShapeStyleSelector";
        private const string ShapeStylePropertyName = "ShapeStyle";

        /// <summary>
        /// The columns are registered with the current FastItemsSource. They must be deregistered
        /// from that same source before they are replaced.
        /// </summary>
        private IFastItemColumn<object> _ShapeColumn;
        private IFastItemColumn<double> _FillColumn;
        #endregion Private members

        #region Internal/Private Properties
        internal Image RootImage { get; private set; }
        #endregion Internal/Private Properties

        #region Public Methods
        /// <summary>
        /// This method is called when the control has its template applied.
        /// This gives the control a chance to cache template parts that will
        /// be used when the control gets loaded, and when in template events
        /// are fired like mouse enter which may trigger a visual state change
        /// which could reference a template part.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // The "as" cast leaves RootImage null when the template part is missing or is not an
            // Image. RegenerateBitmap checks for this. It is looked up before the base call, whose
            // render hands the bitmap to it.
            this.RootImage = GetTemplateChild(RootImageElementName) as Image;

            base.OnApplyTemplate();
        }
        #endregion Public Methods

        #region Dependency Properties

        #region ShapeMemberPath

        /// <summary>
        /// Identifies the ShapeMemberPath dependency property.
        /// </summary>
        public static readonly DependencyProperty ShapeMemberPathProperty =
            DependencyProperty.Register(
                "ShapeMemberPath",
                typeof(string),
                typeof(ShapeSeriesBase),
                new PropertyMetadata(null,
                    (sender, e) =>
                    {
                        (sender as ShapeSeriesBase).RaisePropertyChanged("ShapeMemberPath", e.OldValue, e.NewValue);
                    }));

        /// <summary>
        /// Gets or sets the member path.
        /// </summary>
        /// <value>The member path.</value>
        public string ShapeMemberPath
        {
            get { return this.GetValue(ShapeMemberPathProperty) as string; }
            set { this.SetValue(ShapeMemberPathProperty, value); }
        }

        /// <summary>
        /// Gets or sets the shape column.
        /// </summary>
        /// <value>The shape column.</value>
        protected IFastItemColumn<object> ShapeColumn
        {
            get { return _ShapeColumn; }
            private set
            {
                // Raise a change only when the column reference actually differs. Re-registering
                // the same column does not notify twice.
                if (ShapeColumn != value)
                {
#pragma warning disable 219
                    var oldValue = ShapeColumn;
#pragma warning restore 219
                    _ShapeColumn = value;
                    // Notify with the old column so listeners can react to the swap.
                    this.RaisePropertyChanged(ShapeColumnPropertyName, oldValue, this.ShapeColumn);
                }
            }
        }
        #endregion

        #region X/Y Axis
        /// <summary>
        /// Identifies the XAxis dependency property.
        /// </summary>
        public static readonly DependencyProperty XAxisProperty =
            DependencyProperty.Register(
                "XAxis",
                typeof(NumericXAxis),
                typeof(ShapeSeriesBase),
                new PropertyMetadata(null,
                    (sender, e) =>
                    {
                        (sender as ShapeSeriesBase).RaisePropertyChanged("XAxis", e.OldValue, e.NewValue);
                    }));

        /// <summary>
        /// Identifies the YAxis dependency property.
        /// </summary>
        public static readonly DependencyProperty YAxisProperty =
            DependencyProperty.Register(
                "YAxis",
                typeof(NumericYAxis),
                typeof(ShapeSeriesBase),
                new PropertyMetadata(null,
                    (sender, e) =>
                    {
                        (sender as ShapeSeriesBase).RaisePropertyChanged("YAxis", e.OldValue, e.NewValue);
                    }));

        /// <summary>
        /// Gets or sets the x axis.
        /// </summary>
        public NumericXAxis XAxis
        {
            get { return this.GetValue(ShapeSeriesBase.XAxisProperty) as NumericXAxis; }
            set { this.SetValue(ShapeSeriesBase.XAxisProperty, value); }
        }
        /// <summary>
        /// Gets or sets the y axis.
        /// </summary>
        public NumericYAxis YAxis
        {
            get { return this.GetValue(ShapeSeriesBase.YAxisProperty) as NumericYAxis; }
            set { this.SetValue(ShapeSeriesBase.YAxisProperty, value); }
        }
        #endregion

        #endregion

        #region Public Methods
        /// <summary>
        /// Processes a dependency property change.
        /// </summary>
        /// <param name="sender">The sender of the property change</param>
        /// <param name="propertyName">The name of the property</param>
        /// <param name="oldValue">The previous value.</param>
        /// <param name="newValue">The new value.</param>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "This is a large switch statement. The complexity is due simply to the elf it contains not the complexity of the method.")]
        protected override void PropertyUpdatedOverride(object sender, string propertyName, object oldValue, object newValue)
        {
            base.PropertyUpdatedOverride(sender, propertyName, oldValue, newValue);
            // The base handles its own properties first. This switch then adds the shape-specific
            // reactions on top.
            switch (propertyName)
            {
                case "FastItemsSource":
                    {
                        // DataContext is handled by Series class.
                        // Instead we handle changes in the FastItemsSource
                        var oldSource = oldValue as FastItemsSource;
                        if (oldSource != null)
                        {
                            // Deregister both columns from the old source before dropping them, so
                            // that source stops filling columns nobody reads.
                            oldSource.DeregisterColumn(this.ShapeColumn);
                            oldSource.DeregisterColumn(this.FillColumn);

                            // Clear both columns even when no new source follows. ValidateSeries
                            // then fails on a null ShapeColumn and no drawing reads stale data.
                            this.ShapeColumn = null;
                            this.FillColumn = null;
                        }

                        var newSource = newValue as FastItemsSource;
                        if (newSource != null)
                        {
                            // Register the columns from the current member paths. A later change
                            // to a path re-registers through the cases below.
                            this.ShapeColumn = newSource.RegisterColumnObject(this.ShapeMemberPath);
                            this.FillColumn = newSource.RegisterColumn(this.FillMemberPath);
                        }

                        // Redraw once the source has changed, whether it was removed or replaced.
                        this.RenderSeries(false);
                    }
                    break;
                    // A path change only swaps the column, and the column setter raises
                    // ShapeColumn. No explicit redraw is made in this case.
                    case ShapeMemberPathPropertyName:
                        {
                            // Deregister any existing column
                            if (this.FastItemsSource != null)
                            {
                                // Deregister before registering, so the source never holds two
                                // columns for this series.
                                this.FastItemsSource.DeregisterColumn(this.ShapeColumn);
                                this.ShapeColumn = this.FastItemsSource.RegisterColumnObject(this.ShapeMemberPath);
                            }

                            break;
                        }
                    case FillMemberPathPropertyName:
                        {
                            // Deregister any existing column
                            if (this.FastItemsSource != null)
                            {
                                // FillColumn is swapped the same way as ShapeColumn, deregistering
                                // first.
                                this.FastItemsSource.DeregisterColumn(this.FillColumn);
                                this.FillColumn = this.FastItemsSource.RegisterColumn(this.FillMemberPath);
                            }

                            break;
                        }
                    case ShapeSeriesBase.XAxisPropertyName:
                    case ShapeSeriesBase.YAxisPropertyName:
                        {
                            // One case serves both axes, because only the register and deregister
                            // steps plus the range check differ by axis, and those go through the
                            // base Axis type.
                            var oldAxis = oldValue as Axis;
                            var newAxis = newValue as Axis;
                            // Unregister from the old axis before registering with the new one, so
                            // an axis swap leaves the series on exactly one axis of each kind.
                            this.UnInitializeAxis(oldAxis);
                            this.InitializeAxis(newAxis);
                            // Redraw here when the new axis's UpdateRange returns false. A true
                            // result is left to the axis range change. Removing an axis without a
                            // replacement also redraws, so ValidateSeries can clear the old
                            // shapes.
                            if ((newAxis != null && !newAxis.UpdateRange()) ||
                                 (newAxis == null && oldAxis != null))
                            {
                                this.RenderSeries(false);
                            }
                        }
                        break;
                    case ShapeSeriesBase.ShapeStyleSelectorPropertyName:
                        {
                            // Per-item styles are chosen while drawing, so a new selector needs a
                            // full redraw.
                            this.RenderSeries(false);
                        }
                        break;
                
            }
        }
        #endregion Public Methods

        #region Private/Internal Methods

        #region RenderSeriesOverride
        /// <summary>
        /// Renders the series.
        /// </summary>
        protected override void RenderSeriesOverride(bool animate)
        {
            // ClearAndAbortIfInvalid ends the render early when the series is invalid.
            // ValidateSeries makes that so when there is no ShapeColumn, either axis is null, or
            // the viewport is empty.
            if (this.ClearAndAbortIfInvalid())
            {
                return;
            }
            Rect viewportRect;
            Rect windowRect;
            this.GetViewInfo(out viewportRect, out windowRect);
            // The bitmap is sized from the truncated viewport. A width or height under 1 would
            // give a zero-sized bitmap, so the render stops here.
            if (viewportRect.Width < 1 || viewportRect.Height < 1)
            {
                return;
            }

            // A fresh bitmap is made on every render, sized to the whole pixels of the viewport.
            // For example, 300.7 by 200.2 gives 300 by 200.
            this.ShapeSeriesView.RegenerateBitmap((int)viewportRect.Width, (int)viewportRect.Height);
            // Reset the shape count before adding. FinalizeShapes then trims the pool to the
            // shapes added in this pass.
            this.ShapeSeriesView.InitializeShapes();
            // Loop over every item in ShapeColumn, indexed in step with FastItemsSource, so the
            // item handed to AddShape matches its geometry.
            for (int i = 0; i < this.ShapeColumn.Count; i++)
            {
                // Only values that are List<List<Point>> are drawn. Any other value becomes null
                // and AddShape skips the item.
                var geopoints = this.ShapeColumn[i] as List<List<Point>>;

                var flattened = geopoints == null ? null : this.MapAndFlatten(geopoints, windowRect, viewportRect);

                this.ShapeSeriesView.AddShape(this.FastItemsSource[i], flattened);
            }

            // Shrink the element pool to the shapes actually added. Pooled elements left over from
            // the last render are deactivated.
            this.ShapeSeriesView.FinalizeShapes();
            if (this.ShapeSeriesView.Bitmap != null)
            {
                // Invalidate the bitmap so its pixel changes are displayed.
                this.ShapeSeriesView.Bitmap.Invalidate();
            }
        }
        #endregion RenderSeriesOverride

        /// <summary>
        /// Invalidates both axes.
        /// </summary>
        protected override void InvalidateAxes()
        {
            base.InvalidateAxes();

            // Either axis may be unset, so each one is rendered only when present.
            if (this.XAxis != null)
            {
                this.XAxis.RenderAxis();
            }

            if (this.YAxis != null)
            {
                this.YAxis.RenderAxis();
            }
        }

        /// <summary>
        /// Raises when the window rectangle changed.
        /// </summary>
        /// <param name="oldWindowRect">The old window rect.</param>
        /// <param name="newWindowRect">The new window rect.</param>
        protected override void WindowRectChangedOverride(Rect oldWindowRect, Rect newWindowRect)
        {
            // Zoom and pan change the mapping from data to pixels, so every shape is mapped again.
            this.RenderSeries(false);
        }

        /// <summary>
        /// Raises when the viewport rectangle changed.
        /// </summary>
        /// <param name="oldViewportRect">The old viewport rect.</param>
        /// <param name="newViewportRect">The new viewport rect.</param>
        protected override void ViewportRectChangedOverride(Rect oldViewportRect, Rect newViewportRect)
        {
            // A viewport resize changes both the mapping and the bitmap size.
            this.RenderSeries(false);
        }

        #region Scaling
        #region FillScale

        /// <summary>
        /// Identifies the FillScale dependency property.
        /// </summary>
        public static readonly DependencyProperty FillScaleProperty =
           DependencyProperty.Register(
                    "FillScale", typeof(ValueBrushScale), typeof(ShapeSeriesBase),
                    new PropertyMetadata(null,
                        (sender, e) =>
                        {
                            (sender as ShapeSeriesBase).RaisePropertyChanged("FillScale", e.OldValue, e.NewValue);
                        }));

        /// <summary>
        /// Gets or sets the fill scale.
        /// </summary>
        /// <value>The fill scale.</value>
        public ValueBrushScale FillScale
        {
            get { return this.GetValue(ShapeSeriesBase.FillScaleProperty) as ValueBrushScale; }
            set { this.SetValue(ShapeSeriesBase.FillScaleProperty, value); }
        }
        #endregion

        #region FillMemberPath

        /// <summary>
        /// Identifies the FillMemberPath dependency property.
        /// </summary>
        public static readonly DependencyProperty FillMemberPathProperty =
            DependencyProperty.Register(
                "FillMemberPath",
                typeof(string),
                typeof(ShapeSeriesBase),
                new PropertyMetadata(null,
                    (sender, e) =>
                    {
                        ((ShapeSeriesBase)sender).RaisePropertyChanged("FillMemberPath", e.OldValue, e.NewValue);
                    }));

        /// <summary>
        /// Gets or sets the member path.
        /// </summary>
        /// <value>The member path.</value>
        public string FillMemberPath
        {
            get { return this.GetValue(ShapeSeriesBase.FillMemberPathProperty) as string; }
            set { this.SetValue(ShapeSeriesBase.FillMemberPathProperty, value); }
        }

        /// <summary>
        /// Gets or sets the fill column.
        /// </summary>
        /// <value>The fill column.</value>
        private IFastItemColumn<double> FillColumn
        {
            get { return _FillColumn; }
            set
            {
                // Raise a change only when the column reference actually differs, as with
                // ShapeColumn.
                if (this.FillColumn != value)
                {
#pragma warning disable 219
                    var oldValue = this.FillColumn;
#pragma warning restore 219
                    this._FillColumn = value;
                    this.RaisePropertyChanged(FillColumnPropertyName, oldValue, this.FillColumn);
                }
            }
        }
        #endregion
        #endregion

        #region DataUpdatedOverride
        /// <summary>
        /// Raised when the data source is updated
        /// </summary>
        /// <param name="action"></param>
        /// <param name="position"></param>
        /// <param name="count"></param>
        /// <param name="propertyName"></param>
        [SuppressMessage("Microsoft.Usage", "CA2208:InstantiateArgumentExceptionsCorrectly", Justification = "Should have been fixed in  Release 11.1")]
        [SuppressMessage("Microsoft.Usage", "CA1303:DoNotPassLiteralsAsLocalizedParameters", Justification = "Should have been fixed in  Release 11.1")]
        protected override void DataUpdatedOverride(FastItemsSourceEventAction action, int position, int count, string propertyName)
        {
            base.DataUpdatedOverride(action, position, count, propertyName);
            // Any change to the data, even to one item, redraws every shape. This series has no
            // partial update.
            this.RenderSeries(false);
        }
        #endregion

        #region ValidateSeries
        /// <summary>
        /// Validates the series
        /// </summary>
        /// <param name="viewportRect"></param>
        /// <param name="windowRect"></param>
        /// <returns>a boolean of whether or not the series is valid</returns>
        protected override bool ValidateSeries(Rect viewportRect, Rect windowRect)
        {
            // A viewport with no width or height is invalid even when the data and axes are set.
            return base.ValidateSeries(viewportRect, windowRect)
                   && null != this.ShapeColumn
                   && null != this.XAxis
                   && null != this.YAxis
                   && viewportRect.Width > 0.0
                   && viewportRect.Height > 0.0;

        }
        #endregion

        #region OnViewCreated
        protected override void OnViewCreated(SeriesView view)
        {
            base.OnViewCreated(view);

            // The view is cast to the shape view base. A view of another type leaves
            // ShapeSeriesView null, and rendering through it would then fail.
            this.ShapeSeriesView = view as ShapeSeriesViewBase;
        }
        private ShapeSeriesViewBase ShapeSeriesView { get; set; }
        #endregion

        /// <summary>
        /// This runs lazily. Each ring is mapped and flattened only when the view enumerates it,
        /// and every enumeration maps it again. One flattener serves all the rings of one item.
        /// </summary>
        private IEnumerable<IEnumerable<Point>> MapAndFlatten(List<List<Point>> points, Rect windowRect, Rect viewportRect)
        {
            var flattener = new DefaultFlattener();
            foreach (var ring in points)
            {
                // The rings are mapped into viewport coordinates first, so simplification by
                // Resolution works in pixels.
                yield return flattener.Flatten(this.MapPoints(ring, windowRect, viewportRect), this.Resolution);
            }
        }
        private IEnumerable<Point> MapPoints(IEnumerable<Point> points, Rect windowRect, Rect viewportRect)
        {
            foreach (var point in points)
            {
                // Each coordinate is scaled by its own axis. The point's X and Y are data values.
                var x = XAxis.GetScaledValue(point.X, windowRect, viewportRect);
                var y = YAxis.GetScaledValue(point.Y, windowRect, viewportRect);
                yield return new Point(x, y);
            }
        }
    
        #region ShapeStyleSelector
        /// <summary>
        /// Identifies the ShapeStyleSelector dependency property.
        /// </summary>
        public static readonly DependencyProperty ShapeStyleSelectorProperty =
           DependencyProperty.Register(
                    "ShapeStyleSelector", typeof(StyleSelector), typeof(ShapeSeriesBase),
                    new PropertyMetadata(null,
                        (sender, e) =>
                        {
                            (sender as ShapeSeriesBase).RaisePropertyChanged("ShapeStyleSelector", e.OldValue, e.NewValue);
                        }));

        /// <summary>
        /// Gets or sets the Styles for each shape.
        /// </summary>
        public StyleSelector ShapeStyleSelector
        {
            get { return this.GetValue(ShapeStyleSelectorProperty) as StyleSelector; }
            set { this.SetValue(ShapeStyleSelectorProperty, value); }
        }
        #endregion

        #region ShapeStyle
        /// <summary>
        /// Identifies the ShapeStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty ShapeStyleProperty =
            DependencyProperty.Register(
                "ShapeStyle",
                typeof(Style),
                typeof(ShapeSeriesBase),
                new PropertyMetadata(null,
                    (sender, e) =>
                    {
                        (sender as ShapeSeriesBase).RaisePropertyChanged("ShapeStyle", e.OldValue, e.NewValue);
                    }));

        /// <summary>
        /// Gets or sets the Style for each shape.
        /// </summary>
        public Style ShapeStyle
        {
            get { return this.GetValue(ShapeStyleProperty) as Style; }
            set { this.SetValue(ShapeStyleProperty, value); }
        }
        #endregion

        #region ClearRendering
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "bool",
            Justification = "We don't have the option between overloads.")]
        protected override void ClearRendering(bool wipeClean)
        {
            base.ClearRendering(wipeClean);
            // The base clear runs first. Then the pool is emptied, which removes the shape
            // elements from the canvas.
            this.ShapeSeriesView.ClearRendering();
        }
        #endregion

        #region Axis
        private void InitializeAxis(Axis axis)
        {
            if (axis != null)
            {
                // Register with the axis so it knows this series is using it.
                axis.RegisterSeries(this);
            }
        }
        private void UnInitializeAxis(Axis axis)
        {
            if (axis != null)
            {
                axis.DeregisterSeries(this);
            }
        }
        #endregion
        #endregion Private/Internal Methods
    }
}

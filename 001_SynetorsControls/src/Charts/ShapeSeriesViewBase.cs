/*
 * Turns rings of points already mapped to the viewport into pooled elements for a shape series.
 * Each render pass calls InitializeShapes, then AddShape once per data item, then FinalizeShapes.
 * AddShape drops shapes too small to see, builds a PathGeometry, and fills the next pooled element
 * through ClearValues, ApplyData and ApplyStyling, which derived views override. ShapeCount is the
 * shared cursor into the pool. The view also keeps a WriteableBitmap sized to the viewport for the
 * series' RootImage.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Synetors.Controls.Charts.Util;

namespace Synetors.Controls.Charts
{
	/// <summary>
    /// Represents a base view for shape series.
    /// </summary>
    public abstract class ShapeSeriesViewBase : SeriesView
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="ShapeSeriesViewBase"/> class.
        /// </summary>
        /// <param name="model">The model.</param>
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope",
            Justification = "Shapes are attached to the parent.")]
        protected ShapeSeriesViewBase(ShapeSeriesBase model)
            : base(model)
        {
            this.ShapeModel = model;

            // ShapeModel is assigned before the pool is created. CreateElementsPool is virtual, so
            // a derived override runs here, before the derived constructor body.
            this.Elements = this.CreateElementsPool();
        }

        protected ShapeSeriesBase ShapeModel { get; set; }

	    #region AddShape
	    /// <summary>
	    /// A null set of rings leaves the pool and ShapeCount unchanged.
	    /// </summary>
	    internal void AddShape(object item, IEnumerable<IEnumerable<Point>> points)
        {
            if (points == null)
            {
                return;
            }

            var bounds = PointCollectionUtil.GetBounds(points);
            // Clipping to the viewport means only the visible part counts toward size. For
            // example, a shape 100 wide and 1.5 tall is dropped, and so is one whose clipped box
            // is 2 by 50.
            bounds.Intersect(this.Viewport);

            if (bounds.Width <= 2 || bounds.Height <= 2)
            {
                return;
            }

            var geometry = this.GetShapeGeometry(points);
            if (geometry == null)
            {
                return;
            }

            // ShapeCount is the next free slot, so within one pass the placed shapes take slots 0,
            // 1, 2 in order. Skipped items leave no gap, because the count only rises after a
            // shape is placed.
            var path = this.Elements[ShapeCount];
            this.ClearValues(path);
            this.ApplyData(path, geometry);
            this.ApplyStyling(path, item);
            
            ShapeCount++;
        }

        protected abstract void ApplyData(FrameworkElement element, PathGeometry data);

        /// <summary>
        /// Gets a shape geometry.
        /// </summary>
        /// <param name="points">The polygon points.</param>
        /// <returns>The returned <see cref="T:System.Windows.Media.Geometry"/> value. May be null.</returns>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "2",
            Justification = "We don't have the option between overloads.")]
        protected abstract PathGeometry GetShapeGeometry(IEnumerable<IEnumerable<Point>> points);

        /// <summary>
        /// Builds a path geometry with one figure per ring of points.
        /// </summary>
        /// <param name="points">The rings of points.</param>
        /// <param name="fill">Whether the figures are filled and closed.</param>
        /// <returns>The geometry, or null if there are no points.</returns>
        internal static PathGeometry GetShapeGeometry(IEnumerable<IEnumerable<Point>> points, bool fill)
        {
            if (points == null)
            {
                return null;
            }

            var geometry = new PathGeometry();
            foreach (var ring in points)
            {
                // Each ring becomes one figure. StartPoint is the ring's first point and the
                // segment lists every point again, so a ring of 4 points gives a start point plus
                // 4 segment points.
                var segment = new PolyLineSegment
                {
                    Points = PointCollectionUtil.ToPointCollection(ring)
                };
                // The fill flag sets both IsFilled and IsClosed, so a filled figure is also closed
                // back to its start.
                var figure = new PathFigure
                {
                    IsFilled = fill,
                    IsClosed = fill,
                    StartPoint = ring.First()
                };
                figure.Segments.Add(segment);
                geometry.Figures.Add(figure);
            }

            return geometry;
        }

	    #endregion

        #region Styling
        /// <summary>
        /// Sets Fill and Stroke only while they are null, so a value set locally or by the Style
        /// already applied is kept.
        /// </summary>
        internal static void ApplyStyling(ShapeSeriesViewBase view, Path shape, object item)
        {
            if (shape.Fill == null)
            {
                shape.Fill = view.Model.ActualBrush;
            }

            if (shape.Stroke == null)
            {
                shape.Stroke = view.Model.ActualOutline;
            }
        }

        /// <summary>
        /// Applies the styling.
        /// </summary>
        /// <param name="shape">The shape.</param>
        /// <param name="item">The item.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0",
            Justification = "We aren't so concerned with null checking this method.")]
        protected virtual void ApplyStyling(FrameworkElement shape, object item)
        {
            if (shape == null)
            {
                return;
            }

            // The selector's choice replaces any Style. If it returns null, ShapeStyle is used
            // next.
            if (ShapeModel.ShapeStyleSelector != null)
            {
                shape.Style = ShapeModel.ShapeStyleSelector.SelectStyle(item, shape);
            }
            
            if (shape.Style == null)
            {
                shape.Style = ShapeModel.ShapeStyle;                
            }
        }

        /// <summary>
        /// Clears the values.
        /// </summary>
        /// <param name="element">The element.</param>
        protected virtual void ClearValues(FrameworkElement element)
        {
            // Clears the Style left from the element's previous item, so the selector or
            // ShapeStyle decides afresh.
            element.ClearValue(FrameworkElement.StyleProperty);
        }

        #endregion

        #region BitmapWrite
        /// <summary>
        /// Fills every pixel of the bounds rounded outward. For example, Left 1.2 and Right 3.5
        /// give columns 1, 2 and 3, because right becomes 4 and the loop stops before it.
        /// </summary>
        private void AddSmallShape(Rect bounds, Brush brush)
        {
            var left = (int)Math.Floor(bounds.Left);
            var right = (int)Math.Ceiling(bounds.Right);
            var top = (int)Math.Floor(bounds.Top);
            var bottom = (int)Math.Ceiling(bounds.Bottom);
                for (var x = left; x < right; x++)
                {
                    for (var y = top; y < bottom; y++)
                    {
                        this.SetPixel(x, y, brush);
                    }
                }
        }

        private void SetPixel(int x, int y, Brush brush)
        {
            if (this.Bitmap == null)
            {
                return;
            }

            // Pixels is row-major, so in a bitmap 100 pixels wide the point at x 5, y 2 is index
            // 205.
            int index = y * this.Bitmap.PixelWidth + x;
            System.Windows.Media.Color color = ColorUtil.GetColor(brush);
            this.Bitmap.Pixels[index] = ColorUtil.ColorToInt(color);
        }
        [SuppressMessage("Microsoft.Mobility", "CA1601:DoNotUseTimersThatPreventPowerStateChanges")]
        internal void InitializeShapes()
        {
            // Resets the cursor so the next pass starts filling the pool from slot 0.
            this.ShapeCount = 0;
        }

        internal void FinalizeShapes()
        {
            // Runs after the last AddShape of a pass, so the pool's Count matches the shapes
            // actually placed. It becomes 0 when none were placed.
            this.Elements.Count = this.ShapeCount;
        }

        private int ShapeCount { get; set; }

        internal WriteableBitmap Bitmap { get; private set; }

        internal void RegenerateBitmap(int width, int height)
        {
            // A new bitmap is made on every call, sized by the caller to the truncated viewport
            // width and height. If the template has no RootImage, the bitmap is kept but not
            // shown.
            this.Bitmap = new WriteableBitmap(width, height);
            if (this.ShapeModel.RootImage != null)
            {
                this.ShapeModel.RootImage.Source = this.Bitmap;
            }
        }

        internal void ClearRendering()
        {
            this.Elements.Count = 0;
        }
#endregion BitmapWrite

        #region Elements
        #region Elements Pool
        protected Pool<FrameworkElement> Elements { get; set; }

        protected virtual Pool<FrameworkElement> CreateElementsPool()
        {
            return new Pool<FrameworkElement>
            {
                Create = ElementCreate,
                Activate = ElementActivate,
                Disactivate = ElementDeactivate,
                Destroy = ElementDestroy,
            };
        }
        #endregion

        #region Create Element
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope",
            Justification = "Shapes are attached to the parent.")]
        internal FrameworkElement ElementCreate()
        {
            var model = this.ShapeModel;
            // Each Path's DataContext carries the owning series.
            var path = new System.Windows.Shapes.Path
            {
                DataContext = new DataContext { Series = model }
            };
            return path;
        }
        #endregion

        #region Activate Element
        internal void ElementActivate(FrameworkElement path)
        {
            // A panel child can have only one parent, so the element is detached before RootCanvas
            // takes it.
            path.Detach();
            this.RootCanvas.Children.Add(path);
        }

        #endregion

        #region Deactivate Element
        internal void ElementDeactivate(FrameworkElement path)
        {
            ((DataContext)path.DataContext).Item = null;
            // The item reference is always dropped, but the element is removed from RootCanvas
            // only when its parent is a Panel.
            if (path.Parent is System.Windows.Controls.Panel)
            {
                this.RootCanvas.Children.Remove(path);
            }
        }
        #endregion

        #region Destroy Element
        internal void ElementDestroy(FrameworkElement path) 
        {
            // Do nothing
        }
        #endregion

        #endregion
	}
}

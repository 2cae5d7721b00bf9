/*
 * Draws each shape of a series as a ShapeControl rather than a bare Path, using closed, filled
 * figures. It replaces the base view's element pool with one that creates ShapeControl instances
 * and attaches them to or detaches them from RootCanvas. Each geometry goes to the control's Data
 * property. The Style is picked first through the base view, and then Background and BorderBrush
 * are taken from the series wherever they are still null.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using Synetors.Controls.Charts.Util;

namespace Synetors.Controls.Charts
{
    /// <summary>
    /// Represents a ShapeControl series view.
    /// </summary>
    public class ShapeControlSeriesView : ShapeSeriesViewBase
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="ShapeControlSeriesView"/> class.
        /// </summary>
        /// <param name="model">The model.</param>
        public ShapeControlSeriesView(ShapeControlSeries model)
            : base(model)
        {
        }

        protected override PathGeometry GetShapeGeometry(IEnumerable<IEnumerable<Point>> points)
        {
            // Passes fill true, so each ring becomes a closed, filled figure.
            return GetShapeGeometry(points, true);
        }

        /// <summary>
        /// Applies the styling.
        /// </summary>
        /// <param name="shape">The shape.</param>
        /// <param name="item">The item.</param>
        protected override void ApplyStyling(FrameworkElement shape, object item)
        {
            // Common Shape Styling
            base.ApplyStyling(shape, item);

            // Elements of any other type get only the common Style.
            var control = shape as ShapeControl;
            if (control == null)
            {
                return;
            }

            // ShapeControl Specific Styling
            if (control.Background == null)
            {
                // Because the Style is applied before this check, a brush from the Style wins and
                // the series brush is only a fallback.
                control.Background = Model.ActualBrush;
            }

            if (control.BorderBrush == null)
            {
                control.BorderBrush = Model.ActualOutline;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1",
            Justification = "We aren't so concerned with null checking this method.")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0",
            Justification = "We aren't so concerned with null checking this method.")]
        protected override void ApplyData(FrameworkElement element, PathGeometry data)
        {
            var shapeControl = element as ShapeControl;
            if (shapeControl == null)
            {
                return;
            }

            shapeControl.Data = data;
        }

        /// <summary>
        /// This override runs from the base constructor, before this class's constructor body. The
        /// delegates are bound to this instance and read ShapeModel only when the pool calls them,
        /// and by then the base constructor has already set it.
        /// </summary>
        protected override Pool<FrameworkElement> CreateElementsPool()
        {
            return new Pool<FrameworkElement>
            {
                Create = ShapeControlCreate,
                Activate = ShapeControlActivate,
                Disactivate = ShapeControlDeactivate,
                Destroy = ShapeControlDestroy,
            };
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", 
            Justification="Shapes are attached to the parent.")]
        internal FrameworkElement ShapeControlCreate()
        {
            var model = this.ShapeModel;
            // Each control's DataContext carries the owning series.
            var shapeControl = new ShapeControl
            {
                DataContext = new DataContext { Series = model }
            };
            return shapeControl;
        }

        internal void ShapeControlActivate(FrameworkElement shapeControl)
        {
            // A panel child can have only one parent, so the control is detached before RootCanvas
            // takes it.
            shapeControl.Detach();
            this.RootCanvas.Children.Add(shapeControl);
        }

        internal void ShapeControlDeactivate(FrameworkElement shapeControl)
        {
            ((DataContext)shapeControl.DataContext).Item = null;
            // The control is removed only when its parent is a Panel. Otherwise it stays where it
            // is, and only its item is cleared.
            if (shapeControl.Parent is System.Windows.Controls.Panel)
            {
                this.RootCanvas.Children.Remove(shapeControl);
            }
        }

        internal void ShapeControlDestroy(FrameworkElement shapeControl)
        {
            // Do nothing
        }
    }
}

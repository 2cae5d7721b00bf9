/*
 * Draws each shape of a polyline series as a Path holding open, unfilled figures. For each pooled
 * element it reuses, the base view calls ClearValues, ApplyData and ApplyStyling in that order,
 * and this class supplies the steps specific to Path.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Synetors.Controls.Charts
{
	/// <summary>
    /// Represents a polyline series view.
    /// </summary>
    public class PolylineSeriesView : ShapeSeriesViewBase
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="PolylineSeriesView"/> class.
        /// </summary>
        /// <param name="model">The model.</param>
        public PolylineSeriesView(PolylineSeries model)
            : base(model)
        {
        }

        /// <summary>
        /// Passes fill false, so each ring becomes an open, unfilled figure that draws only its
        /// outline.
        /// </summary>
        protected override PathGeometry GetShapeGeometry(IEnumerable<IEnumerable<Point>> points)
        {
            return GetShapeGeometry(points, false);
        }

        /// <summary>
        /// Applies the styling.
        /// </summary>
        /// <param name="shape">The shape.</param>
        /// <param name="item">The item.</param>
        protected override void ApplyStyling(FrameworkElement shape, object item)
        {
            // Base styling runs first, so a Fill or Stroke supplied by the chosen Style already
            // reads as non-null and is kept. Only then do the series brush and outline fill any
            // gap.
            base.ApplyStyling(shape, item);
            ApplyStyling(this, shape as System.Windows.Shapes.Path, item);
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1",
            Justification = "We aren't so concerned with null checking this method.")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0",
            Justification = "We aren't so concerned with null checking this method.")]
        protected override void ApplyData(FrameworkElement element, PathGeometry data)
        {
            var polyline = element as System.Windows.Shapes.Path;
            if (polyline == null)
            {
                return;
            }

            polyline.Data = data;
        }

        /// <summary>
        /// Clearing Fill and Stroke on a reused Path drops the brushes set for its previous item,
        /// so the null checks in ApplyStyling are made again against the new Style.
        /// </summary>
        protected override void ClearValues(FrameworkElement element)
        {
            base.ClearValues(element);
            element.ClearValue(System.Windows.Shapes.Shape.FillProperty);
            element.ClearValue(System.Windows.Shapes.Shape.StrokeProperty);
        }
    }
}

using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Synetors.Controls.Charts
{
    using System;
    using System.Windows;
    

    /// <summary cref="XamDataChart.SeriesViewer">
    /// This class represents a ShapeSeries and provides logic for how the points for a shape
    /// are calculated given a points aspect.
    /// </summary>
    public class ShapeSeriesView : ShapeSeriesViewBase
    {
        /// <summary>
        /// Read only when a marker is created. In lightweight mode markers get no DataContext, so
        /// no data item is attached to them.
        /// </summary>
        private bool _lightweightMode;

        /// <summary>
        /// Initialize a new instance of ShapeSeriesView.
        /// </summary>
        /// <param name="model">
        /// The model object.
        /// </param>
        public ShapeSeriesView( ShapeSeries model )
            : base( model )
        {
            // The pool's create, destroy, activate and deactivate callbacks must be assigned
            // before the pool hands out any marker.
            Markers = new Synetors.Controls.Charts.Util.HashPool<object, Marker>();
            InitMarkers(Markers);
        }


        /// <summary>
        /// Plot the shape.
        /// </summary>
        protected override PathGeometry GetShapeGeometry(IEnumerable<IEnumerable<Point>> points)
        {
            return ShapeSeriesViewBase.GetShapeGeometry(points, true);
        }


        #region Display

        protected override void ApplyStyling(FrameworkElement shape, object item)
        {
            base.ApplyStyling(shape, item);

            ShapeSeriesViewBase.ApplyStyling(this, shape as Path, item);
        }

        protected override void ApplyData(FrameworkElement element, PathGeometry data)
        {
            // Elements that are not a Path are left untouched.
            Path path = element as Path;

            if (path == null)
            {
                return;
            }

            path.Data = data;
        }
        #endregion

        #region Markers
        /// <summary>
        /// Gets or sets the cache of markers to use.
        /// </summary>
        internal Synetors.Controls.Charts.Util.HashPool<object, Marker> Markers { get; set; }
        /// <summary>
        /// Does the given action against all markers.
        /// </summary>
        internal void DoToAllMarkers(Action <Marker> action)
        {
            this.Markers.DoToAll(action);
        }
        internal void InitMarkers(Util.HashPool<object, Marker> Markers)
        {
            Markers.Create = new Func<Marker>(MarkerCreate);
            Markers.Destroy = new Action<Marker>(MarkerDestroy);
            Markers.Activate = new Action<Marker>(MarkerActivate);
            Markers.Disactivate = new Action<Marker>(MarkerDisactivate);
        }
        #region sBars
        #region BarMarkerPool
        /// <summary>
        /// Defines the object pool create marker function.
        /// </summary>
        protected internal Marker MarkerCreate()
        {
            Marker marker = new Marker();
            if (!this._lightweightMode)
            {
                marker.Content = new DataContext { Series = (Control)Model };
            }
            // The template is read once at creation. A pooled marker keeps this template for as
            // long as it lives.
            marker.ContentTemplate = ((ShapeSeries)this.Model).MarkerTemplate;

            return marker;
        }

        /// <summary>
        /// Defines the object pool destroy marker function.
        /// </summary>
        protected internal void MarkerDestroy(Marker marker)
        {
            marker.Content = null;
            marker.ClearValue(ContentControl.ContentTemplateProperty);
            // Only a parented marker is removed, and the removal is always from MarkerCanvas.
            if (marker.Parent is Panel)
            {
                this.MarkerCanvas.Children.Remove(marker);
            }
        }

        /// <summary>
        /// Defines whether the object pool activate marker function.
        /// </summary>
        protected internal void MarkerActivate(Marker marker)
        {
            marker.Visibility = Visibility.Visible;

            // The parent check stops a reactivated marker from being added to the canvas a second
            // time. A reused marker only becomes visible again.
            if (marker.Parent == null)
            {
                this.MarkerCanvas.Children.Add(marker);
            }
        }

        /// <summary>
        /// Defines whether the object pool inactivate marker function.
        /// </summary>
        protected internal void MarkerDisactivate(Marker marker)
        {

            // Deactivated markers stay in the canvas, collapsed, for cheap reuse. Clearing Item
            // drops the reference to the data item. Content is null for markers created in
            // lightweight mode.
            if (marker.Content != null)
            {
                (marker.Content as DataContext).Item = null;
            }
            marker.Visibility = Visibility.Collapsed;
        }
        #endregion
        #endregion
        #endregion
        /// <summary>
        /// Affects only markers created after this call. Markers already in the pool keep their
        /// content.
        /// </summary>
        internal void SetUseLightweightMode(bool useLightweight)
        {
            _lightweightMode = useLightweight;
        }

        /// <summary>
        /// Clears the values set for the element.
        /// </summary>
        protected override void ClearValues(System.Windows.FrameworkElement element)
        {
            // Fill and Stroke are cleared so the element does not keep brushes applied for another
            // item.
            base.ClearValues(element);
            element.ClearValue(Shape.FillProperty);
            element.ClearValue(Shape.StrokeProperty);
        }
    }
}

/*
 * Draws triangulated scattered points as a colour-filled bitmap. Each triangle comes from the base
 * class's three vertex columns. Its corners are mapped through the X and Y axes into viewport
 * pixels, and the colour-column values at the corners are blended across it by a scanline
 * rasterizer that writes into the view's WriteableBitmap. The colour column is registered with the
 * FastItemsSource again whenever the source or ColorMemberPath changes, and the series re-renders
 * on those changes and on colour scale updates. Every render builds a new bitmap at the viewport
 * size, so the view from CreateView/OnViewCreated must exist before RenderSeriesOverride runs.
 */
using System.Collections.ObjectModel;
using System.Windows;

namespace Synetors.Controls.Charts
{
    using System;
    using Synetors;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    
    /// <summary>
    /// Names the Image part the template is expected to contain; OnApplyTemplate looks it up, and
    /// the view shows the bitmap in it.
    /// </summary>
    [TemplatePart(Name = RootImageElementName, Type = typeof(Image))]
    public class ScatterAreaSeries : XYTriangulatingSeries
    {
        #region Constants

        private const string RootImageElementName = "RootImage";
        private const string ColorScalePropertyName = "ColorScale";
        /// <summary>
        /// PropertyUpdatedOverride switches on this name, which matches the literal that
        /// ColorMemberPathProperty's callback raises.
        /// </summary>
        private const string ColorMemberPathPropertyName = "ColorMemberPath";
        /// <summary>
        /// Used only for the change notification of the private ColorColumn.
        /// </summary>
        private const string ColorColumnPropertyName = "ColorColumn";

        #endregion

        #region Constructors

        
        
        public ScatterAreaSeries()
        {
            this.DefaultStyleKey = typeof(ScatterAreaSeries);
        }
        #endregion 

        #region Internal Properties

        internal Image RootImage { get; private set; }

        /// <summary>
        /// Set in OnViewCreated through an 'as' cast, so it stays null if the view is not a
        /// ScatterAreaSeriesView.
        /// </summary>
        internal ScatterAreaSeriesView ScatterAreaSeriesView { get; private set; }

        #endregion 

        #region Overrides

        
        public override void OnApplyTemplate()
        {
            // This is null when the template has no matching Image. It is looked up before the
            // base call, which makes the view read it in OnTemplateProvided.
            this.RootImage = this.GetTemplateChild(RootImageElementName) as Image;
            base.OnApplyTemplate();
        }

        protected override SeriesView CreateView()
        {
            return new ScatterAreaSeriesView(this);
        }

        protected override void OnViewCreated(SeriesView view)
        {
            base.OnViewCreated(view);
            // The base call runs first, and only then is the typed reference stored.
            this.ScatterAreaSeriesView = view as ScatterAreaSeriesView;
        }

        #endregion 

        #region Public Properties

        
        ColorScale _ColorScale;
        public ColorScale ColorScale
        {
            get { return _ColorScale; }
            // Change notification is raised only when the reference differs. Mutating the same
            // scale object raises none; the scale's Updated event re-renders the series.
            set
            {
                if (_ColorScale != value)
                {
                    // The previous scale is captured before the swap so the notification can
                    // report it as the old value.
                    object old = _ColorScale;
                    if (_ColorScale != null)
                    {
                        // Unsubscribing keeps a replaced scale from re-rendering this series when
                        // it updates later.
                        _ColorScale.Updated -= ColorScaleUpdated;
                    }
                    _ColorScale = value;
                    if (_ColorScale != null)
                    {
                        _ColorScale.Updated += ColorScaleUpdated;
                    }
                    this.RaisePropertyChanged(ColorScalePropertyName, old, _ColorScale);
                    // The false argument renders without animation; every colour-related change in
                    // this class does the same.
                    this.RenderSeries(false);
                }
            }
        }

        private void ColorScaleUpdated(object sender, EventArgs e)
        {
            this.RenderSeries(false);
        }

        /// <summary>
        /// The change callback forwards old and new values under the name that
        /// PropertyUpdatedOverride switches on, where the colour column is registered again.
        /// </summary>
        public static readonly DependencyProperty ColorMemberPathProperty = DependencyProperty.Register(
            "ColorMemberPath", typeof(string), typeof(ScatterAreaSeries),
            new PropertyMetadata(
                defaultValue: null,
                propertyChangedCallback: (sender, e) =>
                {
                    (sender as ScatterAreaSeries).RaisePropertyChanged("ColorMemberPath",
                                                                       e.OldValue,
                                                                       e.NewValue);
                }));

        
        public string ColorMemberPath
        {
            get { return (string)this.GetValue(ColorMemberPathProperty); }
            set { this.SetValue(ColorMemberPathProperty, value); }
        }

        
        Synetors.IFastItemColumn<double> _ColorColumn;
        /// <summary>
        /// The column registered from the FastItemsSource for ColorMemberPath; it is null until a
        /// source is set, and ValidateSeries refuses to render while it is null.
        /// </summary>
        private Synetors.IFastItemColumn<double> ColorColumn
        {
            get { return _ColorColumn; }
            set
            {
                if (ColorColumn != value)
                {
                    object old = ColorColumn;
                    _ColorColumn = value;
                    this.RaisePropertyChanged(ColorColumnPropertyName, old, ColorColumn);
                }
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Keeps ColorColumn in step with its inputs. When the source changes, the column is
        /// deregistered from the old source and registered on the new one with the current path.
        /// When the path changes, the column is swapped on the current source. Both cases then
        /// re-render.
        /// </summary>
        protected override void PropertyUpdatedOverride(object sender, string propertyName, object oldValue, object newValue)
        {
            base.PropertyUpdatedOverride(sender, propertyName, oldValue, newValue);
            switch (propertyName)
            {
                case "FastItemsSource":
                    var oldFastItemsSource = oldValue as FastItemsSource;
                    if (oldFastItemsSource != null)
                    {
                        // The column is released from the old source before the reference is
                        // dropped.
                        oldFastItemsSource.DeregisterColumn(this.ColorColumn);
                        this.ColorColumn = null;
                    }
                    var newFastItemsSource = newValue as FastItemsSource;
                    if (newFastItemsSource != null)
                    {
                        this.ColorColumn = newFastItemsSource.RegisterColumn(this.ColorMemberPath);
                    }
                    this.RenderSeries(false);
                    break;
                case ColorMemberPathPropertyName:
                    // Without a source, only the render runs; the column is registered later, when
                    // a source arrives through the FastItemsSource case.
                    if (this.FastItemsSource != null)
                    {
                        this.FastItemsSource.DeregisterColumn(this.ColorColumn);
                        this.ColorColumn = this.FastItemsSource.RegisterColumn(this.ColorMemberPath);
                    }
                    this.RenderSeries(false);
                    break;
            }
        }

        /// <summary>
        /// Recreates the bitmap, then visits every triangle. Triangles whose bounding box misses
        /// the viewport are skipped, and the rest are handed to the rasterizer with their corner
        /// positions and colour values.
        /// </summary>
        protected override void RenderSeriesOverride(bool animate)
        {
            base.RenderSeriesOverride(animate);

            if (ClearAndAbortIfInvalid())
            {
                return;
            }
            Rect windowRect, viewportRect;
            // Viewport comes first and window second in this out-parameter order; every
            // GetScaledValue call below takes them the other way round.
            GetViewInfo(out viewportRect, out windowRect);
            
            // A new bitmap replaces the old one on each render, so nothing drawn before survives;
            // sizes are truncated, for example 300.7 × 200.2 becomes 300 × 200.
            this.ScatterAreaSeriesView.RegenerateBitmap((int)viewportRect.Width, (int)viewportRect.Height);

            ColorScale colorScale = this.ColorScale;

            if (colorScale == null)
            {
                // Fallback scale used when none is set: a palette from a fully transparent colour
                // to black, blended in HSV.
                colorScale = new CustomPaletteColorScale
                {
                    Palette = new ObservableCollection<Color> { Color.FromArgb(0, 0, 0, 0), Colors.Black },
                    InterpolationMode = ColorScaleInterpolationMode.InterpolateHSV,
                };
            }

            // The rasterizer throws on a null argument. Here the bitmap was just built, the scale
            // has its fallback, and ValidateSeries has ensured ColorColumn is not null.
            TriangleRasterizer rasterizer = new TriangleRasterizer(this.ScatterAreaSeriesView.Bitmap, colorScale, this.ColorColumn);


            // Entry i of each vertex column is the item index of one corner of triangle i.
            for (int i = 0; i < this.TriangleVertexColumn1.Count; i++)
            {
                var i1 = TriangleVertexColumn1[i];
                // The item's data values are converted to pixel coordinates in the viewport.
                double x1 = this.XAxis.GetScaledValue(this.XColumn[i1], windowRect, viewportRect);
                double y1 = this.YAxis.GetScaledValue(this.YColumn[i1], windowRect, viewportRect);
                Point p1 = new Point(x1, y1);

                var i2 = TriangleVertexColumn2[i];
                double x2 = this.XAxis.GetScaledValue(this.XColumn[i2], windowRect, viewportRect);
                double y2 = this.YAxis.GetScaledValue(this.YColumn[i2], windowRect, viewportRect);
                Point p2 = new Point(x2, y2);

                var i3 = TriangleVertexColumn3[i];
                double x3 = this.XAxis.GetScaledValue(this.XColumn[i3], windowRect, viewportRect);
                double y3 = this.YAxis.GetScaledValue(this.YColumn[i3], windowRect, viewportRect);
                Point p3 = new Point(x3, y3);

                // Treat degenerate cases.
                double minY = MathUtil.Min(p1.Y, p2.Y, p3.Y);
                double maxY = MathUtil.Max(p1.Y, p2.Y, p3.Y);
                double minX = MathUtil.Min(p1.X, p2.X, p3.X);
                double maxX = MathUtil.Max(p1.X, p2.X, p3.X);

                // Culls by bounding box with strict comparisons. With a viewport from Top 0 to
                // Bottom 200, a triangle whose Ys span 210 to 250 has minY 210, which is not below
                // 200, so it is skipped; a triangle that only touches an edge is skipped too.
                if (!(minY < viewportRect.Bottom && maxY > viewportRect.Top && minX < viewportRect.Right && maxX > viewportRect.Left))
                {
                    continue;
                }

                // Colour values are read by the same item indices as the coordinates, so each
                // value stays attached to its corner.
                double v1 = this.ColorColumn[i1];
                double v2 = this.ColorColumn[i2];
                double v3 = this.ColorColumn[i3];

                rasterizer.RasterizeTriangle(p1, p2, p3, v1, v2, v3);
            }

            // The pixels written are shown.
            this.ScatterAreaSeriesView.Bitmap.Invalidate();
        }

        /// <summary>
        /// Rendering also needs the colour column and the triangles' vertex columns.
        /// </summary>
        protected override bool ValidateSeries(Rect viewportRect, Rect windowRect)
        {
            return base.ValidateSeries(viewportRect, windowRect)
                && this.ColorColumn != null
                && this.TriangleVertexColumn1 != null
                && this.TriangleVertexColumn2 != null
                && this.TriangleVertexColumn3 != null;
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// Holds the target bitmap, the scale and the colour column, and fills triangles one
        /// scanline at a time. Colours come from linearly blended corner values.
        /// </summary>
        internal class TriangleRasterizer
        {
            internal TriangleRasterizer(WriteableBitmap bitmap, ColorScale colorScale, Synetors.IFastItemColumn<double> colorColumn)
            {
                if (bitmap == null || colorScale == null || colorColumn == null)
                {
                    throw new ArgumentNullException();
                }

                this.Bitmap = bitmap;
                this.ColorScale = colorScale;
                this.ColorColumn = colorColumn;
            }

            private WriteableBitmap Bitmap { get; set; }
            private ColorScale ColorScale { get; set; }
            private Synetors.IFastItemColumn<double> ColorColumn { get; set; }

            //Triangle Rasterization Algorithm
            //Applied with modification for computing an appropriately
            //smooth triangular color gradient.
            internal void RasterizeTriangle(Point p0, Point p1, Point p2, double value0, double value1, double value2)
            {
                // The three conditional swaps sort the vertices so that p0.Y <= p1.Y <= p2.Y,
                // moving each value with its point. For Ys 30, 10, 20 the first swap is skipped,
                // the second gives 20, 10, 30, and the third gives 10, 20, 30.
                Point tempPoint;
                double tempDouble;

                // possibly swap coordinates
                if (p1.Y > p2.Y)
                {
                    tempPoint = p1;
                    p1 = p2;
                    p2 = tempPoint;
                    tempDouble = value1;
                    value1 = value2;
                    value2 = tempDouble;
                }
                if (p0.Y > p2.Y)
                {
                    tempPoint = p0;
                    p0 = p2;
                    p2 = tempPoint;
                    tempDouble = value0;
                    value0 = value2;
                    value2 = tempDouble;
                }
                if (p0.Y > p1.Y)
                {
                    tempPoint = p0;
                    p0 = p1;
                    p1 = tempPoint;
                    tempDouble = value0;
                    value0 = value1;
                    value1 = tempDouble;
                }


                // Scanlines and every interpolation ratio below are measured from these rounded
                // Ys, not the exact ones.
                int roundedy0 = (int)Math.Round(p0.Y);
                int roundedy1 = (int)Math.Round(p1.Y);
                int roundedy2 = (int)Math.Round(p2.Y);

                // In the case of a degenerate triangle (IE: 0 height), we return immediately
                // to avoid a divide by zero error.
                if (roundedy2 == roundedy0)
                {
                    return;
                }

                // this is the isLeft check, 
                // we're checking the Z value of the cross product of the vector between p0 and p1
                // and the vector between p0 and p2
                bool isMajorRightEdge = (((p1.X - p0.X) * (p2.Y - p0.Y) - (p2.X - p0.X) * (p1.Y - p0.Y)) >= 0);

                // The upper half covers rows roundedy0 up to, but not including, roundedy1. When
                // those are equal the loop never runs, so ratio1's division by zero is never
                // evaluated.
                int top = Math.Max(0, roundedy0);
                int middleEnd = Math.Min(Bitmap.PixelHeight - 1, roundedy1);

                for (int scanlineY = top; scanlineY < middleEnd; scanlineY++)
                {
                    // ratio1 measures along p0→p1 and ratio2 along p0→p2. With rounded Ys of 10,
                    // 20 and 30, scanline 15 gives ratio1 = 0.5 and ratio2 = 0.25.
                    double ratio1 = (double)(scanlineY - roundedy0) / (double)(roundedy1 - roundedy0);
                    double middleEdgeX = p0.X + ratio1 * (p1.X - p0.X);
                    double middleValue = value0 + ratio1 * (value1 - value0);
                    double ratio2 = (double)(scanlineY - roundedy0) / (roundedy2 - roundedy0);
                    double longEdgeX = p0.X + ratio2 * (p2.X - p0.X);
                    double longEdgeValue = value0 + ratio2 * (value2 - value0);

                    // Rasterize either left to right or right to left as dependent upon isMajorRightEdge
                    if (isMajorRightEdge)
                    {
                        RasterizeLine(scanlineY, (int)Math.Round(longEdgeX), (int)Math.Round(middleEdgeX), longEdgeValue, middleValue);
                    }
                    else
                    {
                        RasterizeLine(scanlineY, (int)Math.Round(middleEdgeX), (int)Math.Round(longEdgeX), middleValue, longEdgeValue);
                    }
                }

                // Clamp the middle of the triangle to the bitmap's height for cases when the height runs off the bitmap.
                int middle = Math.Min(Bitmap.PixelHeight - 1, Math.Max(0, roundedy1));
                // The lower half stops before this row, which is clamped to the bitmap's last row.
                int end = Math.Min(Bitmap.PixelHeight - 1, roundedy2);


                // The short edge p1→p2 starts at p1 with its value, on the first row of the lower
                // half.
                double beginning = 0;
                double sourceEdgeX = p1.X + beginning * (p2.X - p1.X);
                double sourceValue = value1 + beginning * (value2 - value1);

                int lowerScanlineY = middle;
                // Non-zero because of the earlier flat-triangle return, and a double, so
                // targetRatio is a floating division.
                double targetHeight = roundedy2 - roundedy0;
                // resolve the x coordinates to scan between for this line we're on
                double targetRatio = (lowerScanlineY - roundedy0) / targetHeight;
                double targetEdgeX = p0.X + targetRatio * (p2.X - p0.X);
                double targetValue = value0 + targetRatio * (value2 - value0);

                // The do-while always draws the row at middle at least once. For example, a
                // triangle whose p1 and p2 round to the same row still gets that bottom row.
                do
                {
                    // Rasterize the line between the two XValues
                    if (isMajorRightEdge)
                    {
                        RasterizeLine(lowerScanlineY, (int)Math.Round(targetEdgeX), (int)Math.Round(sourceEdgeX), targetValue, sourceValue);
                    }
                    else
                    {
                        RasterizeLine(lowerScanlineY, (int)Math.Round(sourceEdgeX), (int)Math.Round(targetEdgeX), sourceValue, targetValue);
                    }

                    lowerScanlineY++;
                    // Recomputed for the next row as the fraction of the way down p1→p2, measured
                    // from the rounded Ys.
                    beginning = (double)(lowerScanlineY - roundedy1) / (double)(roundedy2 - roundedy1);
                    sourceEdgeX = p1.X + beginning * (p2.X - p1.X);
                    sourceValue = value1 + beginning * (value2 - value1);

                    targetRatio = (lowerScanlineY - roundedy0) / targetHeight;
                    targetEdgeX = p0.X + targetRatio * (p2.X - p0.X);
                    targetValue = value0 + targetRatio * (value2 - value0);
                }
                while (lowerScanlineY < end);
            }

            /// <summary>
            /// The scale gets the whole colour column along with the value.
            /// </summary>
            private Color GetColor(double value)
            {
                return this.ColorScale.GetColor(value, this.ColorColumn);
            }

            /// <summary>
            /// Blends value0 to value1 linearly from x0 to x1, clipped to the columns
            /// 0..PixelWidth−1. With x0 = 2, x1 = 6 and values 0 and 1, x = 4 gives 0 + 1·2·0.25 =
            /// 0.5. Pixels whose colour equals Colors.Transparent are not written.
            /// </summary>
            private void RasterizeLine(int y, int x0, int x1, double value0, double value1)
            {

                double valueDelta = value1 - value0;
                double invRange = 1.0 / (x1 - x0);

                // Pixels is row-major, so y·PixelWidth is the row's start, and x is added per
                // pixel.
                int position = y * Bitmap.PixelWidth;
                int left = (int)Math.Max(x0, 0.0);
                int right = Math.Min(x1, Bitmap.PixelWidth - 1);

                for (int x = left; x <= right; x++)
                {
                    var value = value0 + valueDelta * (x - x0) * invRange;
                    Color color = GetColor(value);
                    if (color != Colors.Transparent)
                    {
                        SetPixel(position + x, color);
                    }
                }
            }

            private void SetPixel(int position, Color color)
            {
                // Stores the colour as the packed integer that ColorToInt produces.
                Bitmap.Pixels[position] = color.ColorToInt();
            }

            private void SetPixel(int x, int y, Color color)
            {
                // Uses the same row-major index as RasterizeLine.
                int position = (y * Bitmap.PixelWidth + x);
                SetPixel(position, color);
            }

            private class PointAndValue
            {
                internal Point Point { get; set; }
                internal double Value { get; set; }
            }
        }
        #endregion
    }
}

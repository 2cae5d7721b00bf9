/*
 * Draws one Line on a Canvas that is centred vertically in a transparent Grid, and passes the
 * line's stroke and end points straight through. X2 follows the width: ViewerWidth sets it,
 * loading sets it to ActualWidth, and while loaded every canvas size change copies the new width
 * into it. Dash lengths are stored divided by the stroke thickness, so their drawn length stays
 * the same when the thickness changes.
 */
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Synetors.Reports.Controls
{
    /// <summary>
    /// A class that represents a horizontal line.
    /// </summary>
    public class HorizontalLine 
        : Grid
    {
        #region Fields

        private readonly Line _line;
        private Canvas _canvas;

        #endregion // Fields

        #region Properties
        /// <summary>
        /// Gets or sets ViewerWidth
        /// </summary>
        public double ViewerWidth
        {
            get
            {
                return this.Width;
            }
            set
            {
                this.Width = value;
                // Keeps the line running across the full new width.
                this.X2 = value;
            }
        }
        /// <summary>
        /// Gets or sets Stroke
        /// </summary>
        public Brush Stroke 
        {
            get
            {
                return this._line.Stroke;
            }
            set
            {
                this._line.Stroke = value;
            }
        }

        /// <summary>
        /// Gets or sets StrokeThickness
        /// </summary>
        public double StrokeThickness
        {
            get
            {
                return this._line.StrokeThickness;
            }
            set
            {
                if (this._line.StrokeThickness != value)
                {
                    // The old thickness over the new one rescales the stored dashes so they keep
                    // their drawn length. For example, going from thickness 2 to 4 gives 0.5, so
                    // stored {2,1} becomes {1,0.5}, which still draws as 4 and 2.
                    double ratio = this._line.StrokeThickness / value;

                    this._line.StrokeThickness = value;
                    if (this._line.StrokeDashArray == null)
                    {
                        // The thickness is already applied; with no dash array there is nothing to
                        // rescale.
                        return;
                    }
                    // A new collection is built and assigned instead of changing the existing one
                    // in place.
                    var array = new DoubleCollection();
                    foreach (double element in this._line.StrokeDashArray)
                    {
                        array.Add(element * ratio);
                    }
                    this._line.StrokeDashArray = array;
                }
            }
        }

        /// <summary>
        /// Gets or sets StrokeDashArray
        /// </summary>
        public DoubleCollection StrokeDashArray
        {
            get
            {
                return this._line.StrokeDashArray;
            }
            set
            {
                if (value != null)
                {
                    // WPF measures dashes in multiples of the stroke thickness, so each length is
                    // divided by it. For example, {4,2} at thickness 2 is stored as {2,1} and
                    // draws as 4 and 2 pixels. The getter returns the stored, divided values.
                    DoubleCollection array = new DoubleCollection();
                    foreach (double element in value)
                    {
                        array.Add(element / this._line.StrokeThickness);
                    }
                    this._line.StrokeDashArray = array;
                }
                else
                {
                    this._line.StrokeDashArray = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets X1
        /// </summary>
        public double X1
        {
            get
            {
                return this._line.X1;
            }
            set
            {
                this._line.X1 = value;
            }
        }

        /// <summary>
        /// Gets or sets X2
        /// </summary>
        public double X2
        {
            get
            {
                return this._line.X2;
            }
            set
            {
                this._line.X2 = value;
            }
        }

        /// <summary>
        /// Gets or sets Y1
        /// </summary>
        public double Y1
        {
            get
            {
                return this._line.Y1;
            }
            set
            {
                this._line.Y1 = value;
            }
        }

        /// <summary>
        /// Gets or sets Y2
        /// </summary>
        public double Y2
        {
            get
            {
                return this._line.Y2;
            }
            set
            {
                this._line.Y2 = value;
            }
        }
        #endregion // Properties

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="HorizontalLine"/> class.
        /// </summary>
        public HorizontalLine()
        {
            this.Background = new SolidColorBrush(Colors.Transparent);

            this._line = new Line();

            this._canvas = new Canvas
            {
                VerticalAlignment = System.Windows.VerticalAlignment.Center
            };

            this._canvas.Children.Add(this._line);

            this.Children.Add(this._canvas);

            // SizeChanged is subscribed only between Loaded and Unloaded, so a control outside the
            // visual tree holds no size handler.
            this._canvas.Loaded += OnLoaded;
            this._canvas.Unloaded += OnUnloaded;
        }

        private void OnLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Loaded can fire again after Unloaded. The matching removal in OnUnloaded keeps the
            // handler attached only once.
            this._canvas.SizeChanged += OnSizeChanged;
            if (!double.IsNaN(ActualWidth))
            {
                // Uses the Grid's ActualWidth, so the line spans the control even before the
                // canvas reports a size change.
                this.X2 = ActualWidth;
            }
        }

        private void OnUnloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            this._canvas.SizeChanged -= OnSizeChanged;
        }

        private void OnSizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            // The canvas's new width becomes the line's end point. X1 is left as it is.
            double width = e.NewSize.Width;
            this.X2 = width;
        }
        #endregion //Construction
    }
}

using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace Synetors.Controls.Charts
{
    /// <summary>
    /// A ShapeControl series.
    /// </summary>
    public class ShapeControlSeries : ShapeSeriesBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ShapeControlSeries"/> class.
        /// </summary>
        public ShapeControlSeries()
        {
            // Without this key, ShapeControlSeries would take the base series style. This one has
            // its own.
            this.DefaultStyleKey = typeof(ShapeControlSeries);
        }

        /// <summary>
        /// Creates the specific view for this chart type.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0",
            Justification = "This is set explicitly.")]
        protected override SeriesView CreateView()
        {
            // Each item is drawn as a ShapeControl, so its look can come from a template with
            // visual states.
            return new ShapeControlSeriesView(this);
        }
    }
}

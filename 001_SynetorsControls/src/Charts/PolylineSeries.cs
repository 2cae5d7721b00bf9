using System.Diagnostics.CodeAnalysis;

namespace Synetors.Controls.Charts
{
    /// <summary>
    /// A polyline series.
    /// </summary>
    public class PolylineSeries : ShapeSeriesBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PolylineSeries"/> class.
        /// </summary>
        public PolylineSeries()
        {
            // Without this key, PolylineSeries would take the base series style. This one has its
            // own.
            this.DefaultStyleKey = typeof(PolylineSeries);
        }

        /// <summary>
        /// Creates the specific view for this chart type.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0",
            Justification = "This is set explicitly.")]
        protected override SeriesView CreateView()
        {
            // The polyline view draws open figures as Path elements.
            return new PolylineSeriesView(this);
        }
    }
}

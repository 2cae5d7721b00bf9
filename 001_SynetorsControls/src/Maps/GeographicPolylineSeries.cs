namespace Synetors.Controls.Maps
{
    /// <summary>
    /// Represents a line on a geographic map.
    /// </summary>
	public class GeographicPolylineSeries : GeographicShapeSeriesBase
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="GeographicPolylineSeries"/> class.
        /// </summary>
		public GeographicPolylineSeries()
		{
			// Picks the default template registered for this exact type rather than the base
			// type's.
			base.DefaultStyleKey = typeof(GeographicPolylineSeries);
		}

        /// <summary>
        /// Creates the series.
        /// </summary>
        /// <returns></returns>
		protected override Synetors.Controls.Charts.ShapeSeriesBase CreateSeries()
		{
			// Each instance wraps its own new polyline series.
			return new Synetors.Controls.Charts.PolylineSeries();
		}
	}
}

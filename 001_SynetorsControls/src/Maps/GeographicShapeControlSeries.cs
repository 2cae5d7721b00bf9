using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Synetors.Controls.Maps
{
    /// <summary>
    /// Represents a custom path on a geographic map.
    /// </summary>
	public class GeographicShapeControlSeries : GeographicShapeSeriesBase
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="GeographicShapeControlSeries"/> class.
        /// </summary>
		public GeographicShapeControlSeries()
		{
			// Selects the default template registered for this type.
			base.DefaultStyleKey = typeof(GeographicShapeControlSeries);
		}

        /// <summary>
        /// Creates the series.
        /// </summary>
        /// <returns></returns>
		protected override Synetors.Controls.Charts.ShapeSeriesBase CreateSeries()
		{
			// Each instance wraps its own new shape control series.
			return new Synetors.Controls.Charts.ShapeControlSeries();
		}
	}
}

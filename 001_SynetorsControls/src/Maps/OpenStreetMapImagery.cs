namespace Synetors.Controls.Maps
{
    /// <summary>
    /// A <see cref="GeographicMapImagery"/> that displays Open Street Map Imagery.
    /// </summary>
    public class OpenStreetMapImagery : GeographicMapImagery
    {
        #region Constructors

        /// <summary>
        /// There are no properties to bind; the tile source needs no settings here.
        /// </summary>
        public OpenStreetMapImagery()
            : base( new OpenStreetMapTileSource() )
        {
        }

        #endregion // Constructors

        #region Overrides
        #endregion // Overrides
    }
}

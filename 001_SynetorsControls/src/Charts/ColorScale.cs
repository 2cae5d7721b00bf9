using System.Windows.Media;
using System.Windows;

namespace Synetors.Controls.Charts
{
    /// <summary>
    /// Defines a component that can describe values in terms of colors.
    /// </summary>
    public abstract class ColorScale : DependencyObject
    {
        #region Abstract Methods

        /// <summary>
        /// Gets a color value that corresponds to the suppplied unscaled value.
        /// </summary>
        /// <param name="value">The unscaled value for which to obtain a color.</param>
        /// <param name="valueColumn">The data column with the range of values from which the provided value is taken.</param>
        /// <returns>A <see cref='Color'/> that should be used to represent the
        /// provided value.</returns>
        public abstract Color GetColor( double value, IFastItemColumn<double> valueColumn );
        #endregion // Abstract Methods

        #region Protected Methods
        /// <summary>
        /// Handles when one of the properties on the ColorScale has been updated.
        /// </summary>
        /// <param name="propertyName">The name of the property that was updated.</param>
        /// <param name="oldValue">The previous value of the property.</param>
        /// <param name="newValue">The new value of the property.</param>
        protected virtual void PropertyUpdated( string propertyName, object oldValue, object newValue )
        {
            // Any property change of a scale raises Updated, which the series answers with a
            // re-render.
            if ( this.Updated != null )
            {
                this.Updated( this, System.EventArgs.Empty );
            }
        }
        #endregion // Protected Methods

        /// <summary>
        /// Raised when a property of the scale changes.
        /// </summary>
        public event System.EventHandler Updated;
    }
}

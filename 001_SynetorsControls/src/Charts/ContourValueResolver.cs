using System.Collections.Generic;
using System.Windows;

namespace Synetors.Controls.Charts
{
    /// <summary>
    /// Determines the the contour values within ContourLineSeries.
    /// </summary>
    public abstract class ContourValueResolver : DependencyObject
    {
        /// <summary>
        /// Occurs when Updated
        /// </summary>
        public event System.EventHandler Updated;
        /// <summary>
        /// Returns the list of all contour values to be used within given ContourLineSeries.
        /// </summary>
        /// <param name="valueColumn">The column of values to return the contour values for.</param>
        /// <returns>Returns the list of all contour values to be used within given ContourLineSeries.</returns>
        public abstract IEnumerable<double> GetContourValues(Synetors.IFastItemColumn<double> valueColumn);
       
				/// <summary>
        /// Invoked when PropertyUpdated
        /// </summary>
        /// <param name="propertyName">The propertyName of the event</param>
        /// <param name="newValue">The newValue of the event</param>
        /// <param name="oldValue">The oldValue of the event</param>
        protected virtual void PropertyUpdated(string propertyName, object oldValue, object newValue)
        {
            // Any property change on a resolver raises Updated, which the series answers with a
            // re-render.
            if (this.Updated != null) 
						{
							this.Updated(this, System.EventArgs.Empty);
						}
        }
    }
}

using System.Windows;
using System.Collections.Generic;
using Synetors.Controls.Charts.Util;

namespace Synetors.Controls.Charts
{
    /// <summary>
    /// Represents a class that determines the ContourValues in a ContourLineSeries instance.
    /// </summary>
    public class LinearContourValueResolver : ContourValueResolver
    {
			/// <summary>
			/// Identifies the ValueCount dependency property. 
			/// </summary>
			public static readonly DependencyProperty ValueCountProperty =
				DependencyProperty.Register(ValueCountPropertyName,
					typeof(int),
					typeof(LinearContourValueResolver), 
					new PropertyMetadata(10, delegate(DependencyObject sender, DependencyPropertyChangedEventArgs e)
			{
				(sender as LinearContourValueResolver).PropertyUpdated(ValueCountPropertyName, e.OldValue, e.NewValue);
			}));
			private const string ValueCountPropertyName = "ValueCount";


			/// <summary>
			/// Initializes a new instance of the LinearContourValueResolver class.
			/// </summary>
			public LinearContourValueResolver()
			{
				
			}

			/// <summary>
			/// Gets the contour values.
			/// </summary>
			/// <param name="valueColumn">The value column.</param>
      /// <returns>Returns the list of all contour values to be used within given ContourLineSeries.</returns>
			public override IEnumerable<double> GetContourValues(Synetors.IFastItemColumn<double> valueColumn)
			{
				// Levels are spaced evenly strictly inside the range, so no line lies on the exact
				// minimum or maximum, e.g. min 0, max 100, count 4 gives 20, 40, 60, 80.
				var min = valueColumn.Minimum;
				var max = valueColumn.Maximum;
				var idx = 0;

				// A ValueCount of zero or less yields no levels and so no lines.
				while (idx < ValueCount)
				{
					// Multiplication happens before division by ValueCount + 1, so the integer
					// index is converted to double through the product first.
					yield return min + (max - min) * (idx + 1) / (ValueCount + 1);

					idx += 1;
				}
			}


			/// <summary>
			/// Gets or sets the ValueCount
			/// </summary>
			public int ValueCount
			{
				get
				{
					return (int)GetValue(ValueCountProperty);
				}
				set
				{
					SetValue(ValueCountProperty, value);
				}
			}


    }
}

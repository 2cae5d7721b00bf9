using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

using Synetors.Reports;

namespace Synetors.Controls.Reports
{
    /// <summary>
    /// Converts a Measure instance into a string and backwards.
    /// </summary>
    public sealed class MeasureConverter : IValueConverter
    {
        /// <summary>
        /// Remembers the last unit shown for each converter parameter, so a bare number typed back
        /// is read in that unit.
        /// </summary>
        private readonly IDictionary<string, Unit> _previousUnits = new Dictionary<string, Unit>();

        /// <summary>
        /// Converts a Measure instance into a string
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var measure = (Measure)value;
            // The parameter must be a string key. A null parameter makes the dictionary throw
            // ArgumentNullException.
            _previousUnits[(string)parameter] = measure.Unit;
            return measure.ToString(2);
        }

        /// <summary>
        /// Converts a string into a Measure instance
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Sentinel returned for null, negative, NaN or unparsable input.
            var retVal = new Measure(double.PositiveInfinity, Unit.Character);

            if (value == null)
            {
                return retVal;
            }

            var text = value.ToString();

            // Any failure yields the sentinel, including KeyNotFoundException when a bare number
            // arrives before Convert has run for that parameter.
            try
            {
                // The number is read as Convert writes it, with the invariant culture, and without
                // group separators, so "1,5" is refused rather than read as 15.
                double number;
                Measure measure;

                // If the input string is only a number
                if (double.TryParse(text, NumberStyles.Any & ~NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out number))
                {
                    // The number should be in the last used unit
                    measure = new Measure(number, this._previousUnits[(string)parameter]);
                }
                else
                {
                    // Text that is not a plain number is parsed by the Measure constructor; if
                    // that throws, the catch below returns the sentinel.
                    measure = new Measure(text);
                }

                // Negative and NaN values are rejected; positive infinity passes through.
                return measure.Value < 0d || double.IsNaN(measure.Value) ? retVal : measure;
            }
            catch (Exception)
            {
                return retVal;
            }
        }
    }
}

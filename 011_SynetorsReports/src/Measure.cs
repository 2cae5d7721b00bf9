using System.Resources;

namespace Synetors.Reports
{
    using System;
    using System.Globalization;
    using System.Text;
    using System.Text.RegularExpressions;
    using Synetors.Models.Data.Serialization;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using Synetors.Models.Data;
    using Synetors.Reports;

    /// <summary>
	/// Expresses a measurement of either height, width, or thickness of a report element in the metric of points, centimeters, inches, or pixels.
	/// </summary>
	[TypeConverter(typeof(MeasureConverter))]
	public struct Measure
	{
		private const int PointsPerInch = 72;

		/// <summary>
		/// 1440 twips are 72 points, which is one inch.
		/// </summary>
		private const int TwipsPerPoint = 20;

		private const double CentimetersPerInch = 2.54;

		private const int MillimetersPerCentimeter = 10;

		/// <summary>
		/// This tolerance is in pixels and is used by EqualsTolerance.
		/// </summary>
		private const double ComparisonTolerance = 4.76837158203125e-07;

		/// <summary>
		/// Accepts an optional sign, digits with at most one dot, or NaN, then two lowercase unit
		/// letters or "twip", with surrounding whitespace allowed. Exponent notation and
		/// upper-case units are rejected.
		/// </summary>
		internal static readonly Regex MeasureFormat = new Regex(@"^\s*(?<value>([+-]?\d*\.?\d+|NaN))\s*(?<unit>twip|[a-z]{2})\s*$", RegexOptions.ExplicitCapture);

		private readonly double _value;

		private readonly Unit _unit;

		/// <summary>
		/// Initializes a new instance of the Measure structure using the specified value and unit.
		/// </summary>
		/// <param name="value">The value of the measure.</param>
		/// <param name="unit">The measuring unit of the measure. It can be points, centimeters, inches, or pixels.</param>
		public Measure(double value, Unit unit)
		{
			_value = value;
			_unit = unit;
		}

        /// <summary>
        /// Gets the value of the measure.
        /// </summary>
		/// <remarks>
		/// The value's measuring unit could be points, centimeters, inches, or pixels.
		/// </remarks>
        public double Value
		{
            get { return _value; }
        }

        /// <summary>
        /// Gets the <see cref="Unit"/> of the value of the measure.
        /// </summary>
        public Unit Unit
        {
            get { return _unit; }
        }

        /// <summary>
        /// Gets the value of the measure converted in points.
        /// </summary>
		/// <remarks>
		/// The value's measuring unit could be points, centimeters, inches, or pixels.
		/// </remarks>
		public double InPoints
        {
            get { return ToPoints(); }
        }

        /// <summary>
        /// Gets the value of the measure converted in pixels.
        /// </summary>
        /// <remarks>
        /// The value's measuring unit could be points, centimeters, inches, or pixels.
        /// </remarks>
        public double InPixels
        {
            // Skipping ConvertTo for pixels avoids reading the system DPI.
            get { return _unit == Unit.Pixels ? _value : ConvertTo(Unit.Pixels).Value; }
        }

        /// <summary>
        /// Gets the value of the measure converted in twips.
        /// </summary>
        /// <remarks>
        /// The value's measuring unit could be points, centimeters, inches, or pixels.
        /// </remarks>
        public double InTwips
        {
            get { return _unit == Unit.Twips ? _value : ConvertTo(Unit.Twips).Value; }
        }

        /// <summary>
        /// Gets the value of the measure converted in millimeters.
        /// </summary>
        /// <remarks>
        /// The value's measuring unit could be points, centimeters, inches, or pixels.
        /// </remarks>
        public double InMillimeters
        {
            get { return _unit == Unit.Millimeters ? _value : ConvertTo(Unit.Millimeters).Value; }
        }

        /// <summary>
        /// Parses the specified <c>value</c> and assigns the result to <c>this</c> instance.
        /// </summary>
        /// <param name="value">The measure to parse.</param>
        public Measure(string value)
        {
            // Null input throws before any parsing starts.
            DataContract.NotNull(value, "value");

            // The field is assigned before any branch returns or throws, as a struct constructor
            // requires.
            _unit = Unit.Points;

            if (!MeasureFormat.IsMatch(value))
                throw new ArgumentException(SR.InvalidMeasureValueErrorMsg(value));

            // Regex.Split keeps the captured groups, so a match such as "12.5pt" yields four
            // parts: an empty string, the number, the unit and another empty string.
            var parts = MeasureFormat.Split(value.Trim());

            if (parts.Length == 1)
            {
                if (!double.TryParse(parts[0], NumberStyles.Number, CultureInfo.InvariantCulture, out _value))
                    throw new ArgumentException(SR.InvalidMeasureValueErrorMsg(parts[1]));

	            _unit = Unit.Points;
                return;
            }

            // The number is parsed with the invariant culture, so the decimal separator is always
            // a dot, whatever the user's locale.
            if(!double.TryParse(parts[1], NumberStyles.Number, CultureInfo.InvariantCulture, out _value))
                throw new ArgumentException(SR.InvalidMeasureValueErrorMsg(parts[1]));

            // Anything other than four parts means the text did not split into a single number and
            // unit.
            if (parts.Length != 4)
                throw new ArgumentException(SR.InvalidMeasureValueErrorMsg(parts[1]));

            var unit = parts[2];

            // Only points, centimetres, inches, millimetres, pixels and twips are accepted here.
            // Any other two-letter unit throws even though the regex matched it.
            if (unit.Equals(Unit.Points.GetStringValue()))
                _unit = Unit.Points;
            else if (unit.Equals(Unit.Centimeters.GetStringValue()))
                _unit = Unit.Centimeters;
            else if (unit.Equals(Unit.Inches.GetStringValue()))
                _unit = Unit.Inches;
            else if (unit.Equals(Unit.Millimeters.GetStringValue()))
                _unit = Unit.Millimeters;
            else if (unit.Equals(Unit.Pixels.GetStringValue()))
                _unit = Unit.Pixels;
            else if (unit.Equals(Unit.Twips.GetStringValue()))
                _unit = Unit.Twips;
            else
                throw new ArgumentException(SR.InvalidMeasureUnitErrorMsg(unit));
        }

		/// <summary>
		/// Converts the specified value from the measuring unit to the measuring unit specified in the second parameter.
		/// </summary>
		/// <param name="value">A measure value.</param>
		/// <param name="sourceUnit">The source measuring unit.</param>
		/// <param name="targetUnit">The target measuring unit.</param>
		public static double ConvertTo(double value, Unit sourceUnit, Unit targetUnit)
		{
			// This helper wraps the value in a temporary measure so the same conversion rules
			// apply to raw numbers.
			return new Measure(value, sourceUnit).ConvertTo(targetUnit).Value;
		}

        /// <summary>
        /// Compares the pixel values of the specified measures with the minimal comparison tolerance (<see cref="Measure.ComparisonTolerance"/>).
        /// </summary>
        /// <param name="measure1">A measure to compare.</param>
        /// <param name="measure2">A measure to compare.</param>
        public static bool EqualsTolerance(Measure measure1, Measure measure2)
        {
            // Both sides are converted to pixels before comparing, so measures in different units
            // can be compared.
            return Math.Abs(measure1.InPixels - measure2.InPixels) <= ComparisonTolerance;
        }

        internal static bool EqualsInMillimeters(Measure measure1, Measure measure2, Measure toleranceIso216)
        {
            // The tolerance is itself a measure and is converted to millimetres as well, so it may
            // be given in any unit.
            return Math.Abs(measure1.InMillimeters - measure2.InMillimeters) <= toleranceIso216.InMillimeters;
        }

		/// <summary>
		/// Determines whether the specified <see cref="Measure"/> objects are not equal.
		/// </summary>
		/// <param name="first">The first object to compare.</param>
		/// <param name="second">The second object to compare.</param>
		public static bool operator !=(Measure first, Measure second)
		{
		    // Equality is exact on both value and unit, so 1in and 72pt are not equal. Use
		    // EqualsTolerance to compare sizes across units.
		    return first.Value != second.Value || first.Unit != second.Unit;
		}

		/// <summary>
		/// Determines whether the specified <see cref="Measure"/> objects are equal.
		/// </summary>
		/// <param name="first">The first object to compare.</param>
		/// <param name="second">The second object to compare.</param>
		public static bool operator ==(Measure first, Measure second)
		{
		    return first.Value == second.Value && first.Unit == second.Unit;
		}

        /// <summary>
        /// Determines whether the specified <c>obj</c> is equal to this instance.
        /// </summary>
        /// <param name="obj">The object to compare with this instance.</param>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (obj.GetType() != typeof(Measure)) return false;

            return this == (Measure)obj;
        }

        /// <summary>
        /// Converts the numeric value of this instance to its equivalent string representation.
        /// </summary>
        public override string ToString()
        {
            // The invariant culture keeps this output readable by the string constructor.
            return _value.ToString(CultureInfo.InvariantCulture) + _unit.GetStringValue();
        }

        /// <summary>
        /// Converts the numeric value of this instance to its equivalent string representation using the specified precision.
        /// </summary>
        /// <param name="precision">The number of digits to include after the decimal point.</param>
        public string ToString(int precision)
        {
            // The format is "0." followed by precision '#' characters, so trailing zeros are
            // dropped. With precision 2, 12.3456 prints as 12.35 followed by the unit suffix.
            // Precision 0 rounds to a whole number.
            var format = new StringBuilder("0.");

            for (var i = 0; i < precision; ++i)
                format.Append('#');

            return _value.ToString(format.ToString(), CultureInfo.InvariantCulture) + _unit.GetStringValue();
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        public override int GetHashCode()
        {
            // The hash comes from the invariant string of value and unit, so measures that are
            // equal under == hash alike.
            return ToString().GetHashCode();
        }

        /// <summary>
        /// Converts this instance to the specified unit.
        /// </summary>
        /// <param name="targetUnit">The target unit.</param>
        public Measure ConvertTo(Unit targetUnit)
		{
			if (_unit == targetUnit)
				return this;

			// Every conversion goes through points, so each unit needs only a to-points and a
			// from-points rule. Same-unit conversion returns this instance unchanged and never
			// touches the DPI.
			var value = ToPoints();

			switch (targetUnit)
			{
				case Unit.Pixels:
					// Pixels depend on the current system DPI, so a pixel value is only comparable
					// with one made at the same DPI. At 96 DPI, 72 points become 96 pixels.
					value = (value / PointsPerInch) * DpiProvider.Instance.SystemDpi;
					break;

				case Unit.Centimeters:
					value = (value * CentimetersPerInch) / PointsPerInch;
					break;

			    case Unit.Millimeters:
			        // Example: 72 points give 2.54 cm, which is 25.4 mm.
			        value = ((value * CentimetersPerInch) / PointsPerInch) * MillimetersPerCentimeter;
			        break;

				case Unit.Inches:
					value = value / PointsPerInch;
					break;

				case Unit.Twips:
					// Example: 72 points become 1440 twips.
					value = value * TwipsPerPoint;
					break;

                case Unit.Points:
                    return new Measure(value, targetUnit);

                default:
				    // Reached only for a Unit value that has no case above.
				    throw new NotImplementedException(SR.InvalidMeasureUnitErrorMsg(targetUnit));
			}

			return new Measure(value, targetUnit);
		}

		/// <summary>
		/// Returns a new Measure struct whose measurement is greater than this instance's
		/// measurement by the specified number of pixels.
		/// </summary>
		/// <param name="delta">The amount by which to increase the measurement, specified in pixels.</param>
		internal Measure IncreaseBy(double delta)
		{
			// The result is always in pixels, whatever the original unit, because delta is a pixel
			// amount.
			return new Measure(this.InPixels + delta, Unit.Pixels);
		}

		/// <summary>
		/// Rounds this instance's value to the specified number of decimal places.
		/// </summary>
		internal Measure RoundTo(int decimalPlaces)
		{
			// Rounding happens in the measure's own unit, so 2.546cm rounded to 2 places becomes
			// 2.55cm.
			return new Measure(Math.Round(_value, decimalPlaces), _unit);
		}

        private double ToPoints()
        {
            switch (_unit)
            {
                case Unit.Pixels:
                    // Example: at 96 DPI, 96 pixels become 72 points.
                    return _value * PointsPerInch / DpiProvider.Instance.SystemDpi;

                case Unit.Points:
	                return _value;

                case Unit.Centimeters:
                    return _value / CentimetersPerInch * PointsPerInch;

                case Unit.Millimeters:
                    // Example: 25.4 mm becomes 72 points.
                    return _value / CentimetersPerInch * PointsPerInch / MillimetersPerCentimeter;

                case Unit.Inches:
                    return _value * PointsPerInch;

                case Unit.Twips:
                    return _value / TwipsPerPoint;

                default:
                    throw new NotImplementedException(SR.InvalidMeasureUnitErrorMsg(_unit));
            }
        }
    }

    /// <summary>
    /// Provides a data type ensuring that data of a specific type is valid.
    /// </summary>
    internal class MeasureDataType : DataPrimitiveType<Measure>
    {
        /// <summary>
        /// Instance for non-nullable type with default initial value.
        /// </summary>
        internal static readonly MeasureDataType Instance = new MeasureDataType();

        /// <summary>
        /// Initializes the data type instance with default value.
        /// </summary>
        internal MeasureDataType()
        {
        }

        /// <summary>
        /// Initializes the data type instance with explicit default value.
        /// </summary>
        internal MeasureDataType(Measure defaultValue)
            : base(defaultValue)
        {

        }

        /// <summary>
        /// Convert from string representation to binary representation.
        /// </summary>
        /// <returns>The converted value.</returns>
        protected override Measure ValueFromString( string str )
        {
            DataContract.NotNull(str, "str");

            // Parsing follows the Measure string constructor, so stored text must use an accepted
            // unit.
            return new Measure(str);
        }

        /// <summary>
        /// Convert from binary representation to string representation.
        /// </summary>
        /// <returns>The converted value.</returns>
        protected override string ValueToString( Measure value )
        {
            // Writes the invariant form, which the string constructor reads back.
            return value.ToString();
        } 
    }
}

#pragma warning restore 1591

/*
 * Validates that a Measure is strictly larger than one pixel; the static method holds the logic,
 * and the interface method forwards to it and ignores the report.
 */
namespace Synetors.Reports
{
	#region Using Directives

	using System;
	using System.ComponentModel.Composition;
	using System.Diagnostics.CodeAnalysis;

	#endregion // Using Directives

	internal class GreaterThanOneMeasureValidator : IModelPropertyValidator
	{
		#region Methods

		#region Static

		[SuppressMessage( "Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "2#", Justification = "It's necessary" )]
		public static bool Validate( string propertyName, object value, out string errorMessage )
		{
			var measure = ( Measure ) value;
			errorMessage = String.Empty;

			// NaN is caught first because it would fail the pixel comparison and get the wrong
			// message.
			if ( Double.IsNaN( measure.Value ) )
			{
				errorMessage = SR.MeasureIsNanErrorMsg( propertyName );
				return false;
			}

			// The comparison is made in pixels, so the unit matters only for the message; exactly
			// one pixel fails.
			if ( measure.InPixels > 1.0 )
				return true;

			Measure onePixel = new Measure( 1, Unit.Pixels );

			if ( measure.Unit == Unit.Pixels )

				errorMessage = SR.MeasureIsNotGreaterThanErrorMsg( propertyName, onePixel );

			else
			{
				// For other units the message also shows one pixel in the value's unit, trimmed to
				// four decimals, so a converted 0.123456 prints as 0.1235 followed by the unit
				// string.
				string valueString = string.Format( System.Globalization.CultureInfo.CurrentCulture,
					"{0:0.####}{1}", onePixel.ConvertTo( measure.Unit ).Value, measure.Unit.GetStringValue() );

				errorMessage = SR.MeasureIsNotGreaterThanErrorMsg( propertyName, onePixel + " (" + valueString + ")" );
			}

			return false;
		}

		#endregion // Static

		#region IModelPropertyValidator Interface

		public bool Validate( string propertyName, object value, Report report, out string errorMessage )
		{
			return Validate( propertyName, value, out errorMessage );
		}

		#endregion // IModelPropertyValidator Interface

		#endregion // Methods
	}
}

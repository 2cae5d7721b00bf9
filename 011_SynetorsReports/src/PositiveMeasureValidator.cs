/*
 * Requires a Measure strictly greater than zero; the static method does the check so it can run
 * without a report, and the interface method forwards to it.
 */
namespace Synetors.Reports
{
	#region Using Directives

	using System;
	using System.ComponentModel.Composition;
	using System.Diagnostics.CodeAnalysis;

	#endregion // Using Directives

	internal class PositiveMeasureValidator : IModelPropertyValidator
	{
		#region Methods

		#region Static

		[SuppressMessage( "Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "2#", Justification = "It's necessary" )]
		public static bool Validate( string propertyName, object value, out string errorMessage )
		{
			var measure = ( Measure ) value;
			errorMessage = String.Empty;

			// NaN is tested first since it fails the > 0.0 test and would get the wrong message.
			if ( Double.IsNaN( measure.Value ) )
			{
				errorMessage = SR.MeasureIsNanErrorMsg( propertyName );
				return false;
			}

			// Zero fails here, which is where this differs from the not-negative validator.
			if ( measure.Value > 0.0 )
				return true;

			errorMessage = SR.MeasureIsNotPositiveErrorMsg( propertyName );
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

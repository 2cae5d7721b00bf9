/*
 * Accepts a Measure whose value is zero or more, with separate messages for NaN and for negative
 * values.
 */
namespace Synetors.Reports
{
	#region Using Directives

	using System;
	using System.ComponentModel.Composition;

	#endregion // Using Directives

	internal class NotNegativeMeasureValidator : IModelPropertyValidator
	{
		#region IModelPropertyValidator Interface

		public bool Validate( string propertyName, object value, Report report, out string errorMessage )
		{
			var measure = ( Measure ) value;
			errorMessage = String.Empty;

			// Checked first because NaN >= 0.0 is false and would otherwise get the negative
			// message.
			if ( Double.IsNaN( measure.Value ) )
			{
				errorMessage = SR.MeasureIsNanErrorMsg( propertyName );
				return false;
			}

			if ( measure.Value >= 0.0 )
				return true;

			errorMessage = SR.MeasureIsNegativeErrorMsg( propertyName );
			return false;
		}

		#endregion // IModelPropertyValidator Interface
	}
}

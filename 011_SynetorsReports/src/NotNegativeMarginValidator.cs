/*
 * Rejects a Margin that has any negative side, while sides of zero pass.
 */
namespace Synetors.Reports
{
	#region Using Directives

	using System;

	#endregion // Using Directives

	internal class NotNegativeMarginValidator : IModelPropertyValidator
	{
		#region IModelPropertyValidator Interface

		public bool Validate( string propertyName, object value, Report report, out string errorMessage )
		{
			errorMessage = String.Empty;

			var margin = value as Margin;
			// Values that are not a Margin, null included, pass with an empty message.
			if ( margin == null )
				return true;

			// Compares the raw Value rather than pixels, so the unit does not affect the sign
			// test.
			if ( margin.Top.Value < 0.0 || margin.Left.Value < 0.0 || margin.Bottom.Value < 0.0 || margin.Right.Value < 0.0 )
			{
				errorMessage = SR.MarginIsNegativeErrorMsg;
				return false;
			}

			return true;
		}

		#endregion // IModelPropertyValidator Interface
	}
}

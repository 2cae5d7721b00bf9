/*
 * Accepts a Thickness only when all four sides are zero or more; a NaN on any side gets its own
 * message and is checked before the sign test.
 */
namespace Synetors.Reports
{
	#region Using Directives

	using System;
	using System.ComponentModel.Composition;

	#endregion // Using Directives

	internal class NotNegativeThicknessValidator : IModelPropertyValidator
	{
		#region IModelPropertyValidator Interface

		public bool Validate( string propertyName, object value, Report report, out string errorMessage )
		{
			var thickness = ( Thickness ) value;
			errorMessage = String.Empty;

			if ( Double.IsNaN( thickness.Top.Value ) || Double.IsNaN( thickness.Left.Value ) || Double.IsNaN( thickness.Bottom.Value ) || Double.IsNaN( thickness.Right.Value ) )
			{
				errorMessage = SR.ThicknessIsNanErrorMsg( propertyName );
				return false;
			}

			// A single negative side, such as Left at -1 with the others at 0, fails the whole
			// thickness.
			if ( thickness.Top.Value >= 0.0 && thickness.Left.Value >= 0.0 && thickness.Bottom.Value >= 0.0 && thickness.Right.Value >= 0.0 )
				return true;

			errorMessage = SR.ThicknessIsNegativeErrorMsg( propertyName );
			return false;
		}

		#endregion // IModelPropertyValidator Interface
	}
}

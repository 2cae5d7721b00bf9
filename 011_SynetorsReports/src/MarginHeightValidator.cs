/*
 * Checks that the top and bottom margins fit the page height. It starts from the report's current
 * margins, swaps in the proposed value for the property being changed, and compares their sum in
 * pixels.
 */
namespace Synetors.Reports
{
	#region Using Directives

	using System;

	#endregion // Using Directives

	internal class MarginHeightValidator : IModelPropertyValidator
	{
		#region IModelPropertyValidator Interface

		public bool Validate( string propertyName, object value, Report report, out string errorMessage )
		{
			errorMessage = String.Empty;

			if ( report == null )
			{
				errorMessage = SR.ReportNotFoundErrorMsg;
				return false;
			}

			Measure top = report.PageSettings.Margin.Top;
			Measure bottom = report.PageSettings.Margin.Bottom;

			if ( propertyName == "Top" )

				top = ( Measure ) value;

			else if ( propertyName == "Bottom" )

				bottom = ( Measure ) value;

			else if ( propertyName == "Margin" )
			{
				var margin = value as Margin;
				if ( margin != null )
				{
					top = margin.Top;
					bottom = margin.Bottom;
				}
			}

			// In landscape the paper's width is the vertical extent.
			Measure paperHeight = report.PageSettings.Landscape
				? report.PageSettings.PaperSize.Width
				: report.PageSettings.PaperSize.Height;

			// For example, top 50px plus bottom 60px on a 100px page fails; a sum equal to the
			// height passes.
			if ( top.InPixels + bottom.InPixels > paperHeight.InPixels )
			{
				errorMessage = SR.MarginIsTooHighErrorMsg;
				return false;
			}

			return true;
		}

		#endregion // IModelPropertyValidator Interface
	}
}

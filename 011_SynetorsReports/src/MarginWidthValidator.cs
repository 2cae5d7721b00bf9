/*
 * Checks that the left and right margins fit the page width, merging the proposed value into the
 * report's current margins before comparing their sum in pixels.
 */
namespace Synetors.Reports
{
	#region Using Directives

	using System;
	using System.ComponentModel.Composition;

	#endregion // Using Directives

	internal class MarginWidthValidator : IModelPropertyValidator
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

			Measure left = report.PageSettings.Margin.Left;
			Measure right = report.PageSettings.Margin.Right;

			// Any other property name, or a "Margin" value that is not a Margin, leaves the
			// current margins in place.
			if ( propertyName == "Left" )

				left = ( Measure ) value;

			else if ( propertyName == "Right" )

				right = ( Measure ) value;

			else if ( propertyName == "Margin" )
			{
				var margin = value as Margin;
				if ( margin != null )
				{
					left = margin.Left;
					right = margin.Right;
				}
			}

			// Landscape swaps the paper dimensions, so the paper's height becomes the horizontal
			// extent.
			Measure paperWidth = report.PageSettings.Landscape
				? report.PageSettings.PaperSize.Height
				: report.PageSettings.PaperSize.Width;

			if ( left.InPixels + right.InPixels > paperWidth.InPixels )
			{
				errorMessage = SR.MarginIsTooWideErrorMsg;
				return false;
			}

			return true;
		}

		#endregion // IModelPropertyValidator Interface
	}
}

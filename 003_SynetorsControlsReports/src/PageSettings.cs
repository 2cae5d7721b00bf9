using Synetors.Reports;
using Synetors.Reports.Client;

namespace Synetors.Controls.Reports
{
	/// <summary>
	/// Page settings for the paged representation of the report data.
	/// </summary>
	public sealed class PageSettings
	{
		/// <summary>
		/// Initializes an instance of the PageSettings class.
		/// </summary>
		/// <param name="paperSize">PaperSize information.</param>
		/// <param name="pageOrientation">Orientation of the current page.</param>
		/// <param name="marginSettings">Margins settings.</param>
		public PageSettings(PaperSize paperSize, PageOrientation pageOrientation, MarginSettings marginSettings)
		{
			// The notnull check on orientation only rules out null if PageOrientation is a
			// reference type; for an enum it never fails.
			DataContract.NotNull(paperSize, "paperSize");
			DataContract.NotNull(pageOrientation, "pageOrientation");
			DataContract.NotNull(marginSettings, "marginSettings");
			PaperSize = paperSize;
			PageOrientation = pageOrientation;
			MarginSettings = marginSettings;
		}


		/// <summary>
		/// Constructor used during (de)serialization.
		/// </summary>
		internal PageSettings()
		{

		}

		/// <summary>
		/// Gets/sets the orientation of the current page.
		/// </summary>
		public PageOrientation PageOrientation { get; set; }

		/// <summary>
		/// Gets/sets the paper size.
		/// </summary>
		public PaperSize PaperSize { get; set; }

		/// <summary>
		/// Gets/sets the margins settings.
		/// </summary>
		public MarginSettings MarginSettings { get; set; }


		internal PageSettingsData ToPageSettingsData()
		{
			var settings = new PageSettingsData();
			// The internal constructor leaves PaperSize and MarginSettings null, so each block is
			// skipped and the data keeps its defaults.
			if (PaperSize != null)
			{
				// Sizes are sent in pixels, while margins also send their original unit so the
				// receiver can show them as the user entered them.
				settings.Height = PaperSize.Height.InPixels;
				settings.Width = PaperSize.Width.InPixels;
				settings.PaperName = PaperSize.Name;
			}
			if (MarginSettings != null)
			{
				settings.LeftMargin = MarginSettings.LeftMargin.InPixels;
				settings.LeftMarginUnit = MarginSettings.LeftMargin.Unit;
				settings.TopMargin = MarginSettings.TopMargin.InPixels;
				settings.TopMarginUnit = MarginSettings.TopMargin.Unit;
				settings.RightMargin = MarginSettings.RightMargin.InPixels;
				settings.RightMarginUnit = MarginSettings.RightMargin.Unit;
				settings.BottomMargin = MarginSettings.BottomMargin.InPixels;
				settings.BottomMarginUnit = MarginSettings.BottomMargin.Unit;
				settings.IsMirrored = MarginSettings.Mirrored;
			}
			// Any orientation other than Landscape is sent as portrait.
			settings.IsLandscape = PageOrientation == PageOrientation.Landscape;
			return settings;
		}
	}
}

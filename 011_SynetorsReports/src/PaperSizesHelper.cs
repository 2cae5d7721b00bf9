using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;

namespace Synetors.Reports
{
	/// <summary>
	/// Helper class which contains predefined page sizes.
	/// </summary>
	internal static class PaperSizesHelper
	{
		/// <summary>
		/// The maximum allowed width of a page in inches.
		/// </summary>
		public const double MaxPaperWidthInches = 100;

		/// <summary>
		/// The minimum allowed width of a page in inches.
		/// </summary>
		public const double MinPaperWidthInches = 2;

		/// <summary>
		/// The maximum allowed height of a page in inches.
		/// </summary>
		public const double MaxPaperHeightInches = 100;

		/// <summary>
		/// The minimum allowed height of a page in inches.
		/// </summary>
		public const double MinPaperHeightInches = 2;

		/// <summary>
		/// Letter and A4 are kept in fields so that DefaultPaperSize returns the same instances
		/// that appear in PaperSizes.
		/// </summary>
		private static PaperSize _letter = new PaperSize { Width = new Measure(8.5, Unit.Inches), Height = new Measure(11.0, Unit.Inches), Name = SR.PaperSizeNameLetter };
		
		private static PaperSize _a4 = new PaperSize { Width = new Measure(8.27, Unit.Inches), Height = new Measure(11.69, Unit.Inches), Name = SR.PaperSizeNameA4 };

		private static ReadOnlyCollection<PaperSize> _paperSizes = null;

		/// <summary>
		/// Available paper sizes.
		/// </summary>
		public static ReadOnlyCollection<PaperSize> PaperSizes
		{
			get
			{
				if (_paperSizes == null)
				{
					// The list is built lazily on first access without a lock, so two threads may
					// each build it, and the last one written wins.
					_paperSizes = new List<PaperSize> {
						_letter,
						new PaperSize { Width = new Measure(8.5, Unit.Inches), Height = new Measure(14.0, Unit.Inches), Name = SR.PaperSizeNameLegal },
						new PaperSize { Width = new Measure(5.5, Unit.Inches), Height = new Measure(8.5, Unit.Inches), Name = SR.PaperSizeNameStatement },
						new PaperSize { Width = new Measure(7.25, Unit.Inches), Height = new Measure(10.5, Unit.Inches), Name = SR.PaperSizeNameExecutive },
						new PaperSize { Width = new Measure(11.69, Unit.Inches), Height = new Measure(16.54, Unit.Inches), Name = SR.PaperSizeNameA3 },
						_a4,
						new PaperSize { Width = new Measure(5.83, Unit.Inches), Height = new Measure(8.27, Unit.Inches), Name = SR.PaperSizeNameA5 },
						new PaperSize { Width = new Measure(10.12, Unit.Inches), Height = new Measure(14.33, Unit.Inches), Name = SR.PaperSizeNameB4JIS },
						new PaperSize { Width = new Measure(7.17, Unit.Inches), Height = new Measure(10.12, Unit.Inches), Name = SR.PaperSizeNameB5JIS },
						new PaperSize { Width = new Measure(4.12, Unit.Inches), Height = new Measure(9.50, Unit.Inches), Name = SR.PaperSizeNameEnvelope10 },
						new PaperSize { Width = new Measure(4.33, Unit.Inches), Height = new Measure(8.66, Unit.Inches), Name = SR.PaperSizeNameEnvelopeDL },
						new PaperSize { Width = new Measure(6.38, Unit.Inches), Height = new Measure(9.02, Unit.Inches), Name = SR.PaperSizeNameEnvelopeC5 },
						new PaperSize { Width = new Measure(6.93, Unit.Inches), Height = new Measure(9.84, Unit.Inches), Name = SR.PaperSizeNameEnvelopeB5 },
						new PaperSize { Width = new Measure(3.88, Unit.Inches), Height = new Measure(7.50, Unit.Inches), Name = SR.PaperSizeNameEnvelopeMonarch },
						new PaperSize { Width = new Measure(5.83, Unit.Inches), Height = new Measure(7.87, Unit.Inches), Name = SR.PaperSizeNameDoubleJapanPostcardRotated },
						new PaperSize { Width = new Measure(7.75, Unit.Inches), Height = new Measure(10.75, Unit.Inches), Name = SR.PaperSizeName16K },
						new PaperSize { Width = new Measure(8.5, Unit.Inches), Height = new Measure(12.98, Unit.Inches), Name = SR.PaperSizeNameExecutiveJIS },
						new PaperSize { Width = new Measure(8.5, Unit.Inches), Height = new Measure(13.0, Unit.Inches), Name = SR.PaperSizeName85x13 },
						new PaperSize { Width = new Measure(10.75, Unit.Inches), Height = new Measure(15.5, Unit.Inches), Name = SR.PaperSizeName8K },
						new PaperSize { Width = new Measure(12.0, Unit.Inches), Height = new Measure(18.0, Unit.Inches), Name = SR.PaperSizeName12x18 },
					}.AsReadOnly();
				}
				return _paperSizes;
			}
		}

		/// <summary>
		/// Determines the default paper size based on locale.
		/// </summary>
		public static PaperSize DefaultPaperSize
		{
			get
			{
				// Only the exact "en-US" culture name gets Letter; every other culture, including
				// other English ones, gets A4.
				if (CultureInfo.CurrentCulture.Name == "en-US")
				{
					return _letter;
				}
				else
				{
					return _a4;
				}
			}
		}

		/// <summary>
		/// Gets <see cref="PaperSize"/> instance with name representing the paper size.
		/// </summary>
		/// <param name="paperSize">Paper size instance.</param>
		/// <returns>Returns paper size with name.</returns>
		public static PaperSize GetPaperSize(PaperSize paperSize)
		{
			// The match uses EqualsTolerance, so a size that is close to a named entry, such as
			// 8.27 by 11.69, takes that entry's name.
			PaperSize result = PaperSizes.Where(p => p.EqualsTolerance(paperSize)).FirstOrDefault();
			// A size that matches no entry is returned unchanged as the same instance, without a
			// name.
			if (result == null) return paperSize;
			// A clone is returned so that callers cannot modify the shared entries in PaperSizes.
			return result.Clone();
		}
	}
}

using System;
using Synetors.Reports;

namespace Synetors.Controls.Reports
{
	/// <summary>
	/// Object that specifies the size of the paper for the paged representation of the data.
	/// </summary>
	public sealed class PaperSize
	{
		/// <summary>
		/// Initializes an instance of the PaperSize class with the specified width and height.
		/// </summary>
		/// <param name="width">Width measure.</param>
		/// <param name="height">Height measure</param>
		public PaperSize(Measure width, Measure height)
		{
			Width = width;
			Height = height;
			// Public callers always get the localized custom name, even when the dimensions match
			// a named paper; only the internal overload carries a real name.
			Name = SR.CustomPaperSize;
		}

		internal PaperSize(string name, Measure width, Measure height)
		{
			Name = name;
			Width = width;
			Height = height;
		}

		/// <summary>
		/// Gets the name of the paper.
		/// </summary>
		public string Name { get; private set; }

		/// <summary>
		/// Gets the height of the paper.
		/// </summary>
		public Measure Height { get; private set; }

		/// <summary>
		/// Gets the width of the paper.
		/// </summary>
		public Measure Width { get; private set; }


		/// <summary>
		/// Find paper size by it's dimensions.
		/// </summary>
		/// <remarks>Even if there is no named paper of the specified dimesions null is not returend, since
		/// client defined paper sizes are supported.</remarks>
		/// <param name="width">Width in pixels.</param>
		/// <param name="height">Height in pixels.</param>
		/// <returns>PaperSize instance that represents the paper with the specified dimensions.</returns>
		internal static PaperSize GetPaperSizeByDimensions(double width, double height)
		{
			// The lookup works in pixels, so callers must pass pixel values, not the caller's
			// display unit.
			var sizeToFind = new Synetors.Reports.PaperSize { Width = new Measure(width, Unit.Pixel), Height = new Measure(height, Unit.Pixel) };
			Synetors.Reports.PaperSize sizeFound = PaperSizesHelper.GetPaperSize(sizeToFind);
			// An unnamed match is treated as a client-defined size and falls back to the
			// custom-name constructor, so the result is never null here.
			if (!string.IsNullOrEmpty(sizeFound.Name))
			{
				return new PaperSize(sizeFound.Name, sizeFound.Width, sizeFound.Height);
			}
			return new PaperSize(sizeFound.Width, sizeFound.Height);
		}


		/// <summary>
		/// Converts width and height measures to the specified unit.
		/// </summary>
		/// <param name="unit">Unit.</param>
		internal void ConvertMeasuresTo(Unit unit)
		{
			// Replaces both measures in place, so any later InPixels or RoundTo call works on the
			// converted values.
			Width = Width.ConvertTo(unit);
			Height = Height.ConvertTo(unit);
		}

		/// <summary>
		/// Rounds measure's value to the specified number of decimal places.
		/// </summary>
		/// <param name="decimalPlaces">Decimals places.</param>
		internal void RoundMeasuresTo(int decimalPlaces)
		{
			// Rounding after conversion keeps the decimals meaningful in the target unit; rounding
			// first would lose precision when converting.
			Width = Width.RoundTo(decimalPlaces);
			Height = Height.RoundTo(decimalPlaces);
		}
	}
}

using System.Diagnostics.CodeAnalysis;

using Synetors.Reports;

namespace Synetors.Controls.Reports
{
    /// <summary>
    /// Defines page margins.
    /// </summary>
    public sealed class MarginSettings
    {
        /// <summary>
        /// Gets or sets left margin value.
        /// </summary>
        public Measure LeftMargin { get; set; }

        /// <summary>
        /// Gets or sets top margin value.
        /// </summary>
        public Measure TopMargin { get; set; }

        /// <summary>
        /// Gets or sets right margin value.
        /// </summary>
        public Measure RightMargin { get; set; }

        /// <summary>
        /// Gets or sets bottom margin value.
        /// </summary>
        public Measure BottomMargin { get; set; }

        /// <summary>
        /// Gets or sets true to mirror the margins.
        /// </summary>
        public bool Mirrored { get; set; }

        /// <summary>
        /// Each margin is replaced by the result of ConvertTo. Mirrored is left unchanged.
        /// </summary>
        internal void ConvertMeasuresTo(Unit unit)
        {
            this.LeftMargin = this.LeftMargin.ConvertTo(unit);
            this.TopMargin = this.TopMargin.ConvertTo(unit);
            this.RightMargin = this.RightMargin.ConvertTo(unit);
            this.BottomMargin = this.BottomMargin.ConvertTo(unit);
        }

        /// <summary>
        /// Each margin is replaced by its rounded value, for example to 2 decimal places.
        /// </summary>
        internal void RoundMeasuresTo(int decimalPlaces)
        {
            this.LeftMargin = this.LeftMargin.RoundTo(decimalPlaces);
            this.TopMargin = this.TopMargin.RoundTo(decimalPlaces);
            this.RightMargin = this.RightMargin.RoundTo(decimalPlaces);
            this.BottomMargin = this.BottomMargin.RoundTo(decimalPlaces);
        }
    }
}

/*
 * Holds the measures of one section instance, or in the accumulated copy their running totals:
 * item counts, progress lines, overlapped and safe heights, and split items' rectangles keyed by
 * definition item.
 */
using System.Collections.Generic;
using System.Windows;

namespace Synetors.Reports.Engine.Measuring
{
    class DisplacementProgressInfo
    {
        public int ItemCount { get; set; }
        public int FinishedItemCount { get; set; }
        public int ContinuationItemCount { get; set; }
        public int SplittedItemCount { get; set; }
        public double LastDefinitionProgressLine { get; set; }
        public double LastInstanceProgressLine { get; set; }
        public double OverlappedHeight { get; set; }
        public double SafeHeight { get; set; }
        public IDictionary<ReportItem, Rect> SplittedItems { get; set; }

        /// <summary>
        /// Instance progress adds up across steps, while the definition line simply takes the
        /// step's value.
        /// </summary>
        public void Accumulate(DisplacementProgressInfo step)
        {
            this.LastDefinitionProgressLine = step.LastDefinitionProgressLine;
            this.LastInstanceProgressLine += step.LastInstanceProgressLine;
        }
    }
}

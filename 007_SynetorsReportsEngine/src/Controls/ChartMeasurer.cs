/*
 * Gives charts a measurer that fits the common measuring interface but never resizes or moves
 * them, so a chart keeps the size it was given when it was placed.
 */
using Synetors.Reports.Instance;
using Synetors.Reports.Engine.Measuring;

namespace Synetors.Reports.Engine.Controls
{
    internal class ChartMeasurer : IControlMeasurer
    {
        #region Constructor

        public ChartMeasurer(Synetors.Reports.Instance.Chart chart, ITextMeasurer textMeasurer)
        {
            // Null arguments are rejected when the measurer is built, before any measuring call.
            DataContract.NotNull(chart, "chart");
            DataContract.NotNull(textMeasurer, "textMeasurer");
        }

        #endregion

        #region IControlMeasurer members

        /// <summary>
        /// Charts are not measured
        /// </summary>
        /// <returns>Always false, no location is corrected</returns>
        public bool MeasureAndRelayout()
        {
            // A false result leaves a caller's combined flag unchanged, so a chart never triggers
            // relayout.
            return false;
        }

        #endregion
    }
}

/*
 * Gives horizontal lines a measurer that fits the common measuring interface but never resizes or
 * moves them, so the line keeps the width and thickness it was placed with.
 */
using Synetors.Reports.Instance;
using Synetors.Reports.Engine.Measuring;

namespace Synetors.Reports.Engine.Controls
{
    internal class HorizontalLineMeasurer : IControlMeasurer
    {
        #region Constructor

        public HorizontalLineMeasurer(Synetors.Reports.Instance.HorizontalLine hline, ITextMeasurer textMeasurer)
        {
            // A null line or text measurer is rejected when the measurer is built.
            DataContract.NotNull(hline, "hline");
            DataContract.NotNull(textMeasurer, "textMeasurer");
        }

        #endregion

        #region IControlMeasurer members

        /// <summary>
        /// Horizontal lines are not measured
        /// </summary>
        /// <returns>Always false, no location is corrected</returns>
        public bool MeasureAndRelayout()
        {
            // A false result leaves a caller's combined relayout flag unchanged.
            return false;
        }

        #endregion
    }
}

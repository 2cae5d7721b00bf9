/*
 * Gives images a measurer that fits the common measuring interface but never resizes or moves
 * them, so an image keeps the size it was placed with.
 */
using Synetors.Reports.Instance;
using Synetors.Reports.Engine.Measuring;

namespace Synetors.Reports.Engine.Controls
{
    internal class ImageMeasurer : IControlMeasurer
    {
        #region Constructor

        public ImageMeasurer(Synetors.Reports.Instance.Image image, ITextMeasurer textMeasurer)
        {
            // A null image or text measurer is rejected when the measurer is built.
            DataContract.NotNull(image, "image");
            DataContract.NotNull(textMeasurer, "textMeasurer");
        }

        #endregion

        #region IControlMeasurer members

        /// <summary>
        /// Images are not measured
        /// </summary>
        /// <returns>Always false, no location is corrected</returns>
        public bool MeasureAndRelayout()
        {
            // A false result never triggers relayout in a calling measurer.
            return false;
        }

        #endregion
    }
}

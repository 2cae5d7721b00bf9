/*
 * Re-measures the growable contents of a section and then corrects item positions and the
 * section's own height. MeasureAndRelayout walks the items in order and lets the factory choose a
 * measurer for each table or can-grow label. After each item, measured or not, it asks the
 * displacement manager to adjust that item's top. Once all items are done, it adjusts the
 * container height. The displacement manager carries the state between these calls: one created
 * here is first registered with the section, while a supplied one is used as it stands.
 */
using Synetors.Reports.Engine.Measuring;

namespace Synetors.Reports.Engine.Controls
{
    using Synetors.Reports.Instance;
    internal class SectionMeasurer : IControlMeasurer 
    {
        #region Fields

        private readonly Synetors.Reports.Instance.Section _section;
        private readonly ITextMeasurer _measurer;

        /// <summary>
        /// Receives every item through AdjustControlTop, then one AdjustContainerHeight call,
        /// within each measuring pass.
        /// </summary>
        private readonly Measuring.DisplacementManagerForMeasuring _displacementManager;

        #endregion

        #region Constructor

        public SectionMeasurer(Synetors.Reports.Instance.Section section, ITextMeasurer textMeasurer)
        {
            _section = section;
            _measurer = textMeasurer;
            _displacementManager = new Measuring.DisplacementManagerForMeasuring();
            _displacementManager.NotifyNewInstanceToMeasure(_section);
        }

        /// <summary>
        /// The section is not registered here; the supplied manager is used as it stands.
        /// </summary>
        public SectionMeasurer(Synetors.Reports.Instance.Section section, ITextMeasurer textMeasurer, Measuring.DisplacementManagerForMeasuring displacementManager)
        {
            _section = section;
            _measurer = textMeasurer;
            _displacementManager = displacementManager;
        }

        #endregion

        #region IControlMeasurer members

        /// <summary>
        /// Measures all measurable child elements of the section
        /// </summary>
        /// <returns>True if some location have been corrected</returns>
        public bool MeasureAndRelayout()
        {
            bool required = false;

            // we avoid to call again "measure" if the section is a 'content section' and doesn't need
            // to be splitted, it avoids incorrect heights.
            if (_section.MeasuringRequired || this._section.SplittedItem || this._section.Continuation)
            {
                foreach (Synetors.Reports.Instance.ReportItem reportItem in _section.Items)
                {
                    if (RequiresMeasuring(reportItem))
                    {
                        IControlMeasurer controlMeasurer = Measuring.ControlMeasuringFactory.GetControlMeasurer(reportItem, _measurer);
                        // The OR keeps the flag true once any child reports a change, while every
                        // child is still measured.
                        required |= controlMeasurer.MeasureAndRelayout();
                    }
                    // Runs for every item, in item order, including items that were not measured.
                    this._displacementManager.AdjustControlTop(reportItem);
                }
                this._displacementManager.AdjustContainerHeight();
            }
            return required;
        }

        private static bool RequiresMeasuring(Synetors.Reports.Instance.ReportItem item)
        {
            Synetors.Reports.Instance.Table table = item as Synetors.Reports.Instance.Table;
            if (table != null)
                return true;

            Synetors.Reports.Instance.Label label = item as Synetors.Reports.Instance.Label;
            // A label that cannot grow keeps its fixed height, so only tables and growable labels
            // are measured.
            return label != null && label.RelatedLabel.CanGrow;
        }

        #endregion
    }
}

/*
 * Measures each field of a table record, then grows the record and its single-row fields to match
 * the tallest single-row field that changed. Each field is passed through the factory's field
 * measurer. Fields that span several rows count toward maxHeight but not toward the record's own
 * height, because TableMeasurer later spreads their excess over the records they span. The parent
 * table's grid line thickness is added to field heights to get row heights; it is zero when the
 * parent is not a Table. maxHeight ends as the largest value among the record height and each
 * field height plus grid thickness.
 */
using System;
using System.Linq;
using Synetors.Reports.Engine.Measuring;

namespace Synetors.Reports.Engine.Controls
{
    using Synetors.Reports.Instance;
    internal class TableRecordMeasurer : IControlMeasurer
    {
        #region Fields

        private readonly TableRecord _record;
        private readonly Synetors.Reports.Instance.Table _table;
        private readonly ITextMeasurer _measurer;
        private readonly double _gridLinesThickness;

        #endregion

        #region Constructor

        public TableRecordMeasurer(TableRecord record, ITextMeasurer textMeasurer)
        {
            _record = record;
            _table = _record.Parent as Synetors.Reports.Instance.Table;
            _measurer = textMeasurer;
            // A record whose parent is not a Table gets no grid line allowance.
            _gridLinesThickness = _table != null ? _table.GridLinesThickness.InPixels : 0;
        } 

        #endregion

        #region IControlMeasurer members

        /// <summary>
        /// Recursively measures all measurable elements in a TableRecord
        /// </summary>
        /// <returns>True if heights of elements have been corrected</returns>
        public bool MeasureAndRelayout()
        {
            //Initialize
            bool heightCorrected = false;
            double maxHeightRowSpan1 = 0;
            // copy that is used at the end to assign the maximum height found to iss parent upwards.
            double localheight = _record.HeightInPx;

            foreach (TableRecordField field in _record.Fields)
            {
                int rowSpan = Cell.GetRowSpan(field.Item.RelatedReportItem);

                IControlMeasurer controlMeasurer = Measuring.ControlMeasuringFactory.GetControlMeasurer(field, _measurer);
                if (controlMeasurer.MeasureAndRelayout())
                {
                    heightCorrected = true;
                    if (rowSpan == 1)
                    {
                        // Only fields that changed and span one row set the new record height;
                        // fields grown to 30 and 42 give 42.
                        maxHeightRowSpan1 = Math.Max(maxHeightRowSpan1, field.HeightInPx);
                    }
                }
                // Every field counts here, spanning or not, so maxHeight can exceed HeightInPx;
                // with grid 1 and a field of 50, localheight is at least 51.
                localheight = Math.Max(localheight, field.HeightInPx + this._gridLinesThickness);
            }

            // Originally, if heightCorrected is false, the following code isn't executed, and record.HeightInPx should have the right value
           
            if (heightCorrected && _record.HeightInPx < maxHeightRowSpan1 + _gridLinesThickness)
            {
                // With maxHeightRowSpan1 of 42 and grid 1, a record of 30 becomes 43, and shorter
                // single-row fields and their items are stretched to 42.
                _record.HeightInPx = maxHeightRowSpan1 + _gridLinesThickness;
                foreach (var reportItem in _record.Fields.Where(f => Cell.GetRowSpan(f.Item.RelatedReportItem) == 1))
                {
                    if (reportItem.HeightInPx < maxHeightRowSpan1)
                    {
                        reportItem.Item.HeightInPx = reportItem.HeightInPx = maxHeightRowSpan1;
                    }
                    localheight = Math.Max(localheight, reportItem.HeightInPx + this._gridLinesThickness);
                }
            }
            // TableMeasurer reads this value to carry height differences from one record to the
            // next.
            _record.maxHeight = localheight;
            return heightCorrected;
        }
        
        #endregion
    }
}

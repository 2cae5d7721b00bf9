using System;
using System.Linq;
using Synetors.Reports.Engine.Measuring;

namespace Synetors.Reports.Engine.Controls
{
    using Synetors.Reports.Instance;
    /// <summary>
    /// Measures a table's records, distributes growth of cells spanning rows, then restacks records
    /// and resizes the table.
    /// </summary>
    internal class TableMeasurer : IControlMeasurer
    {
        #region Fields

        private readonly Synetors.Reports.Instance.Table _table;
        private readonly ITextMeasurer _measurer;

        private readonly double _gridLinesThickness;
        private readonly double _halfGridLinesThickness;

        #endregion

        #region Constructor

        public TableMeasurer(Synetors.Reports.Instance.Table table, ITextMeasurer textMeasurer)
        {
            _table = table;
            _measurer = textMeasurer;
            _gridLinesThickness = _table.GridLinesThickness.InPixels;
            // Half of each grid line lies inside the table edge, so half is added at top and
            // bottom.
            _halfGridLinesThickness = _gridLinesThickness / 2;
        }

        #endregion

        #region IControlMeasurer members

        /// <summary>
        /// Recursively measures all measurable elements in table
        /// </summary>
        /// <returns>True if locations of elements have been corrected</returns>
        public bool MeasureAndRelayout()
        {
            //Initialize for MaxHeight calculation
            double recordMaxHeightDelta = 0;
            bool required = false;

            //Measure TableRecord (recursively, mapping from TableRecord down to Label)
            foreach (TableRecord record in _table.Records)
            {
                IControlMeasurer controlMeasurer = Measuring.ControlMeasuringFactory.GetControlMeasurer(record, _measurer);
                required |= controlMeasurer.MeasureAndRelayout();
                // The excess of the previous record over its height is carried into the next
                // record's maxHeight.
                record.maxHeight = Math.Max(record.maxHeight, recordMaxHeightDelta); // recovers heigth information anyway
                recordMaxHeightDelta = record.maxHeight - record.HeightInPx;
            }

            //If any label height has been modified, relayout the content of the whole table
            if (required)
            {
                //Distribute rowspan exedents
                this.DistributeRowSpanExedents();

                //Initialize
                Thickness borderThickness = _table.BorderThickness;
                // Records are stacked from below the top border, e.g. border 1 and grid line 2
                // start at 2.
                double absoluteVerticalPosition = borderThickness.Top.InPixels + _halfGridLinesThickness;
                recordMaxHeightDelta = 0;

                //For each record in table, set vertical position and add to vertical position accumulator
                foreach (TableRecord record in _table.Records)
                {
                    record.PositionYInPx = absoluteVerticalPosition;
                    record.maxHeight = Math.Max(record.maxHeight, recordMaxHeightDelta);
                    recordMaxHeightDelta = record.maxHeight - record.HeightInPx;
                    // Each record starts where the previous one ended, so one grown record pushes
                    // all later ones down.
                    absoluteVerticalPosition += record.HeightInPx;
                }

                //Add bottom border to vertical position accumulator
                absoluteVerticalPosition += borderThickness.Bottom.InPixels + _halfGridLinesThickness;

                //Modify height of whole table using vertical position accumulator
                _table.HeightInPx = absoluteVerticalPosition;
            }

            return required;
        }
        
        #endregion

        #region Private methods

        /// <summary>
        /// Distributes the vertical exedents of the TableFields that have an specified rowspan between the records they belong to.
        /// </summary>
        private void DistributeRowSpanExedents()
        {
            // Only records with at least one cell spanning more than one row; processed by row so
            // earlier spans change heights before later ones read them.
            var recordsWithRowSpan = from record in _table.Records
                                     where record.Fields.Any(field => Cell.GetRowSpan(field.Item.RelatedReportItem) > 1)
                                     orderby record.Row
                                     select record;
            foreach (TableRecord record in recordsWithRowSpan)
            {
                //Copy record height and row
                double recordHeight = record.HeightInPx;
                int recordRow = record.Row;

                //Order copies of fields (with rowspan) descending by height
                var orderedFieldsWithRowSpan = from field
                                                   in record.Fields
                                               where Cell.GetRowSpan(field.Item.RelatedReportItem) > 1
                                               orderby field.HeightInPx descending
                                               select field;

                //For each field
                foreach (TableRecordField field in orderedFieldsWithRowSpan)
                {
                    //Get rowspan
                    int fieldRowSpan = Cell.GetRowSpan(field.Item.RelatedReportItem);

                    //Get total height of involved records
                    double heightOfSpannedRecords = _table.Records
                                                    .Where((spannedRecord, index) => index >= recordRow && index < (recordRow + fieldRowSpan))
                                                    .Sum(spannedRecord => spannedRecord.HeightInPx);

                    //If field height (plus the grid lines thickness) larger than the combined record height
                    if (field.HeightInPx + _gridLinesThickness > heightOfSpannedRecords)
                    {
                        //Add the exedent to the last spanned TableRecord
                        _table.Records[recordRow + fieldRowSpan - 1].HeightInPx += field.HeightInPx + _gridLinesThickness - heightOfSpannedRecords;

                        foreach(var reportItem in _table.Records[recordRow + fieldRowSpan - 1].Fields)
                        {
                            if(reportItem.HeightInPx < _table.Records[recordRow + fieldRowSpan - 1].HeightInPx - _gridLinesThickness)
                            {
                                // Cells in that record shorter than its new inner height are
                                // stretched to match.
                                reportItem.Item.HeightInPx = reportItem.HeightInPx = _table.Records[recordRow + fieldRowSpan - 1].HeightInPx - _gridLinesThickness;
                            }
                        }

                    }
                    //Otherwise
                    else
                    {
                        //make field heights equal to total height of involved records
                        field.Item.HeightInPx = field.HeightInPx = heightOfSpannedRecords - _gridLinesThickness;
                    }

                    recordHeight = Math.Max(recordHeight, field.HeightInPx + _gridLinesThickness);
                }

                // maxHeight holds the tallest spanning cell plus grid line, used when restacking.
                record.maxHeight = recordHeight;
            }
        }

        #endregion
    }
}

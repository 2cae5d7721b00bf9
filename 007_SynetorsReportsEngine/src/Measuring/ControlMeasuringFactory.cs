/*
 * Chooses the measurer for a report item by testing its runtime type against each supported
 * control in turn and wrapping the item, together with the shared text measurer, in the matching
 * measurer. The tests run in a fixed order, so an item matching several types gets the measurer of
 * the first match.
 */
using Synetors.Reports.Engine.Controls;

namespace Synetors.Reports.Engine.Measuring
{
    using Synetors.Reports.Instance;
    internal static class ControlMeasuringFactory
    {
        internal static IControlMeasurer GetControlMeasurer(ReportItem item, ITextMeasurer textMeasurer)
        {
            Label label = item as Label;
            if (label != null)
            {
                return new LabelMeasurer(label, textMeasurer);
            }

            HorizontalLine horizontalLine = item as HorizontalLine;
            if (horizontalLine != null)
            {
                return new HorizontalLineMeasurer(horizontalLine, textMeasurer);
            }

            // Qualified with the Instance namespace so that Image resolves to the report instance
            // type rather than another Image in scope.
            Instance.Image image = item as Instance.Image;
            if (image != null)
            {
                return new ImageMeasurer(image, textMeasurer);
            }

            Chart chart = item as Chart;
            if (chart != null)
            {
                return new ChartMeasurer(chart, textMeasurer);
            }

            Section section = item as Section;
            if (section != null)
            {
                return new SectionMeasurer(section, textMeasurer);
            }

            Table table = item as Table;
            if (table != null)
			{
                return new TableMeasurer(table, textMeasurer);
			}

            // Table records and their fields are measured separately from the table itself.
            TableRecord tableRecord = item as TableRecord;
            if (tableRecord != null)
            {
                return new TableRecordMeasurer(tableRecord, textMeasurer);
            } 

            TableRecordField field = item as TableRecordField;
            if (field != null)
            {
                return new TableRecordFieldMeasurer(field, textMeasurer);
            }


            // Unknown item types, and a null item, fall through every test and yield null, so
            // callers must check the result.
            return null;
        }
    }
}

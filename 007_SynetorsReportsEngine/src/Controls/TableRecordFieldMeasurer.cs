using Synetors.Reports.Instance;
using Synetors.Reports.Engine.Measuring;

namespace Synetors.Reports.Engine.Controls
{
    /// <summary>
    /// Measures the item inside a table cell and keeps the cell height equal to it.
    /// </summary>
    internal class TableRecordFieldMeasurer : IControlMeasurer
    {
        #region Fields

        readonly TableRecordField _field;
        readonly ITextMeasurer _measurer;

        #endregion

        #region Constructor

        public TableRecordFieldMeasurer(TableRecordField field, ITextMeasurer textMeasurer)
        {
            _field = field;
            _measurer = textMeasurer;
        }

        #endregion

        #region IControlMeasurer members

        public bool MeasureAndRelayout()
        {
            //Call measuring on contained label
            IControlMeasurer controlMeasurer = Measuring.ControlMeasuringFactory.GetControlMeasurer(_field.Item, _measurer);

            //If measuring modified the position of the field
            if (controlMeasurer.MeasureAndRelayout())
            {
                //Update the height of the field to be the same as the child label
                _field.HeightInPx = _field.Item.HeightInPx;
                return true;
            }

            return false;
        }

        #endregion
    }
}

/*
 * A templated control that exposes a data object Model and a ClipRectangle as dependency
 * properties for its template to bind to. The constructor sets its default style key and then
 * applies the chart library's default template to it.
 */
using System.Windows;
using System.Windows.Controls;
using Synetors.Models.Data;

using DataObject = Synetors.Models.Data.DataObject;
namespace Synetors.Controls.Reports.Primitives
{
    public sealed class ChartView : Control
    {
        /// <summary>
        /// Both properties are registered with null metadata, so there is no default value override
        /// and no change callback; reads return the type's default until a value is set.
        /// </summary>
        public static readonly DependencyProperty ModelProperty =
            DependencyProperty.Register("Model", typeof (DataObject), typeof (ChartView), null);

        public static readonly DependencyProperty ClipRectangleProperty =
            DependencyProperty.Register("ClipRectangle", typeof (Rect), typeof (ChartView), null);

        public ChartView()
        {
            this.DefaultStyleKey = typeof (ChartView);
            Synetors.Controls.Charts.GenericTheme.ApplyDefaultTemplate(this);
        }

        public DataObject Model
        {
            get { return (DataObject) GetValue(ModelProperty); }
            set { SetValue(ModelProperty, value); }
        }

        public Rect ClipRectangle
        {
            get { return (Rect) GetValue(ClipRectangleProperty); }
            set { SetValue(ClipRectangleProperty, value); }
        }
    }
}

using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Synetors.Controls.Maps
{
    internal class HostSeriesView<T> : Synetors.Controls.Charts.SeriesView where T : Synetors.Controls.Charts.Series
    {
        /// <summary>
        /// The view keeps the typed host so it can reach the hosted series when UI is attached.
        /// </summary>
        public HostSeriesView(GeographicMapSeriesHost<T> model)
            : base(model)
        {
            this.HostModel = model;
        }

        private GeographicMapSeriesHost<T> HostModel
        {
            get;
            set;
        }

        public override void AttachUI(Canvas rootCanvas)
        {
            base.AttachUI(rootCanvas);
            T hostedSeries = this.HostModel.HostedSeries;
            // The wrapped series' view draws onto the same root canvas as this series, so the
            // canvas shows while the wrapped series is visible.
            hostedSeries.View.AttachUI(rootCanvas);
            rootCanvas.SetBinding(UIElement.VisibilityProperty, new System.Windows.Data.Binding("Visibility") { Source = hostedSeries });
        }
    }
}

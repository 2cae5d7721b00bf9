/*
 * Extends the generic host view so the hosted scatter area series draws into the image element
 * from the geographic series' template, handing over the model's RootImage once a template is
 * provided.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Synetors.Controls.Maps
{
    internal class GeographicScatterAreaSeriesView : HostSeriesView<Synetors.Controls.Charts.XYTriangulatingSeries>
    {
        public GeographicScatterAreaSeriesView(GeographicScatterAreaSeries model)
            : base(model)
        {
            // Keeps the derived model type, since RootImage is only on
            // GeographicScatterAreaSeries.
            this.GeographicScatterAreaModel = model;
        }

        private GeographicScatterAreaSeries GeographicScatterAreaModel
        {
            get;
            set;
        }

        protected override void OnTemplateProvided()
        {
            base.OnTemplateProvided();
            if (this.GeographicScatterAreaModel != null && this.GeographicScatterAreaModel.HostedSeries != null)
            {
                // The cast holds here because the model's CreateSeries always builds a
                // ScatterAreaSeries.
                Synetors.Controls.Charts.ScatterAreaSeries model = this.GeographicScatterAreaModel.HostedSeries as Synetors.Controls.Charts.ScatterAreaSeries;
                model.ScatterAreaSeriesView.AttachImage(this.GeographicScatterAreaModel.RootImage);
            }
        }
    }
}

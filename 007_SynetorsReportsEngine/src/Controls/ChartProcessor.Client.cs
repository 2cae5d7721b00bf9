/*
 * Turns a chart definition into a positioned chart instance with one instance series per defined
 * series. The instance series start with an empty data mapping, and their data is filled in later
 * through the data store pair named in the attribute. ProcessingStatus starts as NotReady and
 * becomes Ready only when ProcessItem completes. InternalEngineException passes through unchanged,
 * while any other failure is wrapped in InternalProcessorException.
 */
using System;
using System.Linq;
using Synetors.Reports.Engine;
using Synetors.Reports.Instance;

namespace Synetors.Reports.Engine.Controls
{
    /// <summary>
    /// Links this processor to the requirements builder and loader that supply each series' data by
    /// position.
    /// </summary>
    [RequireDataStore(typeof(ChartDataStoreRequirements), typeof(ChartDataStoreLoader))]
    internal class ChartProcessor : IReportItemProcessor
    {
        private readonly Chart _chartDefinition;
        private readonly IReportItemProcessorHost _processorHost;

        public ChartProcessor(Chart chartDefinition, IReportItemProcessorHost processorHost)
        {
            DataContract.NotNull(chartDefinition, "chartDefinition");
            DataContract.NotNull(chartDefinition, "reportItemProcessorHost");

            _chartDefinition = chartDefinition;
            _processorHost = processorHost;
            // Stays NotReady until a ProcessItem call succeeds.
            this.ProcessingStatus = ProcessingStatus.NotReady;
        }

        #region IReportItemProcessor Members

        public ReportItem ReportItemDefinition
        {
            get
            {
                return _chartDefinition;
            }
        }

        public ProcessingStatus ProcessingStatus { get; private set; }

        public Instance.ReportItem ProcessItem(Rectangle boundaries)
        {
            DataContract.NotNull(boundaries, "boundaries");

            try
            {
                // Position comes from the supplied boundaries and size from the definition; the
                // clip area equals the full chart size, so nothing is clipped.
                var instanceChart = new Instance.Chart(_chartDefinition)
                                         {
                                             PositionXInPx = boundaries.Left,
                                             PositionYInPx = boundaries.Top,
                                             WidthInPx = _chartDefinition.Width.InPixels,
                                             HeightInPx = _chartDefinition.Height.InPixels,

                                             ClipW = _chartDefinition.Width.InPixels,
                                             ClipH = _chartDefinition.Height.InPixels
                                         };

                // Bindings are resolved on the chart instance before its series are created.
                _processorHost.ResolveBindings(instanceChart);

                // Select is lazy: each series and its data source id lookup are produced only as
                // the foreach below enumerates them.
                var series = _chartDefinition.ChartSeries.Select(serie => new Instance.ChartSeries(serie) { DataMapping = String.Empty, ReportDataSourceId = _processorHost.GetReportDataSourceId(serie) });
                foreach (var serie in series)
                {
                    instanceChart.ChartSeries.Add(serie);
                }

                // Reached only if construction, binding resolution and series creation all
                // succeeded.
                this.ProcessingStatus = ProcessingStatus.Ready;
                return instanceChart;
            }
            catch (InternalEngineException)
            {
                throw;
            }
            catch (Exception exception)
            {
                // Wraps any other failure with a chart-specific message and keeps the cause as the
                // inner exception.
                throw new InternalProcessorException(SR.ChartProcessingErrorMsg, exception);
            }
        }

        /// <summary>
        /// Does nothing: this processor has no long-running work to stop.
        /// </summary>
        public void Cancel()
        {
        }

        #endregion
    }
}

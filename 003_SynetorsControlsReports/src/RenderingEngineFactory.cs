/*
 * Creates report processors for the viewer. One talks to a report server at a given address using
 * the system DPI. The other runs the report in process on a newly created local session.
 */
namespace Synetors.Controls.Reports
{
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Reflection;
    using Synetors.Reports;
    using Synetors.Reports.Client;
    using Synetors.Reports.Client.Services.Report;
    using Synetors.Reports.Engine;

    internal class RenderingEngineFactory : IRenderingEngineFactory
    {
        #region IRenderingEngineFactoryMembers

        /// <summary>
        /// The adapter is returned undisposed, so disposing it is left to the caller; the attribute
        /// silences the analysis warning about that.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Required for this factory")]
        public IReportProcessor CreateRemoteEngine(ReportSource reportSource, System.Uri reportServerUri)
        {
            return new ReportProcessorServerAdapter(reportSource, reportServerUri, DpiProvider.Instance.SystemDpi);
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Required for this factory")]
        public IReportProcessor CreateLocalEngine(ReportSource reportSource, IEnumerable<IExternalDataSource> externalDataSources, Assembly reportAssembly)
        {
            // Only a ModelReportSource supplies a report definition; any other source type passes
            // null as the definition to the new local session.
            Report reportDefinition = null;
            var modelReportSource = reportSource as ModelReportSource;
            if (modelReportSource != null)
            {
                reportDefinition = modelReportSource.ReportDefinition;
            }

            return new ReportProcessorLocalAdapter(ReportInstanceSessionManager.CreateNewLocalSession(reportDefinition, reportAssembly, externalDataSources));
        }
        #endregion // IRenderingEngineFactoryMembers
    }
}

using System.Collections.Generic;
using Synetors.Reports.Engine;
using Synetors.Reports.Client;
using System.Reflection;

namespace Synetors.Controls.Reports
{
    /// <summary>
    /// Represents an objet that can create rendering engines.
    /// </summary>
    internal interface IRenderingEngineFactory
    {
        /// <summary>
        /// Creates the remote engine.
        /// </summary>
        /// <param name="reportSource">The report source.</param>
        /// <param name="reportServerUri">The report server URI.</param>
        /// <returns>A rendering engine as report processor.</returns>
        IReportProcessor CreateRemoteEngine(ReportSource reportSource, System.Uri reportServerUri);

        /// <summary>
        /// Creates the local engine.
        /// </summary>
        /// <param name="reportSource">The report source.</param>
        /// <param name="externalDataSources">The external data sources.</param>
        IReportProcessor CreateLocalEngine(ReportSource reportSource, IEnumerable<IExternalDataSource> externalDataSources, Assembly reportAssembly);
    }
}

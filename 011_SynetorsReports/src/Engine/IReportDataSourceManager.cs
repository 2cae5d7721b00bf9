using System.Collections.Generic;
using Synetors.Reports.Expressions;

namespace Synetors.Reports.Engine
{
    /// <summary>
    /// Two GetReportDataSource overloads look sources up by name or by model definition;
    /// RemoveReportDataSources clears them for the whole report.
    /// </summary>
    internal interface IReportDataSourceManager
    {
        /// <summary>
        /// Retrieve a report data source based on data-source name.
        /// </summary>
        /// <param name="dataSourceName">The datasource name</param>
        /// <returns>Data source</returns>
        IReportDataSource GetReportDataSource( string dataSourceName );

        /// <summary>
        /// Retrieve names of query parameters in datasource with specified name.
        /// </summary>
        /// <param name="dataSourceName">The datasource name</param>
        /// <returns>Enumeration of parameter names</returns>
        IEnumerable<string> GetQueryParameterNames( string dataSourceName );

        /// <summary>
        /// Retrieve a report data source based on data-source.
        /// </summary>
        /// <param name="reportDataSource">The datasource model definition</param>
        /// <returns>Data source</returns>
        IReportDataSource GetReportDataSource( DataSource reportDataSource );

        /// <summary>
        /// Remove all report datasources from current report.
        /// </summary>
        void RemoveReportDataSources();

        /// <summary>
        /// Evaluation context used when parsing parameter values, kept apart from the session's own
        /// EvaluationContext.
        /// </summary>
        IEvaluationContext ParametersParseEvaluationContext
        {
            get;
        }
    }
}

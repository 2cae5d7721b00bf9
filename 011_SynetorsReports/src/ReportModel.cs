/*
 * Public hooks for supplying report data. A provider returns a data source by name, given the
 * report's parameter values keyed by string. A capabilities contract exposes a report search
 * pattern.
 */
using System.Collections.Generic;

namespace Synetors.Reports
{
    #region IReportDataSourceProvider
    public interface IReportDataSourceProvider
    {
        /// <summary>
        /// Returns object, so the provider may hand back any data shape.
        /// </summary>
        object GetDataSource(string name, IDictionary<string, ParameterValue> reportParameters);
    }
    #endregion // IReportDataSourceProvider

    #region IReportDataSourceProviderCapabilities
    public interface IReportDataSourceProviderCapabilities
    {
        string ReportSearchPattern { get; }
    }
    #endregion // IReportDataSourceProviderCapabilities
}

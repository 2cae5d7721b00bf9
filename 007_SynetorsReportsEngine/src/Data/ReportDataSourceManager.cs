#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Synetors.Reports.Expressions;
using Synetors.Reports.Logging;

#endregion // Using Directives

namespace Synetors.Reports.Engine.Data
{
    /// <summary>
    /// Defines data source related logic for reports.
    /// </summary>
    internal class ReportDataSourceManager : IReportDataSourceManager
    {
        #region Private Members

        private static readonly ILogger Logger = LogManager.GetLogger("Engine");

        private readonly Report _report;
        private readonly IRuntimeServices _runtimeServices;
        private readonly IEnumerable<IExternalDataSource> _externalDataSources;
        private readonly IEvaluationContext _evaluationContext;
        private readonly IEnumerable<Parameter> _reportParameters;
        private readonly IEvaluationContext _parameterEvaluationContext;

        private readonly IDictionary<DataSource, IReportDataSource> _reportDataSources =
            new Dictionary<DataSource, IReportDataSource>();

        #endregion // Private Members

        #region Constructor

        /// <summary>
        /// Constructor of the ReportDataSourceManager class.
        /// </summary>
        public ReportDataSourceManager(
            Report report, 
            IRuntimeServices runtimeServices, 
            IEnumerable<IExternalDataSource> externalDataSources,
            IEvaluationContext evaluationContext,
            IEnumerable<Parameter> reportParameters,
            IEvaluationContext parameterEvaluationContext)
        {
            _report = report;
            _runtimeServices = runtimeServices;
            _externalDataSources = externalDataSources;
            _evaluationContext = evaluationContext;
            _reportParameters = reportParameters;
            _parameterEvaluationContext = parameterEvaluationContext;
        }

        #endregion // Constructor

        #region Implementation of IReportDataSourceManager

        /// <summary>
        /// Gets the <see cref="ReportDataSource"/> with the supplied name.
        /// </summary>
        public IReportDataSource GetReportDataSource(string dataSourceName)
        {
            // The cache is searched before the report definition so a name already resolved keeps
            // its cached instance; both lookups ignore case. If neither finds the name, dataSource
            // is null and the dictionary lookup below throws.
            DataSource dataSource = _reportDataSources.Keys.FirstOrDefault(k => k.Name.Equals(dataSourceName, StringComparison.OrdinalIgnoreCase))
                                    ?? _report.DataSources.FirstOrDefault(rds => rds.Name.Equals(dataSourceName, StringComparison.OrdinalIgnoreCase));

            // This overload tries external and runtime sources before the configured query, in
            // the same order as the DataSource overload.
            if (!_reportDataSources.ContainsKey(dataSource))
                _reportDataSources[dataSource] =
                    GetExternalDataSource(dataSource) ??
                    GetRuntimeDataSource(dataSource) ??
                    CreateReportDataSource(dataSource);
            // CreateReportDataSource either returns a value or throws, so after the assignment
            // above the key is present and this branch is not reached.
            if (!_reportDataSources.ContainsKey(dataSource))
                return null;
            return _reportDataSources[dataSource];
        }

        /// <summary>
        /// Returns null when no data source has the name. Otherwise it returns the first identifier
        /// of each query parameter value that parses as a member access, for example
        /// "Parameters.Year" gives "Parameters". Values that fail to parse are left out.
        /// </summary>
        public IEnumerable<string> GetQueryParameterNames(string dataSourceName)
        {
            var dataSource = _report.DataSources.Where(x => x.Name.Equals(dataSourceName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();

            if (dataSource == null)
                return null;

            // we need to check also if there are any parameter references within the query parameter values.
            var parser = new ExpressionParser(this.ParametersParseEvaluationContext);

            // The list is built here, inside the call, so the returned names do not change if the
            // parser context changes later.
            return
                dataSource.Parameters.Select(queryParameter => parser.ParseExpression(queryParameter.Value))
                    .Where(parseResult => parseResult.Errors.Count() <= 0)
                    .Select(parseResult => parseResult.Expression)
                    .OfType<MemberAccessExpression>()
                    .Select(memberAccessExpression => memberAccessExpression.Members.FirstOrDefault())
                    .OfType<IdentifierLiteral>()
                    .Select(member => member.Value)
                    .ToList();
        }

        /// <summary>
        /// parameters need to be evaluated with their own parsing context, not with the DataSource context,
        /// so this is a convenient way for a caller to get the context used for parameters
        /// </summary>
        public IEvaluationContext ParametersParseEvaluationContext
        {
            get { return _parameterEvaluationContext; }
        }

        /// <summary>
        /// Gets the <see cref="ReportDataSource"/> with the supplied name.
        /// </summary>
        public IReportDataSource GetReportDataSource(DataSource reportDataSource)
        {
            // A null source is logged as an empty name so that the log call itself cannot throw.
            Logger.InfoFormatted("GetReportDataSource('{0}')", reportDataSource == null ? string.Empty : reportDataSource.Name);

            if (reportDataSource == null)
                return null;

            try
            {
                // The lookup order is external data, then runtime providers, then the configured
                // query. The first non-null result is cached per DataSource instance, and it is
                // reused until RemoveReportDataSources clears the cache.
                if (!_reportDataSources.ContainsKey(reportDataSource))
                    _reportDataSources[reportDataSource] =
                        GetExternalDataSource(reportDataSource) ??
                        GetRuntimeDataSource(reportDataSource) ??
                        CreateReportDataSource(reportDataSource);

                return _reportDataSources[reportDataSource];
            }
            catch (InternalEngineException iee)
            {
                Logger.ErrorFormatted("Cant get Report Data Source '{0}'\n{1}", reportDataSource.Name, iee);
                // Engine exceptions are rethrown unchanged so their own error details reach the
                // caller.
                throw;
            }
            catch (System.ComponentModel.Composition.CompositionContractMismatchException ex)
            {
                Logger.Error("Contract not fulfilled", ex);
                // A provider that does not match the MEF contract is reported as a contract
                // mismatch for IReportDataSourceProvider, not as a failure of this one data
                // source.
                throw new EngineDataException(
                    SR.RuntimeDataSourceContractMissmatchErrorMsg(typeof(IReportDataSourceProvider).FullName), ex);
            }
            catch (Exception ex)
            {
                Logger.ErrorFormatted("Cant get Report Data Source '{0}'\n{1}", reportDataSource.Name, ex);

                // Any other failure is wrapped in an EngineDataException that carries a
                // DataEngineError naming the data source, so callers get a single exception type.
                DataEngineError dataEngineError = new DataEngineError(reportDataSource.Name, ex);
                EngineDataException engineDataException = new EngineDataException(dataEngineError.Message, ex);
                engineDataException.AddError(dataEngineError);

                throw engineDataException;
            }
        }

        /// <summary>
        /// Removes all cached report data sources.
        /// </summary>
        public void RemoveReportDataSources()
        {
            _reportDataSources.Clear();
        }

        #endregion // Implementation of IReportDataSourceManager

        #region Private Methods

        /// <summary>
        /// Attempts to cast the supplied data source to a collection.
        /// </summary>
        /// <param name="reportDataSource">The report data source.</param>
        /// <param name="dataSource">The data source to cast from.</param>
        /// <returns>An instance to a <see cref="ICollection"/></returns>
        /// <exception cref="UnknownDataSourceException">Throws if the supplied data source could not be casted to a collection</exception>
        private static IEnumerable GetEnumerable(DataSource reportDataSource, object dataSource)
        {
            // Any IEnumerable is accepted, strings included. Other objects throw
            // UnknownDataSourceException, which names the data source and the runtime type.
            IEnumerable enumerable = dataSource as IEnumerable;
            if (enumerable != null)
                return enumerable;
            throw new UnknownDataSourceException(SR.UnknownDataSourceTypeErrorMsg(reportDataSource.Name, dataSource.GetType().FullName));
        }

        /// <summary>
        /// Attempts to retrieve a report data source from the repository of externally specified data sources, which are provided to the Engine.
        /// </summary>
        /// <param name="reportDataSource">The report data source with which to foind a matching external <see cref="IReportDataSource"/>.</param>
        /// <returns>The <see cref="IReportDataSource"/> that matches the specified <paramref name="reportDataSource"/> by name.</returns>
        private IReportDataSource GetExternalDataSource(DataSource reportDataSource)
        {
            Logger.InfoFormatted("GetExternalDataSource('{0}')", reportDataSource == null ? string.Empty : reportDataSource.Name);

            if (_externalDataSources == null || reportDataSource == null)
                return null;

            // If several external sources share the name, the first one in the sequence wins. The
            // name comparison ignores case.
            return _externalDataSources
                .Where(external => external.DataSourceName.Equals(reportDataSource.Name, StringComparison.OrdinalIgnoreCase))
                .Select(external => new MemoryReportDataSource(external.Data.AsQueryable(), reportDataSource))
                .FirstOrDefault();
        }

        /// <summary>
        /// Retrieves <see cref="ParameterValue">values</see> for the report's <see cref="Parameter">parameters</see>, by name.
        /// </summary>
        private IDictionary<string, ParameterValue> ReportParametersDictionary
        {
            get
            {
                // A new dictionary is built on every read. Add throws if two parameters share a
                // name, and the names are compared with case sensitivity.
                var parDict = new Dictionary<string, ParameterValue>();
                foreach (Parameter par in _reportParameters)
                {
                    ParameterValue pVal = new ParameterValue { Name = par.Name, Value = par.SelectedValue };
                    parDict.Add(par.Name, pVal);
                }

                return parDict;
            }
        }

        /// <summary>
        /// Attempts to retrieve a report data source from a runtime-provided <see cref="IReportDataSourceProvider"/>.
        /// </summary>
        /// <param name="reportDataSource">The report data source with which to foind a matching <see cref="IReportDataSource"/> from a host-supplied <see cref="IReportDataSourceProvider"/>.</param>
        /// <returns>The <see cref="IReportDataSource"/> that matches the specified <paramref name="reportDataSource"/> by name, or null.</returns>
        private IReportDataSource GetRuntimeDataSource(DataSource reportDataSource)
        {
            Logger.InfoFormatted("GetRuntimeDataSource('{0}')", reportDataSource == null ? string.Empty : reportDataSource.Name);

            if (reportDataSource == null)
                return null;
            try
            {
                IEnumerable enumerable = null;
                
                // The below line returns all types of IReportDataSourceProvider for the report being rendered.
                // Being there is no guaranatee that exactly one of the exisitng dll's will contain the requested datasource,
                // the algorithm for finding the enumerable changes a bit.
                IEnumerable<IReportDataSourceProvider> providerCollection =
                    _runtimeServices.ResolveAll<IReportDataSourceProvider>(_report);
                   
                // Each provider is asked in turn, and the first one that returns non-null data
                // wins. That provider is recorded as active, and the providers after it are not
                // asked.
                foreach (var provider in providerCollection)
                {
                    var tempDataSource = provider.GetDataSource(reportDataSource.Name, this.ReportParametersDictionary);
                    if (tempDataSource != null)
                    {
                        enumerable = GetEnumerable(reportDataSource, tempDataSource);
                        _runtimeServices.AddActiveReportDataSourceProvider(provider);
                        break;
                    }
                }
 
                // If no provider supplies data, null is returned so the caller falls through to
                // the configured query.
                return enumerable != null ? new MemoryReportDataSource(enumerable.AsQueryable(), reportDataSource) : null;
            }
            catch (NullReferenceException)
            {
                // Any NullReferenceException in this lookup, including one raised inside a
                // provider, is treated as "no runtime data", and resolution goes on with the
                // configured query.
                return null;
            }
        }

        /// <summary>
        /// Creates an <see cref="IReportDataSource"/> wrapper around the supplied data source.
        /// </summary>
        /// <param name="dataSource">The <see cref="DataSource"/> to warp.</param>
        /// <returns>A report data source based on the supplied data source.</returns>
        private IReportDataSource CreateReportDataSource(DataSource dataSource)
        {
            Logger.InfoFormatted("CreateReportDataSource('{0}')", dataSource == null ? string.Empty : dataSource.Name);

            // A null data source throws here, before the log call has any effect, so this method
            // never returns null.
            IReportDataProvider reportDataProvider = GetDataProvider(dataSource);
            var enumerable = reportDataProvider.Execute();
            return new MemoryReportDataSource(enumerable.AsQueryable(), dataSource);
        }

        /// <summary>
        /// Gets a report data provider for the supplied data source.
        /// </summary>
        private IReportDataProvider GetDataProvider(DataSource dataSource)
        {
            Logger.InfoFormatted("GetDataProvider('{0}')", dataSource == null ? string.Empty : dataSource.Name);

            if (dataSource == null)
            {
                DataSourceNotFoundEngineError dataSourceNotFoundEngineError = new DataSourceNotFoundEngineError(string.Empty);
                EngineDataException engineDataException = new EngineDataException(dataSourceNotFoundEngineError.Message);
                engineDataException.AddError(dataSourceNotFoundEngineError);
                throw engineDataException;
            }

            return ReportDataProviderFactory.CreateReportDataProvider(dataSource, _evaluationContext);
        }

        #endregion // Private Methods
    }
}

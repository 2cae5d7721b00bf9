#region using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;

using Synetors.Reports;
using Synetors.Reports.Logging;
using System.Reflection;
using System.ComponentModel.Composition;

#endregion // using Directives

namespace Synetors.Reports.Engine
{
    /// <summary>
    /// Provides runtime services manager.
    /// </summary>
    [Export(typeof(IRuntimeServices))]
    internal class RuntimeServiceManager : IRuntimeServices, IDisposable
    {
        private static readonly ILogger Logger = LogManager.GetLogger("Engine");

        private delegate void SatisfyImportsDelegate();

        private readonly RuntimeServicesCollector _collector;

        private readonly IList<IReportDataSourceProvider> _activeDataSourceProviders = new List<IReportDataSourceProvider>();

        /// <summary>
        /// Initializes a new instance of the RuntimeServiceManager class.
        /// </summary>
        /// <param name="reportAssembly">Assembly that contains report.</param>
        public RuntimeServiceManager(Assembly reportAssembly)
        {
            Logger.LogEvent(LogLevel.Debug, LogSR.RuntimeServiceManager_Started);

            if (reportAssembly == null)
            {
                Logger.Warn(LogSR.RuntimeServiceManager_MissingReportAssembly);
            }

            this._collector = new RuntimeServicesCollector();

            // Composition runs on the UI thread; on another thread the caller blocks until the
            // dispatcher has done it.
            if (Deployment.Current.Dispatcher.CheckAccess())
            {
                InternalCompositionInitializer.SatisfyImports(this._collector);
            }
            else
            {
                var e = new ManualResetEvent(false);
                Deployment.Current.Dispatcher.BeginInvoke(
                    new SatisfyImportsDelegate(() =>
                        {
                            InternalCompositionInitializer.SatisfyImports(this._collector);
                            e.Set();
                        }));
                // Blocks forever if called from a thread the dispatcher itself waits on.
                e.WaitOne();
            }

            Logger.LogEvent(LogLevel.Debug, LogSR.RuntimeServiceManager_Ended);
        }

        /// <summary>
        /// Gets service by report specific criteria.
        /// </summary>
        /// <typeparam name="T">Service interface type.</typeparam>
        /// <param name="report">Report specific criteria.</param>
        public T Resolve<T>(Report report)
        {
            // Throws when no provider matches the report name.
            return this.ResolveAll<T>(report).First();
        }

        /// <summary>
        /// Gets service by report specific criteria.
        /// </summary>
        /// <typeparam name="T">Service interface type.</typeparam>
        /// <param name="report">Report specific criteria.</param>
        public T ResolveOptional<T>(Report report)
        {
            return this.ResolveAll<T>(report).FirstOrDefault();
        }

        /// <summary>
        /// Gets all available services of specified type.
        /// </summary>
        /// <typeparam name="T">Service interface type.</typeparam>
        /// <param name="report">Current report definition.</param>
        public IEnumerable<T> ResolveAll<T>(Report report)
        {
            if (this._collector != null)
            {
                // Only data source providers are resolved; any other T gives an empty sequence.
                if (typeof(T) == typeof(IReportDataSourceProvider))
                {
                    if (this._collector.DataSourceProviders != null)
                    {
                        foreach (Lazy<IReportDataSourceProvider, IReportDataSourceProviderCapabilities> reportDataSourceProviderHolder in this._collector.DataSourceProviders)
                        {
                            // Each provider's metadata ReportSearchPattern is a regex matched
                            // against report.Name, so every matching provider is returned in
                            // import order.
                            System.Text.RegularExpressions.Regex searchPattern = new System.Text.RegularExpressions.Regex(reportDataSourceProviderHolder.Metadata.ReportSearchPattern);
                            if (searchPattern.IsMatch(report.Name))
                            {
                                // Lazy.Value creates the provider on first match and reuses that
                                // instance afterwards.
                                yield return (T)reportDataSourceProviderHolder.Value;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Frees all active report data source providers if any.
        /// </summary>
        public void FreeActiveReportDataSourceProviders()
        {
            // Only providers that implement IDisposable are released; the list keeps them until
            // Dispose clears it.
            foreach (IDisposable item in _activeDataSourceProviders.OfType<IDisposable>())
            {
                item.Dispose();
            }
        }

        /// <summary>
        /// Adds specified active report data source provider.
        /// </summary>
        /// <param name="reportDataSourceProvider">Report data source provider.</param>
        public void AddActiveReportDataSourceProvider(IReportDataSourceProvider reportDataSourceProvider)
        {
            // prevent duplicates
            if (this._activeDataSourceProviders.Contains(reportDataSourceProvider)) return;

            this._activeDataSourceProviders.Add(reportDataSourceProvider);
        }

        #region IDisposable Members

        /// <summary>
        /// Disposes RuntimeServiceManager.
        /// </summary>
        public void Dispose()
        {
            // Disposes the providers first, then forgets them, so a second Dispose finds nothing
            // to release.
            FreeActiveReportDataSourceProviders();
            _activeDataSourceProviders.Clear();
        }

        #endregion
    }

    /// <summary>
    /// Filled by MEF through ImportMany with every exported provider and its capabilities. Each
    /// collector gets providers of its own, since its manager frees them when its report is done.
    /// </summary>
    internal class RuntimeServicesCollector
    {
        [ImportMany(RequiredCreationPolicy = CreationPolicy.NonShared)]
        internal Lazy<IReportDataSourceProvider, IReportDataSourceProviderCapabilities>[] DataSourceProviders
        {
            get;
            set;
        }
    }
}

/*
 * Resolves services per report, required, optional or all of a type, and tracks active report data
 * source providers that can be freed.
 */
using System;
using System.Collections.Generic;

namespace Synetors.Reports.Engine
{
    internal interface IRuntimeServices : IDisposable
    {
        T Resolve<T>(Report report);
        T ResolveOptional<T>(Report report);

        IEnumerable<T> ResolveAll<T>(Report report);

        void FreeActiveReportDataSourceProviders();

        void AddActiveReportDataSourceProvider(IReportDataSourceProvider reportDataSourceProvider);
    }
}

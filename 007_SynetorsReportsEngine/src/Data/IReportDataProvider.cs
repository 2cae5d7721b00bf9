using System.Collections;
using System.Collections.Generic;

namespace Synetors.Reports.Engine.Data
{
    /// <summary>
    /// Abstraction over vendor-specific data source for Reports's report data source
    /// </summary>
    internal interface IReportDataProvider
	{
        /// <summary>
        /// Fetches every record the provider returns.
        /// </summary>
        IEnumerable Execute();

        /// <summary>
        /// Caps how many records are fetched.
        /// </summary>
        IEnumerable Execute(long recordsToFetch);

        /// <summary>
        /// The parameters IDs in the query string of the Report Data Source.
        /// </summary>
        IEnumerable<string> ParameterNamesInQuery { get; }

        /// <summary>
        /// Type information about the records the provider returns.
        /// </summary>
        DataItemTypeInfo ItemInfo { get; }

    }
}

using System;
using System.Collections.Generic;

namespace Synetors.Reports.Engine
{
    /// <summary>
    /// Represents a super-object which is capable of creating report item processors.
    /// </summary>
	internal interface IReportItemProcessorHost
	{

		/// <summary>
		/// Gives the cursor for the data source the item is bound to.
		/// </summary>
		IDataSourceCursor GetReportDataSourceCursor(ReportItem reportItem);

		void RemoveDataSource(IDataRegion dataRegion);

		/// <summary>
		/// nestedItem tells whether the item sits inside another processed item.
		/// </summary>
		IReportItemProcessor GetReportItemProcessorFor(ReportItem reportItem, bool nestedItem);

        /// <summary>
        /// The DPI the host is running in. This is a property of the host as Data Processors
        /// aren't supposed to have knowledge of the DPI.
        /// </summary>
        double SystemDpi { get; }
        /// <summary>
        /// Report definition being processed; it can be replaced by setting it.
        /// </summary>
        Report ReportDefinition { get; set; }

        IFragmentsManager FragmentsManager { get; set; }

        /// <summary>
        /// Returns binding errors instead of throwing; an empty sequence means no errors.
        /// </summary>
        IEnumerable<BindingEngineError> ResolveBindings(IBindable reportItem);

        /// <summary>
        /// Id of the report data source behind a data region.
        /// </summary>
        Guid GetReportDataSourceId(IDataRegion dataRegionItem);
    }
}

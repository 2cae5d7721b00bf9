/*
 * Properties shared by data-bound regions: invoice mode, owning item, source name, NoRowsMessage,
 * and sort and filter collections.
 */
using System.Windows;
using Synetors.Models.Data;

namespace Synetors.Reports
{
	internal interface IDataRegion
	{
		bool InvoiceMode { get; set; }
		ReportItem ReportItem { get; set; }
        string NoRowsMessage { get; set; }
        string DataSourceName { get; set; }
		/// <summary>
		/// Get-only, so sorts and filters are edited in place, not replaced.
		/// </summary>
		DataCollection<SortExpression> SortExpressions { get; }
		DataCollection<Filter> Filters { get; }
    }
}

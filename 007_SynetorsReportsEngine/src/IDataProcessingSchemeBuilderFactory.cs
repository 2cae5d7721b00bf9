namespace Synetors.Reports.Engine
{
	/// <summary>
	/// Chooses a plan builder for an item, given all of the report's data sources.
	/// </summary>
	interface IDataProcessingSchemeBuilderFactory
	{
		/// <summary>
		/// Gets the processing planner for item.
		/// </summary>
		/// <param name="reportItem">The report item.</param>
		IDataProcessingSchemeBuilder GetProcessingPlannerForItem(ReportItem reportItem, DataSource[] reportDataSources);
	}
}

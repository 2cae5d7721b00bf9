/*
 * Picks the processing-scheme builder for a report item by its runtime type, tested in the order
 * Label, Chart, Report, Table. Any other item gets the generic builder. The Report and Table
 * builders also receive this factory.
 */
namespace Synetors.Reports.Engine
{
	internal class DataProcessingSchemeBuilderFactory : IDataProcessingSchemeBuilderFactory
	{
		#region IDataProcessingSchemeBuilderFactory Members

		public IDataProcessingSchemeBuilder GetProcessingPlannerForItem(ReportItem reportItem, Synetors.Reports.DataSource[] reportDataSources)
		{
			if ( reportItem is Label )
			{
				return new Synetors.Reports.Engine.Controls.LabelProcessingSchemeBuilder( ( Label )reportItem, reportDataSources );
			}
			else if ( reportItem is Chart )
			{
				return new Synetors.Reports.Engine.Controls.ChartProcessingSchemeBuilder( ( Chart )reportItem, reportDataSources );
			}
			else if ( reportItem is Report )
			{
				return new ReportDataProcessingSchemeBuilder ((Report)reportItem, reportDataSources, this);
			}
			else if ( reportItem is Table )
			{
				return new TableDataProcessingSchemeBuilder( (Table) reportItem, reportDataSources, this );
			}
			else
			{
				// An item type not matched above, null included, ends up here, since the is tests
				// fail for null.
				return new GenericProcessingSchemeBuilder( reportItem, reportDataSources ); 
			}				
		}

		#endregion
	}
}

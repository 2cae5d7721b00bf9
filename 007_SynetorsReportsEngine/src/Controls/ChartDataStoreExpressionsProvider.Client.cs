/*
 * Builds one data request for each chart series that needs data, meaning its related series names
 * a data source or is in invoice mode. Each request carries the series' report data source id and,
 * as its Expression, the series' position in the chart's series list written as an
 * invariant-culture string. Its RequiredFields hold the value member paths that the series type
 * uses plus the first axis label. ChartDataStoreLoader later parses that position string back into
 * an index, so the two must agree on numbering.
 */
using System.Collections.Generic;
using System.Globalization;
using Synetors.Reports.Engine;
using Synetors.Reports.Instance;

namespace Synetors.Reports.Engine.Controls
{
	internal class ChartDataStoreRequirements : IDataStoreRequirements
	{
		private readonly Instance.Chart _chart;
		
		public ChartDataStoreRequirements(Instance.ReportItem chart)
		{
			// The item is expected to be a chart; for any other item the cast yields null.
			this._chart = chart as Instance.Chart;
		}

		public DataStoreRequirement[] GetDataRequirements()
		{
			List<DataStoreRequirement> requirements = new List<DataStoreRequirement>();
			// Position counter shared by all series, not just those that produce a request.
			int counter = 0;
			foreach (Instance.ChartSeries series in _chart.ChartSeries)
			{
				// Series with neither a data source name nor invoice mode get no request, but they
				// still use up a position number.
				if (!string.IsNullOrEmpty(series.RelatedSeries.DataSourceName) || series.RelatedSeries.InvoiceMode)
				{
					DataStoreRequirement requirement = new DataStoreRequirement()
					{
						ReportDataSourceId = series.ReportDataSourceId,
						Expression = counter.ToString(CultureInfo.InvariantCulture),
						RequiredFields = new HashSet<string>()
					};
				    
					// The type checks are independent ifs and RequiredFields is a HashSet, so a
					// path listed twice, such as a value path equal to the axis label, is stored
					// once.
					if (series.RelatedSeries is ColumnSeries)
					{
						ColumnSeries related = series.RelatedSeries as ColumnSeries;
						requirement.RequiredFields.Add(related.ValueMemberPath);
					}
                    if (series.RelatedSeries is LineSeries)
                    {
                        LineSeries related = series.RelatedSeries as LineSeries;
                        requirement.RequiredFields.Add(related.ValueMemberPath);
                    }
                    if (series.RelatedSeries is AreaSeries)
					{
						AreaSeries related = series.RelatedSeries as AreaSeries;
						requirement.RequiredFields.Add(related.ValueMemberPath);
					}
					// Financial price series need four member paths (open, close, high, low)
					// instead of a single value path.
					if(series.RelatedSeries is FinancialPriceSeries)
					{
						FinancialPriceSeries related = series.RelatedSeries as FinancialPriceSeries;
						requirement.RequiredFields.Add(related.OpenMemberPath);
						requirement.RequiredFields.Add(related.CloseMemberPath);
						requirement.RequiredFields.Add(related.HighMemberPath);
						requirement.RequiredFields.Add(related.LowMemberPath);
					}
					// Only the first axis is consulted, and its label is added to every request of
					// this chart.
					if (_chart.RelatedChart.Axes.Count > 0)
					{
                        var axis = _chart.RelatedChart.Axes[0];
						requirement.RequiredFields.Add(axis.Label);
					}

					requirements.Add(requirement);
				}

				// Incremented outside the if, so with series [no data, data, data] the requests
				// get expressions "1" and "2", matching indexes into ChartSeries.
				counter++;
			}

			return requirements.ToArray();
		}
	}
}

/*
 * Builds a two-level data processing plan for a chart. The root plan pairs the chart with the
 * nearest data region above it and with the report data source it names, either directly or
 * through an ancestor. Each series in ChartSeries then gets a child plan, in that order, with its
 * own data source, its filters and sort expressions copied into arrays, and a Parent link back to
 * the root. Neither level carries aggregate expressions: both get an empty sequence and an empty
 * dictionary.
 */
using System.Collections.Generic;
using System.Linq;

namespace Synetors.Reports.Engine.Controls
{
	internal class ChartProcessingSchemeBuilder : IDataProcessingSchemeBuilder
	{
		private readonly Chart _chart;
		private readonly DataSource[] _reportDataSources;

		public ChartProcessingSchemeBuilder(Chart chart, DataSource[] reportDataSources)
		{
			DataContract.NotNull(chart, "chart");
			DataContract.NotNull(reportDataSources, "reportDataSources");

			_chart = chart;
			_reportDataSources = reportDataSources;
		}

		#region IDataProcessingSchemeBuilder Members

		public IDataProcessingScheme GetProcessingPlan()
		{
			DataProcessingScheme processingPlan = new DataProcessingScheme()
			{
				DataRegionItem = this.GetDataRegion(),
				ReportDataSource = this.GetDataSource(),
				AggregateExpressions = Enumerable.Empty<Expressions.FunctionCallExpression>(),
				ExternalAggregateExpressions = new Dictionary<DataSource, ICollection<Expressions.FunctionCallExpression>>()
			};

			foreach (Series chartSerie in this._chart.ChartSeries)
			{
				DataProcessingScheme serieProcessingPlan = new DataProcessingScheme()
				{
					DataRegionItem = chartSerie,
					ReportDataSource = this.GetSerieDataSource(chartSerie),
					AggregateExpressions = Enumerable.Empty<Expressions.FunctionCallExpression>(),
					ExternalAggregateExpressions = new Dictionary<DataSource, ICollection<Expressions.FunctionCallExpression>>(),
					Filters = chartSerie.Filters.ToArray(),
					SortExpressions = chartSerie.SortExpressions.ToArray(),
					Parent = processingPlan
				};

				// Each child gets Parent set and is also added to the root, so the link runs both
				// ways.
				processingPlan.AddChildProcessingItem(serieProcessingPlan);
			}
			return processingPlan;
		}

		#endregion

		private IDataRegion GetDataRegion()
		{
			// The first step moves up before testing, so the chart's direct parent is never
			// checked; the search starts at its grandparent and gives null once it passes the top.
			ModelItem current = this._chart.Parent;
			while (current != null)
			{
				current = current.Parent;
				IDataRegion region = current as IDataRegion;
				if (region != null)
				{
					return region;
				}
			}
			return null;
		}

		private DataSource GetDataSource()
		{
			// A data source name on the chart wins; otherwise the first data region ancestor above
			// the chart's parent that names one supplies it.
			string dataSourceName = this._chart.DataSourceName;
			if (string.IsNullOrEmpty(dataSourceName))
			{
				ModelItem current = this._chart.Parent;
				while (current != null)
				{
					current = current.Parent;
					IDataRegion region = current as IDataRegion;
					if (region != null
						&& !string.IsNullOrEmpty(region.DataSourceName))
					{
						dataSourceName = region.DataSourceName;
						break;
					}
				}
			}

			// Names are compared with ==, so case matters; a null name or no match gives null, and
			// among duplicate names the first listed wins.
			return (from x in this._reportDataSources
					where x.Name == dataSourceName
					select x).FirstOrDefault();
		}

		private DataSource GetSerieDataSource(IDataRegion serie)
		{
			// A series without its own name falls back the same way as the chart, climbing from
			// the chart's parent rather than from the series.
			string dataSourceName = serie.DataSourceName;
			if (string.IsNullOrEmpty(dataSourceName))
			{
				ModelItem current = this._chart.Parent;
				while (current != null)
				{
					current = current.Parent;
					IDataRegion region = current as IDataRegion;
					if (region != null
						&& !string.IsNullOrEmpty(region.DataSourceName))
					{
						dataSourceName = region.DataSourceName;
						break;
					}
				}
			}

			return (from x in this._reportDataSources
					where x.Name == dataSourceName
					select x).FirstOrDefault();
		}
	}
}

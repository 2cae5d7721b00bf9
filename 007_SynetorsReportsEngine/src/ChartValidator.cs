/*
 * Checks a chart report item. The chart's binding expressions are parsed and stored, and each
 * series is checked for a data source it can resolve and for the member paths its kind needs, with
 * every problem returned as an EngineError. Validate runs the binding pass and then the series
 * pass on the parser owned by the validator factory, clearing that parser's
 * ReplaceMembersWithAggregates flag for the chart. The chart and its series are changed in place:
 * an empty DataSourceName is filled in, and each series gets its ReportItem and InvoiceMode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Synetors.Reports;
using Synetors.Reports.Expressions;
namespace Synetors.Reports.Engine
{
	internal class ChartValidator :  GroupValidatorBase, IReportItemValidator
	{
		#region Members
		private readonly ReportItem _item;
		private readonly IEnumerable<DataSource> _dataSources;
		private readonly string _reportDataSourceName;		
		#endregion // Members

		#region Constructor
		internal ChartValidator(ReportItem item, IEnumerable<DataSource> dataSources, IReportItemValidatorFactory reportItemValidatorFactory, string reportDataSourceName)
			: base(item, reportItemValidatorFactory)
		{
			DataContract.NotNull(item, "item");
			DataContract.NotNull(dataSources, "dataSources");
			DataContract.NotNull(reportDataSourceName, "reportDataSourceName");

			_item = item;
			_dataSources = dataSources;
			_reportDataSourceName = reportDataSourceName;
		}
		#endregion // Constructor
	
		#region IReportItemValidator Members
		/// <summary>
		/// Validate the item
		/// </summary>
		public IEnumerable<EngineError> Validate()
		{
            // The caller's flag is captured before it is cleared so that ValidateBindings can
            // still honour it, for example when this chart sits in a group header or footer cell
            // of a table.
            bool oldMode = this.ItemValidatorFactory.Parser.ParseContext.ReplaceMembersWithAggregates;
            this.ItemValidatorFactory.Parser.ParseContext.ReplaceMembersWithAggregates = false;

			Chart chart = _item as Chart;
			if (chart == null)
				return Enumerable.Empty<EngineError>();

			// After this fill-in, ValidateSeries sees an empty DataSourceName only when the
			// report's own name is empty too.
			if (string.IsNullOrEmpty(chart.DataSourceName))
				chart.DataSourceName = _reportDataSourceName;

            List<EngineError> ret = new List<EngineError>();

            ret.AddRange(this.ValidateBindings(chart, oldMode));
            ret.AddRange(this.ValidateSeries(chart));

            // Putting the flag back leaves the shared parser as the caller had it, so cells
            // validated after this chart are not affected.
            this.ItemValidatorFactory.Parser.ParseContext.ReplaceMembersWithAggregates = oldMode;

			return ret;
		}

        /// <summary>
        /// Each series is checked on its own, so a chart-level problem repeats: a chart naming a
        /// missing source "Sales" with three series yields three
        /// InvalidDataSourceReferenceEngineError entries.
        /// </summary>
        private IEnumerable<EngineError> ValidateSeries(Chart chart)
        {
            List<EngineError> ret = new List<EngineError>();
            foreach (Series series in chart.ChartSeries)
            {
                series.ReportItem = chart;
                // Both lookups take the first source whose name matches exactly, or null when none
                // does.
                DataSource reportDataSource = _dataSources.Where(ds => ds.Name.Equals(_reportDataSourceName)).FirstOrDefault();
                DataSource chartDataSource = _dataSources
                                            .Where(ds => ds.Name.Equals(chart.DataSourceName))
                                            .FirstOrDefault();

                // When nothing matched, a non-empty name is an invalid reference and an empty name
                // is an empty-source error. Otherwise the series falls back to the report's
                // source.
                if (chartDataSource == null)
                {
                    if (!string.IsNullOrEmpty(chart.DataSourceName))
                    {
                        ret.Add(new InvalidDataSourceReferenceEngineError(chart, chart.DataSourceName, ErrorSeverity.Error));
                    }
                    else if (string.IsNullOrEmpty(_reportDataSourceName))
                    {
                        ret.Add(new EmptyDataSourceEngineError(chart, ErrorSeverity.Error));
                    }
                    else
                    {
                        chartDataSource = reportDataSource;
                    }
                }

                // InvoiceMode is true only when the series resolved to the same DataSource object
                // as the report and the chart's parent is a detail or group section.
                series.InvoiceMode = chartDataSource != null && chartDataSource == reportDataSource 
                                &&(chart.Parent is DetailSection || chart.Parent is GroupSection );
                if (series is FinancialPriceSeries)
                {
                    FinancialPriceSeries priceChartSeries = series as FinancialPriceSeries;
                    // The set catches repeats as well as gaps. Open "Price", High "H", Low "L" and
                    // Close "Price" give a count of 3, which is an error, and two null paths
                    // likewise collapse to one entry.
                    HashSet<string> memberNames = new HashSet<string>() { priceChartSeries.CloseMemberPath, priceChartSeries.HighMemberPath, priceChartSeries.LowMemberPath, priceChartSeries.OpenMemberPath };

                    bool atLeastOneMemberNullOrEmpty = memberNames.Count() < 4 || memberNames.Contains(null);

                    if (atLeastOneMemberNullOrEmpty || memberNames.Contains(string.Empty))
                    {
                        ret.Add(new ChartMemberPathEngineError(chart, ErrorSeverity.Error));
                    }
                }

                // Column, area and line series each need a non-empty ValueMemberPath.
                if (series is ColumnSeries && string.IsNullOrEmpty((series as ColumnSeries).ValueMemberPath))
                {
                    ret.Add(new ChartInvalidValueMemberPathEngineError(chart, ErrorSeverity.Error));
                }

                if (series is AreaSeries && string.IsNullOrEmpty((series as AreaSeries).ValueMemberPath))
                {
                    ret.Add(new ChartInvalidValueMemberPathEngineError(chart, ErrorSeverity.Error));
                }

                if (series is LineSeries && string.IsNullOrEmpty((series as LineSeries).ValueMemberPath))
                {
                    ret.Add(new ChartInvalidValueMemberPathEngineError(chart, ErrorSeverity.Error));
                }
            }

            return ret;
        }        

        /// <summary>
        /// Aggregate replacement is forced on only when membersToAggregates is true, and the flag
        /// found on entry is restored afterwards. Each parse result is stored on its binding even
        /// when it has errors.
        /// </summary>
        private IEnumerable<EngineError> ValidateBindings(Chart chart, bool membersToAggregates)
        {
            List<EngineError> ret = new List<EngineError>();

            bool prevReplaceMembersWithAggregates = this.ItemValidatorFactory.Parser.ParseContext.ReplaceMembersWithAggregates;
            if (membersToAggregates)
            {
				this.ItemValidatorFactory.Parser.ParseContext.ReplaceMembersWithAggregates = true;
            }

			foreach (Binding binding in chart.Bindings)
			{
				ParseResult parseResult = this.ItemValidatorFactory.Parser.ParseExpression(binding.Source, false);
                if (parseResult.Errors.Any())
                    foreach (ExpressionError error in parseResult.Errors)
                    {
                        var parseError = new ParseExpressionEngineError(binding.Source, error.Message, chart, ErrorSeverity.Error);
                        ret.Add(parseError);
                    }

                Binding.SetExpression(binding, parseResult);
            }

            this.ItemValidatorFactory.Parser.ParseContext.ReplaceMembersWithAggregates = prevReplaceMembersWithAggregates;
            return ret;
        }
		#endregion
	}
}

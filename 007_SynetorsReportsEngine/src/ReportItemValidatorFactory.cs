/*
 * Picks the validator for each report item and holds the one ExpressionParser, built from the
 * given evaluation context, that every validator it creates uses. TableValidator and
 * ChartValidator take this factory and reach the parser through it. Any flag or active data source
 * they set on its context is therefore seen by each nested validator.
 */
using Synetors.Reports.Expressions;
using System.Collections.Generic;

namespace Synetors.Reports.Engine
{
    internal class ReportItemValidatorFactory : IReportItemValidatorFactory
	{
		#region Members
		private readonly IExpressionParser _parser;
		private readonly IEnumerable<DataSource> _dataSources;
		private readonly string _reportDataSourceName;
		#endregion // Members

		#region Constructor
		public ReportItemValidatorFactory(IEvaluationContext parseContext, IEnumerable<DataSource> dataSources, string reportDataSourceName)
		{
			DataContract.NotNull(parseContext, "parseContext");
			DataContract.NotNull(dataSources, "dataSources");
			DataContract.NotNull(reportDataSourceName, "reportDataSourceName");

			_parser = new ExpressionParser(parseContext);
			_dataSources = dataSources;
			_reportDataSourceName = reportDataSourceName;
		}
		#endregion // Constructor

		#region IReportItemValidatorFactory Members
		public IReportItemValidator GetValidator(ReportItem item)
		{
			DataContract.NotNull(item, "item");

			// Table is tested before Chart, and any other item gets ReportItemValidator.
			if (item is Table)
			    return new TableValidator(_parser, item, _dataSources, this, _reportDataSourceName);
			else if (item is Chart)
                return new ChartValidator(item, _dataSources, this, _reportDataSourceName);
		    else
				return new ReportItemValidator(_parser, item);
		}

		public IExpressionParser Parser
		{ 
			get { return _parser; }
		}
		#endregion // IReportItemValidatorFactory Members
	}
}

/*
 * Checks a table report item. It first picks the data source the table's expressions run against.
 * With that source active, it parses filters, sort expressions, groups and the table's bindings,
 * checks that rows name a known group, and validates each cell through a validator from the
 * factory. Validate sets ActiveDataSource and ReplaceMembersWithAggregates on the shared parser
 * context and puts back the values it found afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Synetors.Reports.Expressions;

namespace Synetors.Reports.Engine
{
	using Synetors.Reports;

	internal class TableValidator : GroupValidatorBase,	IReportItemValidator
	{
		#region Members
		private readonly IExpressionParser _parser;
		private readonly ReportItem _item;
		private readonly IEnumerable<DataSource> _dataSources;
		private readonly string _reportDataSourceName;
		#endregion // Members

		#region Constructor
		internal TableValidator(IExpressionParser parser, ReportItem item, IEnumerable<DataSource> dataSources, IReportItemValidatorFactory reportItemValidatorFactory, string reportDataSourceName)
			: base(item, reportItemValidatorFactory)
		{
			DataContract.NotNull(parser, "parser");
			DataContract.NotNull(item, "item");
			DataContract.NotNull(dataSources, "dataSources");
			DataContract.NotNull(reportDataSourceName, "reportDataSourceName");

			_parser = parser;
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
            // The incoming flag is kept so the table's own bindings can still be parsed in
            // aggregate mode when the table sits in a group header or footer cell.
            bool oldMode = this.ItemValidatorFactory.Parser.ParseContext.ReplaceMembersWithAggregates;
            this.ItemValidatorFactory.Parser.ParseContext.ReplaceMembersWithAggregates = false;

			Table table = _item as Table;
			if (table == null)
				return Enumerable.Empty<EngineError>();

            List<EngineError> ret = new List<EngineError>();

            DataSource itemDataSource = _dataSources
				.Where(ds => ds.Name.Equals(table.DataSourceName))
				.FirstOrDefault();

            // && binds tighter than ||, so the report's source is used in two cases. The first is
            // when the table's name matched nothing, the report name is set and some cell has
            // bindings. The second is when the table names the report's source. Example: a table
            // naming a missing "Orders" with one bound cell, in report "Main", falls back to
            // "Main" with no reference error.
            if (itemDataSource == null && !string.IsNullOrEmpty(_reportDataSourceName) && 
				table.Cells.Any(cell => cell.Bindings.Any()) 
				|| !string.IsNullOrEmpty(_reportDataSourceName) && 
				!string.IsNullOrEmpty(table.DataSourceName) && 
				_reportDataSourceName.Equals(table.DataSourceName))
            {
                itemDataSource = _dataSources.Where(ds => ds.Name.Equals(_reportDataSourceName))
                                             .FirstOrDefault();
				// InvoiceMode is set only on this path, and otherwise keeps its prior value.
				table.InvoiceMode = table.Parent is DetailSection || table.Parent is GroupSection;
            }

			// When no source is found, a named table gets InvalidDataSourceReferenceEngineError
			// and an unnamed one gets no error. In both cases filters, groups, bindings and cells
			// are skipped.
			if (itemDataSource == null)
            {
                if (!string.IsNullOrEmpty(table.DataSourceName))
				{
					ret.Add(new InvalidDataSourceReferenceEngineError(table, table.DataSourceName, ErrorSeverity.Error));
				}
            }
			else
			{
				DataSource prevDataSource = _parser.ParseContext.ActiveDataSource;
				// When the factory built this validator, _parser is the factory's Parser, so the
				// cell validators below parse against this source as well.
				_parser.ParseContext.ActiveDataSource = itemDataSource;

				ret.AddRange(this.ParseFilters(table.Filters));
				ret.AddRange(this.ParseSortExpressions(table.SortExpressions));

				if ( table.RowsDefinition.Groups.Count > 0 )
				foreach (Group group in table.RowsDefinition.Groups)
				{
					ret.AddRange(this.ParseGroup(group));
				}
				
				// The group-name check runs only after all groups are parsed, and rows with no
				// GroupName are not checked.
				foreach (TabularRow row in table.RowsDefinition.Items)
				{
					if (!string.IsNullOrEmpty(row.GroupName) && !ValidGroupNames.Contains(row.GroupName))
					{
						InvalidGroupReferenceEngineError error = new InvalidGroupReferenceEngineError(row.GroupName, table, ErrorSeverity.Error);
						ret.Add(error);
					}
				}

                ret.AddRange(this.ValidateBindings(table, oldMode));
				ret.AddRange(this.ValidateCells(table));

				_parser.ParseContext.ActiveDataSource = prevDataSource;
			}

            this.ItemValidatorFactory.Parser.ParseContext.ReplaceMembersWithAggregates = oldMode;			

			return ret;
		}

        private IEnumerable<EngineError> ValidateBindings(Table table, bool membersToAggregates)
        {
            List<EngineError> ret = new List<EngineError>();

            bool prevReplaceMembersWithAggregates = this.ItemValidatorFactory.Parser.ParseContext.ReplaceMembersWithAggregates;
            if (membersToAggregates)
            {
				this.ItemValidatorFactory.Parser.ParseContext.ReplaceMembersWithAggregates = true;
            }

			foreach (Binding binding in table.Bindings)
			{
				ParseResult parseResult = this.ItemValidatorFactory.Parser.ParseExpression(binding.Source, false);
				if (parseResult.Errors.Any())
					foreach (ExpressionError error in parseResult.Errors)
					{
						ParseExpressionEngineError parseError = new ParseExpressionEngineError(binding.Source, error.Message, table, ErrorSeverity.Error);
						ret.Add(parseError);
					}

				Binding.SetExpression(binding, parseResult);
			}

            this.ItemValidatorFactory.Parser.ParseContext.ReplaceMembersWithAggregates = prevReplaceMembersWithAggregates;
            return ret;
        }

		/// <summary>
		/// Each cell gets the validator the factory picks for it, so a nested table or chart is
		/// validated in full.
		/// </summary>
		private IEnumerable<EngineError> ValidateCells(Table table)
		{
			List<EngineError> ret = new List<EngineError>();

			foreach (ReportItem cell in table.Cells)
			{
				int cellRow = Cell.GetRow(cell);

				bool isGroupRow = false;
				bool prevReplaceMembersWithAggregates = this.ItemValidatorFactory.Parser.ParseContext.ReplaceMembersWithAggregates;
				// A row index at or beyond the row count is treated as an ordinary row.
				if (cellRow < table.RowsDefinition.Items.Count)
				{
					TabularRow row = table.RowsDefinition.Items[cellRow];
					isGroupRow = (row is GroupHeaderRow) || (row is GroupFooterRow);
				}
                // Cells in group header or footer rows, such as a cell in a GroupHeaderRow at
                // index 0, are parsed with aggregates. The flag is reset after each cell.
                if (isGroupRow)
                {
                    this.ItemValidatorFactory.Parser.ParseContext.ReplaceMembersWithAggregates = true;
                }

				ret.AddRange(this.ItemValidatorFactory.GetValidator(cell).Validate());
                
                this.ItemValidatorFactory.Parser.ParseContext.ReplaceMembersWithAggregates = prevReplaceMembersWithAggregates;
			}

			return ret;
		}
		#endregion // IReportItemValidator Members
	}
}

/*
 * Gives the default check for report items that are not tables or charts. Each binding's Source is
 * parsed, every parse error becomes a ParseExpressionEngineError tied to the item, and the result
 * is stored on the binding.
 */
using System.Collections.Generic;
using Synetors.Reports.Expressions;
using System.Linq;

namespace Synetors.Reports.Engine
{
	using Synetors.Reports;

	internal class ReportItemValidator : IReportItemValidator
	{
		#region Members
		private readonly IExpressionParser _parser;
		private readonly ReportItem _item;
		#endregion // Members

		#region Constructor
		internal ReportItemValidator(IExpressionParser parser, ReportItem item)
		{
			DataContract.NotNull(parser, "parser");
			DataContract.NotNull(item, "item");

			_parser = parser;
			_item = item;
		}
		#endregion // Constructor

		#region IReportItemValidator Members
		/// <summary>
		/// Validate the item
		/// </summary>
		public IEnumerable<EngineError> Validate()
		{
            List<EngineError> ret = new List<EngineError>();

			foreach (Binding binding in _item.Bindings)
			{
				// Parsing uses whatever state the parser's context holds at this moment, such as
				// the aggregate flag that TableValidator.ValidateCells turns on for group header
				// and footer cells.
				ParseResult parseResult = _parser.ParseExpression(binding.Source, false);
                if ( parseResult.Errors.Any() )
                    foreach (ExpressionError error in parseResult.Errors)
                    {
                        var parseError = new ParseExpressionEngineError(binding.Source, error.Message, _item, ErrorSeverity.Error);
                        ret.Add(parseError);
                    }

                // The result is attached even when it has errors.
                Binding.SetExpression(binding, parseResult);
			}

            return ret;
		}
		#endregion
	}
}

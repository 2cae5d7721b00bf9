using Synetors.Reports.Expressions;

namespace Synetors.Reports.Engine
{
	/// <summary>
	/// Defines the members a factory that creates validators for report items must implement
	/// </summary>
	internal interface IReportItemValidatorFactory
	{
		/// <summary>
		/// An object that can parse expressions in the binding scopes of the report item
		/// being examined
		/// </summary>
        IExpressionParser Parser { get; }

        /// <summary>
        /// Returns the validator for the given item's type.
        /// </summary>
        IReportItemValidator GetValidator(ReportItem item);
	}
}

using System.Collections.Generic;

namespace Synetors.Reports.Engine
{
	/// <summary>
	/// Defines a minimum set of members a report item validator must have
	/// </summary>
    /// <remarks>
    /// Implementors of this interface should have a constructor taking one parameter of the type
    /// ReportItem to be validated.
    /// </remarks>
    internal interface IReportItemValidator
    {
        /// <summary>
        /// An empty sequence means the item passed validation.
        /// </summary>
        IEnumerable<EngineError> Validate();
	}
}

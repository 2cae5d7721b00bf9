/*
 * Reports no errors for any item and changes nothing.
 */
using System.Collections.Generic;
using System.Linq;

namespace Synetors.Reports.Engine
{
	internal class NullValidator : IReportItemValidator
	{
		#region IReportItemValidator Members

		public IEnumerable<EngineError> Validate()
		{
			return Enumerable.Empty<EngineError>();
		}

		#endregion
	}
}

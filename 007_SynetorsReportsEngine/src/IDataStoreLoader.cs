using System.Collections;
using System.Collections.Generic;

namespace Synetors.Reports.Engine
{
	/// <summary>
	///	Handles all loading of data for a specific item
	/// for the given item.
	/// </summary>
	interface IDataStoreLoader
	{
		/// <summary>
		/// Loads the data requirements for the specified item
		/// </summary>
		/// <param name="reportItem">The item.</param>
		/// <param name="dataPerRequirement">Data per requirement id found for the specified item.</param>
		void LoadDataRequirements(Instance.ReportItem reportItem, IDictionary<string, IEnumerable> dataPerRequirement);
	}
}

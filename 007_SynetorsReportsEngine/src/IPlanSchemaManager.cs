using System.Collections.Generic;
namespace Synetors.Reports.Engine
{
	/// <summary>
	/// Hands out processing plans per item and can list every plan it knows.
	/// </summary>
	interface IPlanSchemaManager
	{
		/// <summary>
		/// Gets a processing plan for the specified report item.
		/// </summary>
		/// <param name="item">The report item to get the processing plan for.</param>
		IDataProcessingScheme GetSchema(ReportItem item);

		/// <summary>
		/// Gets all known dirty/processed schemas.
		/// </summary>
		IEnumerable<IDataProcessingScheme> GetAllSchemas();
	}
}

using Synetors.Models.Data;
using Synetors.Models.Data.Bindings;
using Synetors.Models.Data.Serialization;

namespace Synetors.Reports
{
	/// <summary>
	/// Represents a single downloaded parameter value
	/// </summary>
	internal partial class ValidParameterValue : DataObject
	{
	}
}

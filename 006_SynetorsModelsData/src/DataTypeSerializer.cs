using System;
using Synetors.Models.Data.Serialization;

namespace Synetors.Models.Data
{
	/// <summary>
	/// Represents a serializer that knows how to save and load a type in/from the DataModel.
	/// </summary>
	[CLSCompliant(false)]
	public class DataTypeSerializer : DataSerializer
	{
		#region Base class overrides

		#region ObjectFromString
		/// <summary>
		/// The type argument is ignored. The name is resolved through the catalog, and the two true
		/// flags are passed through unchanged.
		/// </summary>
		public override object ObjectFromString(DataType type, string value)
		{
			return DataTypeCatalog.GetDataType(value, true, true);
		}

		#endregion ObjectFromString

		#region ObjectToString
		public override string ObjectToString(DataType type, object obj)
		{
			// Throws InvalidCastException if obj is not a DataType.
			return ((DataType)obj).AssemblyQualifiedName;
		}
		#endregion ObjectToString

		#endregion // Base class overrides
	}
}

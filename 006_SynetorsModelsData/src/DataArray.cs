/*
 * Builds, once per element type T, the data type for arrays T[], named like DataArray<Int32> for
 * int, with no instance factory. After the instance exists, it looks up T's data type, stores it
 * as the single type argument and attaches a serializer made for that element type.
 */
namespace Synetors.Models.Data
{
	using Serialization;
	using System.Diagnostics.CodeAnalysis;
	
	public static class DataArray<T>
	{
		[SuppressMessage("Microsoft.Design", "CA1000:DoNotDeclareStaticMembersOnGenericTypes", Justification="The use is clearer passing the type of the array as a generic argument of DataArray.")]
		public static readonly DataType DataTypeInstance;
		
		[SuppressMessage( "Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline", Justification="The static construct should be used because the DataTypeInstance field should be loaded before invoke the TypeCatalog, and if the DataTypeInstance is still null and there is a circular reference between T and DataArray<T> it will fail." )]
		static DataArray()
		{
			DataTypeInstance = new DataArrayType( typeof(DataArray<T>).Name,
				"DataArray<" + typeof(T).Name + ">",
				DataTypeKind.CompositeType,
				typeof(T[]),
				t => null );
			
			DataType elementType = DataTypeCatalog.GetDataType(typeof(T));
			DataTypeInstance.TypeArguments = new DataType[] { elementType };
			DataTypeInstance.Serializer = DataArrayType.GetSerializer<T>(elementType);
		}
	}
}

using System;

namespace Synetors.Models.Data.Adapters
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Synetors.Models.Data.Language", "1.0.0.0")]
	internal static class AdaptersInternals
	{
		public static readonly DataType DataTypeInstance = new DataType(
			"Synetors.Models.Data.Adapters",
			"AdaptersInternals",
			DataTypeKind.CompositeType,
			typeof(AdaptersInternals), // Runtime Type.
			typeof(DataObject), // Base Type.
			null, // Derived Types.
			DataObjectImpl.ThrowCreateInstanceNotSupported, // Constructor.
			LoadTypeMembers, // TypeLoadHandler.
			null);

		public static readonly DataProperty AdapterExtensionProperty = DataProperty.Create(DataTypeInstance, "Adapter", typeof(object), null, DataPropertyFlags.Extension | DataPropertyFlags.Hidden);

		public static object GetAdapter(DataObject obj)
		{
			return AdapterExtensionProperty.GetValue(obj);
		}

		public static void SetAdapter(DataObject obj, object value)
		{
			AdapterExtensionProperty.SetValue(obj, value);
		}

		private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
		{
			collection.Capacity = 1;
			collection.Add(AdapterExtensionProperty);
		}
	}
}

namespace Synetors.Models.Data
{
    using System.CodeDom.Compiler;

    /// <summary>
    /// An instance of a <see cref="DataType"/> that describes a model type named 'DataTypeKind'.
    /// </summary>
    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
    public static class DataTypeKindDataType
    {
        /// <summary>
        /// Gets the static instance of a <see cref="DataType"/> that describes a model type named 'DataTypeKind'.
        /// </summary>
        public static readonly DataEnumType Instance = new DataEnumType(
                "Synetors.Models.Data", // namespace
                "DataTypeKind", // name
                typeof(global::Synetors.Models.Data.DataTypeKind), //  type
                // default value creator
                (t) => DataTypeKind.PrimitiveType,
                // is flags type?
                false);

        static DataTypeKindDataType()
        {
            Instance.Values.Capacity = 5;
            Instance.Values.Add(new DataEnumValue("PrimitiveType", 0));
            Instance.Values.Add(new DataEnumValue("CompositeType", 1));
            Instance.Values.Add(new DataEnumValue("Enum", 2));
            Instance.Values.Add(new DataEnumValue("Bindings", 3));
            Instance.Values.Add(new DataEnumValue("ViewModel", 4));
        }
    }
}

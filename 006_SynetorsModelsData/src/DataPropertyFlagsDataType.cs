namespace Synetors.Models.Data
{
    using System.CodeDom.Compiler;

    /// <summary>
    /// An instance of a <see cref="DataType"/> that describes a model type named 'DataPropertyFlags'.
    /// See the root 'Data' <see cref="DataNamespace"/> for a more complete description of this model type using data modeling language.
    /// </summary>
    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
    public static class DataPropertyFlagsDataType
    {
        /// <summary>
        /// Gets the static instance of a <see cref="DataType"/> that describes a model type named 'DataPropertyFlags'.
        /// </summary>
        public static readonly DataEnumType Instance = new DataEnumType(
                "Synetors.Models.Data", // namespace
                "DataPropertyFlags", // name
                typeof(global::Synetors.Models.Data.DataPropertyFlags), //  type
                // default value creator
                (t) => DataPropertyFlags.None,
                // is flags type?
                true);

        static DataPropertyFlagsDataType()
        {
             Instance.Values.Capacity = 12;
            Instance.Values.Add(new DataEnumValue("Extension", 1));
            Instance.Values.Add(new DataEnumValue("NotCloneable", 2));
            Instance.Values.Add(new DataEnumValue("NotPersistent", 4));
            Instance.Values.Add(new DataEnumValue("Calculated", 8));
            Instance.Values.Add(new DataEnumValue("ReadWriteCalculated", 16));
            Instance.Values.Add(new DataEnumValue("Parent", 32));
            Instance.Values.Add(new DataEnumValue("ParentProperty", 64));
            Instance.Values.Add(new DataEnumValue("NotSetParent", 128));
            Instance.Values.Add(new DataEnumValue("NotUndoable", 256));
            Instance.Values.Add(new DataEnumValue("CustomDefault", 512));
            Instance.Values.Add(new DataEnumValue("EventCommand", 1024));
            Instance.Values.Add(new DataEnumValue("Hidden", 2048));
        }
    }
}

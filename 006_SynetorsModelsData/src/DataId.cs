namespace Synetors.Models.Data
{
    using System;
    using System.CodeDom.Compiler;
    using System.Runtime.Serialization;


    /// <summary>
    /// A <see cref="DataId"/> is a <see cref="DataType"/> representing a GUID-based id.
    /// </summary>
    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
    public static class DataId
    {
        /// <summary>
        /// Gets the <see cref="DataType"/> instance corresponding to the <see cref="DataId"/> static class.
        /// </summary>
        public static readonly DataType DataTypeInstance = new DataType(
            "Synetors.Models.Data", // namespace
            "DataId", // short name
            DataTypeKind.CompositeType, // kind
            typeof(DataId), // model type
            typeof(DataObject), // DataObject subtype
            null, // arguments to the model type
            DataObjectImpl.ThrowCreateInstanceNotSupported, // none are allowed
            LoadTypeMembers,
            null // serializer
        );

        private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
        {
            collection.Capacity = 1;
            collection.Add(UuidExtensionProperty);
        }

        /// <summary>
        /// Gets the <see cref="DataProperty"/> that supports the Uuid property.
        /// </summary>
        public static readonly DataProperty UuidExtensionProperty = DataProperty.Create(
            DataTypeInstance, // owner type
            "Uuid", // property name
            typeof(Guid), // type
            Guid.Empty, // default value
            DataPropertyFlags.Extension | DataPropertyFlags.NotCloneable // flags
        );

        /// <summary>
        /// Generates a new <see cref="Guid"/> and assigns it to the given <see cref="IDataObject"/>.
        /// </summary>
        /// <returns>the new id</returns>
        public static Guid GenerateUuid(DataObject obj)
        {
            bool unused;
            return GenerateUuid(obj, out unused);
        }

        /// <summary>
        /// Generates a new <see cref="Guid"/> and assigns it to the given <see cref="IDataObject"/>.
        /// </summary>
        /// <param name="newId">true if a new id had to be generated; false if an existing id is being returned</param>
        /// <returns>the (possibly new) uuid</returns>
        public static Guid GenerateUuid(DataObject obj, out bool newId)
        {
            Guid result = GetUuid(obj);
            if (result != Guid.Empty)
            {
                newId = false;
                return result;
            }

            result = Guid.NewGuid();
            SetUuid(obj, result);
            newId = true;
            return result;
        }

        /// <summary>
        /// Retrieves the uuid associated with an object.
        /// If the supplied object is null or has a null or empty uuid, Guid.Empty is returned.
        /// </summary>
        /// <returns>the uuid value associated with the object</returns>
        public static Guid GetUuid(DataObject obj)
        {
            return (Guid)DataId.UuidExtensionProperty.GetValue(obj);
        }

        /// <summary>
        /// Sets the id on an object.
        /// </summary>
        public static void SetUuid(DataObject obj, Guid value)
        {
            DataId.UuidExtensionProperty.SetValue(obj, value);
        }
    }
}

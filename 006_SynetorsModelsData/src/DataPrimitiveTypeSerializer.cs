namespace Synetors.Models.Data
{
    using Synetors.Models.Data.Serialization;

    /// <summary>
    /// Supports serialization operations on primitive type instances.
    /// </summary>
    [System.CLSCompliant(false)]
    public class DataPrimitiveTypeSerializer : DataSerializer
    {
        /// <summary>
        /// Deserializes and returns an object from the supplied string.
        /// </summary>
        /// <param name="type">the type that is being serialized</param>
        /// <param name="value">the string that needs to be deserialized</param>
        /// <returns>the deserialized object</returns>
        public override object ObjectFromString(DataType type, string value)
        {
            // Every call is forwarded to the serializer of DataType.DataTypeInstance, so primitive
            // handling lives in that serializer.
            return DataType.DataTypeInstance.Serializer.ObjectFromString(type, value);
        }

        /// <summary>
        /// Serializes and returns the supplied object.
        /// </summary>
        /// <param name="type">the type that will be serialized</param>
        /// <param name="obj">the object that needs to be serialized</param>
        /// <returns>the serialized string</returns>
        public override string ObjectToString(DataType type, object obj)
        {
            return DataType.DataTypeInstance.Serializer.ObjectToString(type, obj);
        }

        /// <summary>
        /// Deserializes and returns an object from the supplied string.
        /// </summary>
        /// <param name="type">the type that is being serialized</param>
        /// <param name="value">the string that needs to be deserialized</param>
        /// <param name="context">an <see cref="IDataSerializationContext"/> instance</param>
        /// <returns>the deserialized object</returns>
        public override object ObjectFromString(DataType type, string value, IDataSerializationContext context)
        {
            return DataType.DataTypeInstance.Serializer.ObjectFromString(type, value, context);
        }

        /// <summary>
        /// Serializes and returns the supplied object.
        /// </summary>
        /// <param name="type">the type that will be serialized</param>
        /// <param name="obj">the object that needs to be serialized</param>
        /// <param name="context">an <see cref="IDataSerializationContext"/> instance</param>
        /// <returns>the serialized string</returns>
        public override string ObjectToString(DataType type, object obj, IDataSerializationContext context)
        {
            return DataType.DataTypeInstance.Serializer.ObjectToString(type, obj, context);
        }
    }
}

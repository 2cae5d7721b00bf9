/*
 * Converts data event commands to and from strings. DataSerializer's context overloads fall back
 * to the context-free abstract methods, and its Write hands output to the object itself.
 * DataEventCommandSerializer forwards both conversions to one static IDataEventCommandSerializer,
 * so Configure must run before any conversion.
 */
namespace Synetors.Models.Data.Serialization
{
    using System;

    public abstract class DataSerializer
    {

        /// <summary>
        /// obj.Write writes the stored property values, then the event commands.
        /// </summary>
        public static void Write(IDataPropertyWriter writer, DataObject obj)
        {
            obj.Write(writer);
        }

        public abstract object ObjectFromString(DataType type, string value);
        public abstract string ObjectToString(DataType type, object obj);

        /// <summary>
        /// By default the context is ignored.
        /// </summary>
        public virtual object ObjectFromString(DataType type, string value, IDataSerializationContext context)
        {
            return this.ObjectFromString(type, value);
        }

        public virtual string ObjectToString(DataType type, object obj, IDataSerializationContext context)
        {
            return this.ObjectToString(type, obj);
        }
    }
}

namespace Synetors.Models.Data
{
    using System;

    using Synetors.Models.Data.Serialization;

    public class DataEventCommandSerializer : DataSerializer
    {
        /// <summary>
        /// Shared by every instance, including the one in DataEventCommand.DataTypeInstance; null
        /// until Configure runs.
        /// </summary>
        private static IDataEventCommandSerializer _Serializer;

        /// <summary>
        /// Replaces any earlier serializer; passing null makes later conversions throw.
        /// </summary>
        public static void Configure(IDataEventCommandSerializer serializer)
        {
            _Serializer = serializer;
        }

        public override object ObjectFromString(DataType type, string value)
        {
            if (_Serializer == null)
                throw new InvalidOperationException(SR.DataEventCommandSerializerNotDefined);

            return _Serializer.Deserialize(value);
        }

        public override string ObjectToString(DataType type, object obj)
        {
            if (_Serializer == null)
                throw new InvalidOperationException(SR.DataEventCommandSerializerNotDefined);

            // A non-DataEventCommand obj fails the cast with InvalidCastException.
            return _Serializer.Serialize((DataEventCommand)obj);
        }
    }
}

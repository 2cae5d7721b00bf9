using System;
using System.Collections.Generic;
using System.IO;

namespace Synetors.Documents.Reports.Utils
{
    /// <summary>
    /// An object that writes its own fields to a binary stream and reads them back in the same order.
    /// </summary>
    internal interface ICustomBinarySerializable
    {
        void WriteDataTo(BinaryWriter writer);

        void SetDataFrom(BinaryReader reader);
    }

    /// <summary>
    /// Reads objects written as the id their type is registered under, then their own data: makes an
    /// object of the type registered under the id read and lets it read its data.
    /// </summary>
    internal class CustomBinarySerializer
    {
        private readonly Dictionary<int, Type> _types = new Dictionary<int, Type>();

        public void Register(int id, Type type)
        {
            if (!typeof(ICustomBinarySerializable).IsAssignableFrom(type))
            {
                throw new ArgumentException(type + " does not serialize itself.", "type");
            }
            this._types[id] = type;
        }

        public object Deserialize(Stream stream)
        {
            BinaryReader reader = new BinaryReader(stream);
            int id = reader.ReadInt32();
            Type type;
            if (!this._types.TryGetValue(id, out type))
            {
                throw new InvalidDataException("No type is registered under " + id + ".");
            }
            ICustomBinarySerializable value = (ICustomBinarySerializable)Activator.CreateInstance(type, true);
            value.SetDataFrom(reader);
            return value;
        }
    }
}

using System;
using System.IO;
using System.Collections.Generic;

namespace Synetors.Reports.Engine.Data
{
    /// <summary>
    /// Public interface for deserialization target. Must be public to be used
    /// from the IDataSourceDeserializer public interface
    /// </summary>
    interface IDeserializationTarget
    {
        /// <summary>
        /// Must be called before the metadata or any field is read.
        /// </summary>
        void LoadSerializedData(Stream serializedData);

        /// <summary>
        /// Maps each field name to its type.
        /// </summary>
        IDictionary<string, Type> ReadMetadata();

        /// <summary>
        /// Gives the field value as text; callers convert it using the type from the metadata.
        /// </summary>
        string ReadField(string fieldName);

        bool HasRecords();
    }
}

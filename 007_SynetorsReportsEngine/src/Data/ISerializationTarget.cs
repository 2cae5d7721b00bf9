using System.IO;
using System.Collections.Generic;

namespace Synetors.Reports.Engine.Data
{
    /// <summary>
    /// Interface that extending classes should implement so that the serializers can serialize data to them
    /// </summary>
    interface ISerializationTarget
    {
        /// <summary>
        /// Introductory method used each time serialization is started on this object
        /// </summary>
        /// <param name="targetStream">Stream that will be used as a target for serialization</param>
        void Initialize(Stream targetStream);

        /// <summary>
        /// Starts serialization of a single record (data element)
        /// </summary>
        void BeginSerializeRecord();

        /// <summary>
        /// Should serialize a single field with data of a record
        /// </summary>
        /// <param name="fieldName">Name of the field</param>
        /// <param name="fieldValue">Value of the field</param>
        void SerializeField(string fieldName, object fieldValue);

        /// <summary>
        /// Finishes serialization of a single record (data element)
        /// </summary>
        void EndSerializeRecord();

        /// <summary>
        /// Writes field metadata, limited to requiredFields, for the model data source; the
        /// serializer decides where in the stream this goes.
        /// </summary>
        void SerializeMetadata(DataSource modelDataSource, ICollection<string> requiredFields);

        /// <summary>
        /// Releases any resources used during the serialization process
        /// </summary>
        void ReleaseResources();
    }
}

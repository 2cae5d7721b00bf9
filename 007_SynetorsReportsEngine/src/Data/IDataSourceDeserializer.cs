using System.Collections;
using System.IO;

namespace Synetors.Reports.Engine.Data
{
    /// <summary>
    /// Deserializes data from an external representation to a list of dynamically generated objects
    /// </summary>
    interface IDataSourceDeserializer
    {
        /// <summary>
        /// Gets and sets the deserialization target for this deserializer
        /// </summary>
        IDeserializationTarget DeserializationTarget { get; set; }

        /// <summary>
        /// Returns the data in an external representation as a list of dynamically generated objects
        /// </summary>
        /// <param name="serializedData">Stream with data in the external representation</param>
        /// <returns>A list of objects</returns>
        /// <remarks>
        /// In case the deserialization method of any of the classes extending this one
        /// yield-returns its data, the FillDataBuffer method cannot call disposal
        /// of the stream on its own, since the MoveNext call of the enumeration will still need
        /// the stream
        /// </remarks>
        IEnumerable Deserialize(System.IO.Stream serializedData);
    }
}

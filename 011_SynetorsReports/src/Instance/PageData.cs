/*
 * Holds one Page together with serialized data sources kept as byte arrays keyed by Guid, stored
 * with AddSerializedDataSource and read back with GetSerializedDataSource.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Synetors.Reports.Instance;
namespace Synetors.Reports.Instance
{
    internal class PageData
    {
        internal Page Page { get; set; }
        internal byte[] GetSerializedDataSource(Guid serializedDataSourceId)
        {
            byte[] serializedDataSource;
            // An unknown id gives null, and so does an id stored with a null array.
            if (this._serializedDataSources.TryGetValue(serializedDataSourceId, out serializedDataSource))
            {
                return this._serializedDataSources[serializedDataSourceId];
            }
            return null;
        }
        internal void AddSerializedDataSource(Guid serializedDataSourceId, byte[] serializedDataSource)
        {
            // Dictionary.Add throws ArgumentException if the id is already present.
            this._serializedDataSources.Add(serializedDataSourceId, serializedDataSource);
        }
        private readonly IDictionary<Guid, byte[]> _serializedDataSources = new Dictionary<Guid, byte[]>();
    } // class PageData
} // namespace Synetors.Reports.Instance

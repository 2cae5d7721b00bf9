/*
 * Saves and restores serialized data sources as byte arrays in an IReportStorage. Each entry is
 * stored under the fixed module name "DATA" and keyed by the GUID's default string form, so
 * AddDataSource and GetDataSource with the same id refer to the same entry.
 */
using System;

namespace Synetors.Reports.Engine
{
    internal class SerializedDataSourcesManager : ISerializedDataSourcesManager
    {
        private readonly IReportStorage _storage;
        /// <summary>
        /// Groups all serialized data sources under one module name within the storage.
        /// </summary>
        private const string ModuleName = "DATA";

        public SerializedDataSourcesManager(IReportStorage storage)
        {
            _storage = storage;
        }

        #region ISerializedDataSourcesManager Members

        public void AddDataSource(Guid dataSourceId, byte[] serializedDataSource)
        {
            _storage.Save<byte[]>(ModuleName, dataSourceId.ToString(), serializedDataSource);
        }

        public byte[] GetDataSource(Guid dataSourceId)
        {
            return _storage.Restore<byte[]>(ModuleName, dataSourceId.ToString());
        }

        #endregion
    }
}

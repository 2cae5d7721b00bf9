/*
 * Contract for writing a report data source's required fields to a stream through a settable
 * serialization target.
 */
using System.Collections.Generic;
using System.IO;

namespace Synetors.Reports.Engine.Data
{
    interface IDataSourceSerializer
    {
        ISerializationTarget SerializationTarget { get; set; }

        void Serialize(System.IO.Stream targetStream, IReportDataSource reportDataSource, ICollection<string> requiredFields);
    }
}

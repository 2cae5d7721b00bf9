/*
 * Reads and writes report data sources as XML through the enumerable serializer classes. Serialize
 * writes a data source and its required field names to the caller's stream. The two Deserialize
 * overloads read from a byte array or from a file, each through a stream they open and dispose
 * within the call. GetDataSourceAsArray loads a whole file into a byte array.
 */
using System.IO;
using System.Collections;
using System.Collections.Generic;

namespace Synetors.Reports.Engine.Data
{
    internal static class DataSourceSerializerHelper
    {
        public static void Serialize(Stream targetStream, IReportDataSource reportDataSource, ICollection<string> requiredFields)
        {
            DataContract.NotNull(targetStream, "targetStream");
            DataContract.NotNull(targetStream, "reportDataSource");
            var serializer = new EnumerableDataSourceSerializer
            {
                SerializationTarget = new XmlSerializationTarget(),
            };
            serializer.Serialize(targetStream, reportDataSource, requiredFields);
        }

        public static IEnumerable Deserialize(byte[] serializedDataSource)
        {
            DataContract.NotNull(serializedDataSource, "serializedDataSource");
            var serializer = new EnumerableDataSourceDeserializer
            {
                DeserializationTarget = new XmlDeserializationTarget(),

            };
            using (var memoryStream = new MemoryStream(serializedDataSource))
            {
                return serializer.Deserialize(memoryStream);
            }
        }

        public static IEnumerable Deserialize(string dataSourceFileName)
        {
            DataContract.NotNull(dataSourceFileName, "dataSourceFileName");
            var serializer = new EnumerableDataSourceDeserializer
            {
                DeserializationTarget = new XmlDeserializationTarget()
            };
            // The file is opened read-only with FileShare.Read, so other readers may open it at
            // the same time.
            using (var fileStream = new FileStream(dataSourceFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                return serializer.Deserialize(fileStream);
            }
        }

        public static byte[] GetDataSourceAsArray(string dataSourceFileName)
        {
            DataContract.NotNull(dataSourceFileName, "dataSourceFileName");

            using (var fileStream = new FileStream(dataSourceFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                // Copies the file in 16 KB chunks. Read returning 0 marks the end, and each Write
                // uses the count actually read, because the last chunk can be shorter.
                var buffer = new byte [16 * 1024];
                using (var memoryStream = new MemoryStream())
                {
                    int length;
                    while ((length = fileStream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        memoryStream.Write(buffer, 0, length);
                    }
                    return memoryStream.ToArray();
                }
            }
        }
    }
}

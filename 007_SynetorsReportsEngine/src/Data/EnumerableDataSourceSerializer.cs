/*
 * Writes a report data source to a stream through a pluggable serialization target. It writes
 * metadata for the required fields first, then each cursor record as a begin, fields, end group,
 * and finally releases the target's resources. The target must be assigned before Serialize is
 * called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Synetors.Reports.Engine.Data
{
	class EnumerableDataSourceSerializer : IDataSourceSerializer
	{
		private ISerializationTarget _serializationTarget;

		public ISerializationTarget SerializationTarget 
		{ 
			get 
			{ 
				return _serializationTarget; 
			} 
			set 
			{ 
				_serializationTarget = value; 
			} 
		}

		public void Serialize(Stream targetStream, IReportDataSource reportDataSource, ICollection<string> requiredFields)
		{
			DataContract.NotNull(targetStream, "targetStream");
			DataContract.NotNull(reportDataSource, "reportDataSource");

			_serializationTarget.Initialize(targetStream);

			_serializationTarget.SerializeMetadata(reportDataSource.CurrentModelDataSource, requiredFields);

			IReportDataSourceCursor cursor = reportDataSource.GetCursor();
			
			while (cursor.MoveNext())
			{
				_serializationTarget.BeginSerializeRecord();

				var dataItem = cursor.CurrentRecord();
				// Properties are read from each record's runtime type, so records of differing
				// types each contribute their own matching properties.
				var props = dataItem.GetType().GetProperties();

				foreach (PropertyInfo prop in props)
				{
					// Only public properties named in requiredFields are written, in the order
					// GetProperties returns them rather than the order of requiredFields.
					if (requiredFields.Contains(prop.Name))
					{
						_serializationTarget.SerializeField(prop.Name, prop.GetValue(dataItem, null));
					}
				}

				_serializationTarget.EndSerializeRecord();
			}

			_serializationTarget.ReleaseResources();
		}
	}
}

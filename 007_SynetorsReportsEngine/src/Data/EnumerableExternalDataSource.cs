/*
 * Holds a named data set for the report engine, routing data that fails the generic IEnumerable<>
 * check through EnumerableAdapter so it can be enumerated as IEnumerable<object>.
 */
using System.Collections;
using System.Collections.Generic;

namespace Synetors.Reports.Engine.Data
{
	class EnumerableExternalDataSource : IExternalDataSource
	{
		private readonly string _dataSourceName;
		private readonly IEnumerable _data;

		internal EnumerableExternalDataSource(string dataSourceName, IEnumerable data)
		{
			_dataSourceName = dataSourceName;

			// data must not be null, since GetType is called on it.
			var dataType = data.GetType();
			if(dataType.IsGenericType && dataType.GetGenericTypeDefinition() == typeof(IEnumerable<>))
			{
				_data = data;
			}
			else
			{
				// if we don't convert to a generic IEnumerable
				// filtering expressions will not run
				_data = new EnumerableAdapter(data);
			}
		}

		public string DataSourceName
		{
			get { return _dataSourceName; }
		}

		public IEnumerable Data
		{
			get { return _data; }
		}
	}
}

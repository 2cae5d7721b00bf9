/*
 * Describes one data request: the report data source id, a key expression, and the field names to
 * load.
 */
using System;
using System.Collections.Generic;

namespace Synetors.Reports.Engine
{
	internal class DataStoreRequirement
	{
		public Guid ReportDataSourceId { get; set; }

		public string Expression { get; set; }

		public ICollection<string> RequiredFields { get; set; }
	}
}

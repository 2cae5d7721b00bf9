/*
 * Maps a scope name to the first data source whose name equals it, ignoring case with ordinal
 * comparison, and returns null otherwise; GenericProcessingSchemeBuilder treats that null as an
 * aggregate not tied to any data source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Synetors.Reports.Expressions;

namespace Synetors.Reports.Engine
{
	internal class ScopeResolver : IScopeResolver
	{
		private readonly IEnumerable<DataSource> _dataSources;

		internal ScopeResolver(IEnumerable<DataSource> dataSources)
		{
			DataContract.NotNull(dataSources, "dataSources");
			_dataSources = dataSources;
		}

		#region IScopeResolver members

		public object Resolve(string scope)
		{
			DataSource ds = _dataSources.FirstOrDefault(ds1 => ds1.Name.Equals(scope, StringComparison.OrdinalIgnoreCase));
			if (ds != null)
			{
				return ds;
			}

			return null;
		}
		#endregion
	}
}

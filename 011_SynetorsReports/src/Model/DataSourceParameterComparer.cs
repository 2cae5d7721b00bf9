using System;
using System.Collections.Generic;
namespace Synetors.Reports
{
    /// <summary>
    /// Two data source parameters are the same when name, type and value expression match, as
    /// ObjectDataSource.Unchanged needs.
    /// </summary>
    internal class DataSourceParameterComparer : IEqualityComparer<DataSourceParameter>
    {
        public bool Equals(DataSourceParameter x, DataSourceParameter y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (x == null || y == null) return false;
            return string.Equals(x.Name, y.Name, StringComparison.Ordinal)
                && string.Equals(x.Type, y.Type, StringComparison.Ordinal)
                && string.Equals(x.Value, y.Value, StringComparison.Ordinal);
        }

        public int GetHashCode(DataSourceParameter obj)
        {
            return obj == null || obj.Name == null ? 0 : obj.Name.GetHashCode();
        }
    }
}

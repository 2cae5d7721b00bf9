using System;
using System.Collections.Generic;
namespace Synetors.Reports
{
    /// <summary>
    /// Two fields are the same when name and type name match, as ObjectDataSource.Unchanged needs.
    /// </summary>
    internal class FieldComparer : IEqualityComparer<Field>
    {
        public bool Equals(Field x, Field y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (x == null || y == null) return false;
            return string.Equals(x.Name, y.Name, StringComparison.Ordinal)
                && string.Equals(x.FieldTypeString, y.FieldTypeString, StringComparison.Ordinal);
        }

        public int GetHashCode(Field obj)
        {
            return obj == null || obj.Name == null ? 0 : obj.Name.GetHashCode();
        }
    }
}

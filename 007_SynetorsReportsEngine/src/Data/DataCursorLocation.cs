/*
 * Identifies a data cursor position by its ordered path of group items, so two locations are equal
 * only when they hold the same items in the same order.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace Synetors.Reports.Engine.Data
{
    internal class DataCursorLocation : IDataCursorLocation
    {
        readonly IEnumerable<IGroupItem> _groupByDataContexts;

        public DataCursorLocation(IEnumerable<IGroupItem> groupByDataContexts)
        {
            _groupByDataContexts = groupByDataContexts;
        }

        public IEnumerable<IGroupItem> Path
        {
            get { return _groupByDataContexts; }
        }

        /// <summary>
        /// The hash is the unchecked sum of the element hashes, so it ignores order; paths that
        /// Equals accepts hold the same elements and therefore share a hash.
        /// </summary>
        public override int GetHashCode()
        {
            return _groupByDataContexts.Aggregate(0, (sum, x) => unchecked(sum + x.GetHashCode()));
        }

        public override bool Equals(object obj)
        {
            // Try as much as you need to determine true negative and fail fast
            var right = obj as DataCursorLocation;
            if (right == null) return false;
            
            // Check obvious negative facts - different depth is a different position already
            if (_groupByDataContexts.Count() != right._groupByDataContexts.Count()) return false;

            var rightPath = right._groupByDataContexts.ToArray();
            var index = 0;
            foreach (var leftGroup in _groupByDataContexts)
            {
                // With interface-typed operands, != compares references, so distinct group objects
                // never match even when they hold the same data.
                if (leftGroup != rightPath[index]) return false;
                index++;
            }
          
            return true;
        }
    }
}

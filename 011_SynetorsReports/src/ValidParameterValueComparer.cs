using System;
using System.Collections.Generic;

namespace Synetors.Reports
{
    /// <summary>
    /// A ValidParameterValue comparer for Linq
    /// </summary>
    internal class ValidParameterValueComparer : IEqualityComparer<ValidParameterValue>
    {
        /// <summary>
        /// Checks if ValidParameterValue x is equal to ValidParameterValue y
        /// </summary>
        /// <param name="x">First ValidParameterValue to compare</param>
        /// <param name="y">Second ValidParameterValue to compare</param>
        /// <returns>True if equal, false otherwise</returns>
        public bool Equals(ValidParameterValue x, ValidParameterValue y)
        {
            //Special case
            if (Object.ReferenceEquals(x, y))
            {
                // The same instance, or two nulls, count as equal before any field is read.
                return true;
            }

            //Check if x or y is null
            if (Object.ReferenceEquals(x, null) || Object.ReferenceEquals(y, null))
            {
                // Exactly one side is null here, so they cannot be equal.
                return false;
            }

            //Compare the fields
            bool res = false;
            // Labels match only by exact ordinal text, so case or culture differences make values
            // unequal.
            res = x.Label.Equals(y.Label, StringComparison.Ordinal);
            res &= x.Value.Equals(y.Value);
            return res;
        }

        /// <summary>
        /// Gets the has code of the specified ValidParameterValue
        /// </summary>
        /// <param name="obj">The ValidParameterValue to get has code of</param>
        /// <returns>Hash code</returns>
        public int GetHashCode(ValidParameterValue obj)
        {
            if (!Object.ReferenceEquals(obj, null))
            {
                // The hash comes from Label and Value, the same fields Equals uses.
                int labelHash = obj.Label == null ? 0 : obj.Label.GetHashCode();
                int valueHash = Object.ReferenceEquals(obj.Value, null) ? 0 : obj.Value.GetHashCode();
                return labelHash ^ valueHash;
            }
            // Null hashes to zero so a null element in a sequence does not throw.
            return 0;
        }
    }
}

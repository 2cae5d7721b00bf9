#region Using Directives

using System.Collections.Generic;

#endregion

namespace System.Collections
{
    /// <summary>
    /// This is a minimal Hashtable with object keys and values, built on Dictionary. Unlike the
    /// non-generic Hashtable, looking up a missing key with the indexer throws KeyNotFoundException
    /// instead of returning null.
    /// </summary>
    internal class Hashtable : Dictionary<object, object>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Hashtable"/> class.
        /// </summary>
        /// <param name="capacity">The capacity.</param>
        public Hashtable(int capacity) : base(capacity) { }
    }
}

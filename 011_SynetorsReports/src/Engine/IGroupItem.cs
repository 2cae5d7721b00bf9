/*
 * One node of a grouping tree: the group value, record count, first record and its type, nested
 * subgroups and records. It also holds a per-group cache of values keyed by the expression object.
 */
using System;
using System.Collections.Generic;

namespace Synetors.Reports.Engine
{
    #region IGroupItem
	
	internal interface IGroupItem
	{
	    #region Properties
        int Count { get; set; }

        object Value { get; set; }

		object FirstItem
		{
			get;
			set;
		}

		Type ItemType
		{
			get;
			set;
		}

		IEnumerable<IGroupItem> Subgroups { get; set; }

		System.Collections.IEnumerable Records
		{
			get;
			set;
		}

	    #endregion // Properties

		void AddCachedValue( object expression, object value );

		/// <summary>
		/// The out parameter carries the cached value; the bool result tells whether one was found.
		/// </summary>
		bool TryGetCachedValue( object expression, out object value );
	}
	
	#endregion // IGroupItem
}

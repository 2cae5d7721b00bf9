/*
 * Composite group key: an ordered list of key parts built up with AddKey. Two keys are equal when
 * they have the same length and each pair of parts matches by reference or object.Equals.
 * GroupKeyComparer lends that equality to hashed collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Synetors.Reports.Engine.Data.Linq
{
	internal class GroupKey
	{
		IList<object> _keys;
		
		public object[] Key
		{
			get { return _keys.ToArray(); }
			// The setter copies the array into a new list and the getter returns a new array, so
			// callers can't change the stored parts through Key.
			set { _keys = new List<object>(value); }
		}
		
		public GroupKey()
		{
			_keys = new List<object>();
		}

		public GroupKey AddKey(object key)
		{
			_keys.Add(key);
			return this;
		}

		public override bool Equals(object obj)
		{
			var groupKey = obj as GroupKey;
			return groupKey != null && Equals(groupKey);
		}

		public bool Equals(GroupKey other)
		{
			if (Key.Count() != other.Key.Count())
			{
				return false;
			}

			for (int i = 0; i < Key.Count(); i++)
			{
				if (Key[i] != other.Key[i] && !object.Equals(Key[i], other.Key[i]))
				{
					return false;
				}
			}

			return true;
		}

		public override int GetHashCode()
		{
			// Null parts are left out of the XOR, so keys (a, null) and (a) hash alike, while
			// Equals still tells them apart by length.
			return Key.Aggregate(0, (r, n) => n == null ? r : r ^ n.GetHashCode());
		}

		public override string ToString()
		{
			return Key.Aggregate(string.Empty, (r, k) => string.IsNullOrEmpty(r) ? Convert.ToString(k) : (r + ", " + k));
		}

	}

	internal class GroupKeyComparer : IEqualityComparer<GroupKey>
	{

		#region IEqualityComparer<GroupKey> Members

		public bool Equals( GroupKey x, GroupKey y )
		{
			DataContract.NotNull( x, "x" );
			DataContract.NotNull( y, "y" );

			return x.Equals( y );
		}

		public int GetHashCode( GroupKey x )
		{
			DataContract.NotNull( x, "x" );

			return x.GetHashCode( );
		}

		#endregion
	}
}

/*
 * Holds one group of a possibly nested grouping: a composite key plus children that are either
 * more GroupItem nodes or the raw records. Records flattens the tree into leaf records and Count
 * counts them. Equality and hashing go by Key alone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Synetors.Reports.Engine.Data.Linq
{
	internal class GroupItem
	{
		public GroupKey Key { get; set; }

		public int Count
		{
			get
			{
				// Counts by enumerating Records, so a nested group walks every leaf record on each
				// call.
				return Records.OfType<object>().Count();
			}
		}
		public GroupKey Value { get { return Key; } }

		public IQueryable Children { get; set; }
		public IQueryable Subgroups
		{
			get
			{
				// Children that are already groups are the subgroups; otherwise a keyed group
				// yields one keyless GroupItem wrapping the same children, and a keyless group
				// yields null, which ends the descent.
				if (Children.ElementType == typeof(GroupItem))
				{
					return Children;
				}
				return Key != null ? Enumerable.Repeat(new GroupItem(null, Children), 1).AsQueryable() : null;
			}
		}

		public GroupItem()
		{
			Key = null;
			Children = null;
		}

		public GroupItem(GroupKey key, IEnumerable items)
		{
			Key = key;
			Children = items as IQueryable ?? items.AsQueryable();
		}

		public IEnumerable Records
		{
			get
			{
				if (Children.ElementType == typeof(GroupItem))
				{
					foreach (var group in Children.OfType<GroupItem>())
						foreach (var r in group.Records)
							yield return r;
				}
				else
				{
					foreach (var item in (IEnumerable)Children)
						yield return item;
				}
			}
		}

		public override int GetHashCode()
		{
			return Key.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			var group = obj as GroupItem;
			return group != null && Equal(group);
		}

		public bool Equal(GroupItem other)
		{
			return Key.Equals(other.Key);
		}

		public override string ToString()
		{
			return string.Concat("Key: ", Key, ", Children: ", Children.Cast<object>().Count());
		}
	}
}

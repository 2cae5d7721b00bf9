using System;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;

namespace Synetors.Reports.Engine.Data.Linq
{
	internal static class GroupByContext
	{
		/// <summary>
		/// Groups the query by the given key selectors into nested groups, then copies each
		/// top-level group into a GroupByDataContext so it can cache aggregates.
		/// </summary>
		internal static IEnumerable<IGroupItem> Group<T>(
			IQueryable<T> query,
			IList<Expression<Func<T, object>>> groupByProperties,
			Expression<Func<IGrouping<object, T>, bool>> havingExpression,
			IEnumerable<SortExpressionHelper> sortExpressionHelpers)
		{
			IEnumerable<IGroupItem> result = query.GroupByMany(havingExpression, sortExpressionHelpers, groupByProperties.ToArray());
			
			var newResult = new List<IGroupItem>();
			foreach ( IGroupItem item in result )
			{
				newResult.Add( new GroupByDataContext
				              	{
				              		Records = item.Records,
				              		Value = item.Value,
				              		Count = item.Count,
									FirstItem = item.FirstItem,
				              		ItemType = item.ItemType,
				              		Subgroups = item.Subgroups.ToList()
				              	} );
			}

			return newResult;
		} 
	}

	internal class GroupByDataContext : IGroupItem
	{
		/// <summary>
		/// Keys are compared by their ToString text, so two expression objects that print the same
		/// share one cached total.
		/// </summary>
		readonly IDictionary<object, object> _aggregationsCache = new Dictionary<object, object>( new  ExpressionComparer( )  ) ;
		private class ExpressionComparer : IEqualityComparer<object>
		{
			#region IEqualityComparer<object> Members

			bool IEqualityComparer<object>.Equals(object x, object y)
			{
				// Null never equals anything, including another null, so a null key can be stored
				// but never found.
				return ( null != x && null != y &&  x.ToString() == y.ToString() ) ;
			}

			int IEqualityComparer<object>.GetHashCode(object obj)
			{
				if ( null != obj )
					return obj.ToString().GetHashCode();
				return 0;
			}

			#endregion
		}

		#region Members of IGroupItem

		private System.Collections.IEnumerable _records;

		private IEnumerable<IGroupItem> _subgroups;

		/// <summary>
		/// The number of records the group has.
		/// </summary>
		public int Count { get; set; }

		/// <summary>
		/// Represents the records for the groups.
		/// </summary>
		public System.Collections.IEnumerable Records {
			// A group holds either its own records or subgroups, never both. With subgroups, the
			// records are the concatenation of the subgroups' records, cast to ItemType so callers
			// get a typed sequence.
			get
			{
				if (_subgroups == null)
				{
					return _records;
				}

				IEnumerable<object> subgroupRecords = _subgroups.SelectMany(g => g.Records.Cast<object>());
				var method = typeof(Enumerable).GetMethod("Cast").MakeGenericMethod(ItemType);
				return method.Invoke(null, new object[] { subgroupRecords })as System.Collections.IEnumerable;
			}
			set
			{
				// Once subgroups exist, assigned records only update FirstItem and are not stored.
				if (_subgroups != null && value != null)
				{
					FirstItem = value.Cast<object>().FirstOrDefault();
					_records = null;
				}
				else
				{
					_records = value;
				}
			}
		} 
		/// <summary>
		/// The subgroups of this group.
		/// <remarks>
		/// There are two levels of grouping. In the top level we have first level subgroups.
		/// In the records - all records grouped by the first group criteria. In the first levels are the second level subgroups with records grouped by the second group criteria.
		/// That means if second level group is set, first level must be also. 
		/// </remarks>
		/// </summary>
		public IEnumerable<IGroupItem> Subgroups {
			get
			{
				return _subgroups;
			}
			set 
			{
				// Setting subgroups discards directly held records but keeps their first item as
				// FirstItem.
				if (value != null && _records != null)
				{
					FirstItem = _records.Cast<object>().FirstOrDefault();
					_records = null;
				}

				_subgroups = value;
			}
		}
		/// <summary>
		/// The value or key of the group.
		/// </summary>
		public object Value { get; set; }
		/// <summary>
		/// The first record of the group if any.
		/// <remarks>
		/// Every group has it's records, so the first record is the representative of the group.
		/// </remarks>
		/// </summary>
		public object FirstItem { get; set; }
		/// <summary>
		/// Type of the records.
		/// </summary>
		public Type ItemType { get; set; }

		#endregion

		#region IGroupItem Members

		public void AddCachedValue( object expression, object value )
		{
			_aggregationsCache[ expression ] = value ;
		}

		public bool TryGetCachedValue( object expression, out object value )
		{
			return _aggregationsCache.TryGetValue( expression, out value ) ;
		}

		#endregion
	}
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Synetors.Reports.Engine.Data.Linq
{
	internal static class GroupByManyExtensions
	{
		/// <summary>
		/// Groups the records by the first key selector, keeps the groups that pass the having
		/// filter, sorts them by the sort expressions (made over the groups) and groups each one's
		/// records again by the next selector. A group of the last level holds its records in one
		/// unkeyed subgroup (Value null), which marks it as a leaf.
		/// </summary>
		internal static IEnumerable<IGroupItem> GroupByMany<T>(
			this IQueryable<T> query,
			Expression<Func<IGrouping<object, T>, bool>> havingExpression,
			IEnumerable<SortExpressionHelper> sortExpressionHelpers,
			params Expression<Func<T, object>>[] groupSelectors)
		{
			IQueryable<IGrouping<object, T>> groups = query.GroupBy(groupSelectors[0]);
			if (havingExpression != null)
			{
				groups = groups.Where(havingExpression);
			}
			groups = SortContext.Sort(groups, sortExpressionHelpers);

			var result = new List<IGroupItem>();
			foreach (IGrouping<object, T> group in groups)
			{
				var records = group.ToList();
				var subgroups = groupSelectors.Length > 1
					? records.AsQueryable().GroupByMany(havingExpression, sortExpressionHelpers, groupSelectors.Skip(1).ToArray())
					: new IGroupItem[] { new GroupByDataContext { Records = records, Count = records.Count, FirstItem = records.FirstOrDefault(), ItemType = typeof(T) } };
				result.Add(new GroupByDataContext
				           	{
				           		Value = group.Key,
				           		Count = records.Count,
				           		ItemType = typeof(T),
				           		Subgroups = subgroups.ToList(),
				           		FirstItem = records.FirstOrDefault()
				           	});
			}

			return result;
		}
	}
}

/*
 * Translates report expressions into LINQ expression trees and applies them to a queryable view of
 * one typed item sequence. SetItemsSource must run first, since every other method reads
 * _itemsSource. ProcessFilters replaces that field with the filtered query, so grouping and
 * sorting called afterwards see only the filtered items. Group filters are folded into one
 * short-circuit AND that tests each grouping. Sort requirements become one OrderBy followed by
 * ThenBy calls, or are handed to GroupByContext for grouped data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Synetors.Reports.Expressions;
using Expression = System.Linq.Expressions.Expression;

namespace Synetors.Reports.Engine.Data.Linq
{
    /// <summary>
    /// Lets callers drive a manager without knowing its element type.
    /// </summary>
    internal abstract class LinqDataManagerBase
    {
        public abstract IQueryable ProcessFilters(IEnumerable<Synetors.Reports.Expressions.Expression> filters);

        public abstract IEnumerable<IGroupItem> ProcessGroupBy(
            IEnumerable<Synetors.Reports.Expressions.Expression> groupByProperties,
            IEnumerable<Synetors.Reports.Expressions.Expression> groupByFilters,
            IEnumerable<ISortDataRequirement> sortDataRequirements);

        public abstract IQueryable ProcessSort(IEnumerable<ISortDataRequirement> sortProperties);
    }

    internal class LinqDataManager<T> : LinqDataManagerBase
    {
        private readonly IEvaluationContext _evaluationContext;
        /// <summary>
        /// Current query; it stays null until SetItemsSource runs, and each ProcessFilters call
        /// narrows it.
        /// </summary>
        private IQueryable<T> _itemsSource;

        public LinqDataManager(IEvaluationContext evaluationContext)
        {
            _evaluationContext = evaluationContext;
        }

        public void SetItemsSource(IEnumerable<T> itemsSource)
        {
            _itemsSource = itemsSource.AsQueryable();
        }

        public override IQueryable ProcessFilters(IEnumerable<Synetors.Reports.Expressions.Expression> filters)
        {
            foreach (Synetors.Reports.Expressions.Expression expression in filters)
            {
                // Filter expressions are generated per element (isOverGrouping false), so the
                // lambda takes a single T.
                LambdaExpression linqExpression = (LambdaExpression)GenerateLinqExpression(expression, false);
                // The generated lambda gives its value as an object; as for the group filters, it
                // is read as a bool. Successive filters are combined as AND.
                _itemsSource = _itemsSource.Where(Expression.Lambda<Func<T, bool>>(Expression.Convert(linqExpression.Body, typeof(bool)), linqExpression.Parameters));
            }

            // Filters accumulate across calls because each Where is stacked on the stored query.
            return _itemsSource;
        }

        public override IEnumerable<IGroupItem> ProcessGroupBy(
            IEnumerable<Synetors.Reports.Expressions.Expression> groupByProperties,
            IEnumerable<Synetors.Reports.Expressions.Expression> groupByFilters,
            IEnumerable<ISortDataRequirement> sortDataRequirements)
        {
            // Each group key is boxed to object so keys of different types share one Func<T,
            // object> signature; expressions that do not yield a lambda are skipped.
            List<Expression<Func<T, object>>> typedGroupByProperties = new List<Expression<Func<T, object>>>();
            foreach (Synetors.Reports.Expressions.Expression expression in groupByProperties)
            {
                LambdaExpression expr = GenerateLinqExpression(expression, false) as LambdaExpression;
                if (expr != null)
                {
                    UnaryExpression uniExpr = System.Linq.Expressions.Expression.Convert(expr.Body, typeof(object));
                    Expression<Func<T, object>> typedExpression = System.Linq.Expressions.Expression.Lambda<Func<T, object>>(uniExpr, expr.Parameters);
                    typedGroupByProperties.Add(typedExpression);
                }
            }

            IEnumerable<SortExpressionHelper> sortExpressionHelperList;

            Synetors.Reports.Expressions.Expression tempExpression;
            // Sort keys for grouped data are generated in grouping mode against IGrouping<object,
            // T> rather than single items.
            sortExpressionHelperList = GetSortExpressionHelperList(sortDataRequirements, true);
            if (groupByFilters != null && groupByFilters.Count() > 0)
            {
                tempExpression = null;
                // Folding from the end nests to the right: filters [f1, f2, f3] become And(f1,
                // And(f2, f3)).
                foreach (Synetors.Reports.Expressions.Expression expression in groupByFilters.Reverse())
                {
                    if (tempExpression == null)
                    {
                        tempExpression = expression;
                    }
                    else
                    {
                        Synetors.Reports.Expressions.AndExpression andExp = new Synetors.Reports.Expressions.AndExpression()
                        { LeftOperand = expression, RightOperand = tempExpression, ShortCircuit = true, ResultType = Synetors.Reports.Expressions.ReflectionType.GetBoolType() };
                        tempExpression = andExp;
                    }
                }

                // The combined filter becomes a bool predicate on each grouping; with no group
                // filters, a null predicate is passed instead.
                Expression<Func<IGrouping<object, T>, object>> expr = GenerateLinqExpression(tempExpression, true) as Expression<Func<IGrouping<object, T>, object>>;
                Expression<Func<IGrouping<object, T>, bool>> predicate = Expression.Lambda(Expression.Convert(expr.Body, typeof(bool)), expr.Parameters.ToArray()) as Expression<Func<IGrouping<object, T>, bool>>;

                return GroupByContext.Group<T>(this._itemsSource, typedGroupByProperties, predicate, sortExpressionHelperList);
            }
            else
            {
                return GroupByContext.Group<T>(this._itemsSource, typedGroupByProperties, null, sortExpressionHelperList);
            }
        }

        /// <summary>
        /// Sorting uses the current, possibly filtered, query, with keys generated per element.
        /// </summary>
        public override IQueryable ProcessSort(IEnumerable<ISortDataRequirement> sortDataRequirementsList)
        {
            IEnumerable<SortExpressionHelper> sortExpressionHelperList = GetSortExpressionHelperList(sortDataRequirementsList, false);
            return SortContext.Sort<T>(_itemsSource, sortExpressionHelperList);
        }

        /// <summary>
        /// A new evaluator is created per call; the element type comes from the current query and
        /// the grouping type is fixed as IGrouping&lt;object, T&gt;.
        /// </summary>
        private Expression GenerateLinqExpression(Synetors.Reports.Expressions.Expression expression, bool isOverGrouping)
        {
            IExpressionEvaluator evaluator = new ExpressionEvaluator(_evaluationContext);
            return evaluator.GenerateLinqExpression(expression, _itemsSource.ElementType, typeof(IGrouping<object, T>), isOverGrouping);
        }

        private IEnumerable<SortExpressionHelper> GetSortExpressionHelperList(IEnumerable<ISortDataRequirement> sortDataRequirements, bool isOverGrouping)
        {
            // The order of the requirements is kept and becomes the sort priority.
            List<SortExpressionHelper> sortExpressionHelperList = new List<SortExpressionHelper>();
            foreach (ISortDataRequirement sortDataRequirement in sortDataRequirements)
            {
                SortExpressionHelper sortExpressionHelper = new SortExpressionHelper()
                {
                    SortExpression = GenerateLinqExpression(sortDataRequirement.Expression, isOverGrouping),
                    IsDescending = sortDataRequirement.IsDesc
                };
                sortExpressionHelperList.Add(sortExpressionHelper);
            }
            return sortExpressionHelperList;
        }
    }

    internal class SortExpressionHelper
    {
        internal Expression SortExpression { get; set; }
        internal bool IsDescending { get; set; }
    }

    internal static class SortContext
    {
        /// <summary>
        /// Keys [A descending, B] give OrderByDescending(A).ThenBy(B); with no keys, the query is
        /// returned unchanged.
        /// </summary>
        public static IQueryable<T> Sort<T>(
            IQueryable<T> query,
            IEnumerable<SortExpressionHelper> sortProperties)
        {
            SortExpressionHelper sortExpressionHelper = sortProperties.FirstOrDefault();
            IOrderedQueryable<T> orderedQuery = null;

            if (sortExpressionHelper != null) // there is at least on sort property
            {
                Expression<Func<T, object>> sortExpression = BuildAccessor<T>(sortExpressionHelper.SortExpression);
                orderedQuery = sortExpressionHelper.IsDescending
                                    ? query.OrderByDescending(sortExpression)
                                    : query.OrderBy(sortExpression);

                foreach (SortExpressionHelper sortProperty in sortProperties.Skip(1))
                {
                    sortExpression = BuildAccessor<T>(sortProperty.SortExpression);
                    orderedQuery = sortProperty.IsDescending
                                    ? orderedQuery.ThenByDescending(sortExpression)
                                    : orderedQuery.ThenBy(sortExpression);
                }
            }

            return orderedQuery ?? query;
        }

        private static Expression<Func<T, object>> BuildAccessor<T>(Expression typedExpression)
        {
            // Boxes the lambda body to object and reuses its first parameter, so any key type fits
            // Func<T, object>.
            LambdaExpression lambdaExpression = (LambdaExpression)typedExpression;
            UnaryExpression uniExpr = Expression.Convert(lambdaExpression.Body, typeof(object));
            return Expression.Lambda<Func<T, object>>(uniExpr, new ParameterExpression[] { lambdaExpression.Parameters[0] });
        }
    }
}

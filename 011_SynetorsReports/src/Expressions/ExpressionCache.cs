using System.Collections.Generic;
using System.Linq;

namespace Synetors.Reports.Expressions
{
    /// <summary>
    /// Defines the interface used by the expression evaluator for caching expression values.
    /// </summary>
    internal class ExpressionCache : IExpressionCache
    {
        private readonly IDictionary<DataSource, IList<GroupCache>> _dataSourceCache;

        public ExpressionCache()
        {
            this._dataSourceCache = new Dictionary<DataSource, IList<GroupCache>>();
        }

        /// <summary>
        /// Tries to get a value from the cache.
        /// </summary>
        /// <param name="targetDataSource">The target data source.</param>
        /// <param name="groupPath">The group path.</param>
        /// <param name="expression">The expression.</param>
        /// <param name="value">The value of the specified expression.</param>
        /// <returns>
        /// <c>True</c> if the value has been found, <c>false</c> otherwise.
        /// </returns>
        public bool TryGetValue(DataSource targetDataSource, IEnumerable<object> groupPath, Expression expression, out EvaluationResult value)
        {
            IList<GroupCache> groupCaches;

            // Each cache is keyed by data source reference, then by group path compared element by
            // element in order.
            if(!this._dataSourceCache.TryGetValue(targetDataSource, out groupCaches)) 
            {
                value = null;
                return false;
            }

            GroupCache groupCache = 
                (from gv in groupCaches
                 where gv.GroupValue.SequenceEqual<object>(groupPath) 
                 select gv).FirstOrDefault();

            if (groupCache != null)
            {
                return groupCache.TryGetValue(expression, out value);  
            }

            value = null;
            return false;
        }

        /// <summary>
        /// Adds a value in the cache.
        /// </summary>
        /// <param name="targetDataSource">The target data source.</param>
        /// <param name="groupPath">The group path.</param>
        /// <param name="expression">The expression.</param>
        /// <param name="value">The value of the expression..</param>
        public void AddValue(DataSource targetDataSource, IEnumerable<object> groupPath, Expression expression, EvaluationResult value)
        {
            IList<GroupCache> groupCaches;
            if (!this._dataSourceCache.TryGetValue(targetDataSource,out groupCaches))
            {
                groupCaches = new List<GroupCache>();
                this._dataSourceCache.Add(targetDataSource, groupCaches);
            }

            GroupCache groupCache = 
                (from gv in groupCaches 
                 where gv.GroupValue.SequenceEqual<object>(groupPath) 
                 select gv).FirstOrDefault();

            if (groupCache==null)
            {
                groupCache = new GroupCache();
                groupCaches.Add(groupCache);
                // The path is copied into an array, so a lazy or changing sequence cannot alter
                // the key later.
                groupCache.GroupValue = groupPath.ToArray();
            }

            // An indexer is used, so adding the same expression again overwrites the earlier
            // value.
            groupCache.ExpressionCache[expression] = value;
        }

        public void Clear()
        {
            this._dataSourceCache.Clear();
        }
    }

    internal class GroupCache
    {
        public GroupCache()
        {
            this.Subgroups = new List<GroupCache>();
            this.ExpressionCache = new Dictionary<Expression, EvaluationResult>();
        }

        internal IEnumerable<object> GroupValue { get; set; }

        internal IDictionary<Expression, EvaluationResult> ExpressionCache { get; private set; }

        /// <summary>
        /// Subgroups are initialized but not used by ExpressionCache, which keeps all groups in a
        /// flat list.
        /// </summary>
        internal IList<GroupCache> Subgroups { get; private set; }

        internal bool TryGetValue(Expression expression, out EvaluationResult value)
        {
            return this.ExpressionCache.TryGetValue(expression, out value);
        }
    }
}

/*
 * Caches parse results in two levels: the outer dictionary maps an owner object to an
 * ItemExpressionCache, and that cache maps expression text to its ParseResult. Clear(owner) drops
 * every expression cached for that owner at once.
 */
using System.Collections.Generic;

namespace Synetors.Reports.Expressions
{
    internal class ParserCache : IParserCache
    {
        #region Private members

        private readonly IDictionary<object , ItemExpressionCache> _expressionCaches = new Dictionary<object, ItemExpressionCache>();

        #endregion

        #region IParserCache

        public bool TryGetValue(object owner, string expression, out ParseResult parseResult)
        {
            parseResult = null;
            ItemExpressionCache itemCache;

            bool result = _expressionCaches.TryGetValue(owner, out itemCache);
            // When the owner has no cache, the && short-circuits, so itemCache is never read and
            // the method returns false with parseResult left null.
            return result && itemCache.TryGetValue(expression, out parseResult);
        }

        public void Add(object owner, string expression, ParseResult parseResult)
        {
            ItemExpressionCache itemCache;
            // The per-owner cache is created on the first Add for that owner; a null owner makes
            // the dictionary throw ArgumentNullException.
            if (!_expressionCaches.TryGetValue(owner, out itemCache))
            {
                itemCache = new ItemExpressionCache();
                _expressionCaches.Add(owner, itemCache); 
            }

            itemCache.AddCachedExpression(expression, parseResult);
        }

        public void Clear(object owner)
        {
            _expressionCaches.Remove(owner);
        }

        #endregion IParserCache
    }

    internal class ItemExpressionCache
    {
        #region Private members

        private readonly IDictionary<string, ParseResult> _cachedAsts = new Dictionary<string, ParseResult>();

        #endregion Private members

        #region Public methods

        public void AddCachedExpression(string expression, ParseResult parseResult)
        {
            // Indexer assignment, so adding the same expression again replaces the earlier result
            // instead of throwing.
            _cachedAsts[expression] = parseResult;
        }

        public bool TryGetValue(string expression, out ParseResult parseResult)
        {
            return _cachedAsts.TryGetValue(expression, out parseResult);
        }

        #endregion Public methods
    }
}

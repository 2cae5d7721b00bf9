using System;

namespace Synetors.Reports.Expressions
{
    internal sealed partial class LikeFunctionCall
    {
        /// <summary>
        /// The test for one pattern, built once and cached. A pattern whose wildcards stand only
        /// at its ends is tested with StartsWith, EndsWith or Contains as ConvertToRegex allows;
        /// any other pattern with its regex.
        /// </summary>
        internal Func<string, bool> GetMatchFunction(string likeExpression)
        {
            Func<string, bool> matcher;
            if (this._cachedMatchers.TryGetValue(likeExpression, out matcher))
            {
                return matcher;
            }

            bool canUseStartsWith, canUseEndsWith, canUseContains;
            var regex = ConvertToRegex(likeExpression, out canUseStartsWith, out canUseEndsWith, out canUseContains);
            var text = likeExpression.Trim(Wildcard[0]);
            bool wildcardsAtEndsOnly = text.IndexOf(Wildcard, StringComparison.Ordinal) < 0;

            if (wildcardsAtEndsOnly && canUseStartsWith)
                matcher = value => value.StartsWith(text, StringComparison.Ordinal);
            else if (wildcardsAtEndsOnly && canUseEndsWith)
                matcher = value => value.EndsWith(text, StringComparison.Ordinal);
            else if (wildcardsAtEndsOnly && canUseContains)
                matcher = value => value.IndexOf(text, StringComparison.Ordinal) >= 0;
            else
                matcher = regex.IsMatch;

            this._cachedMatchers[likeExpression] = matcher;
            return matcher;
        }
    }
}

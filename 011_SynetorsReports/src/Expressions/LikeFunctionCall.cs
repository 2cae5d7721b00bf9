using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Text;
using System;
using System.Linq;

namespace Synetors.Reports.Expressions
{
	#region LikeFunctionCall

	/// <summary>
	/// Represents the built in Like function call.
	/// Returns a boolean value indicating whether a specified field (first parameter) satisfies
	/// a specified string pattern (second parameter). 
	/// In addition to the classical 'like' operator behavior we also support regular expressions.
	/// A pattern should be in this format: 'regex(expression)'.
	/// <example>'Like(Name, "regex(^[a-zA-Z]+$)")'</example>
	/// </summary>
	internal sealed partial class LikeFunctionCall : FunctionCall
	{
		#region Constants

		/// <summary>
		/// Represents the Wildcard symbol.
        /// </summary>
		private const string Wildcard = "%";

        /// <summary>
        /// An array of the regex symbols.
        /// </summary>
        private static readonly char[] Specials = { '.', '*', '+', '?', '|', '(', ')', '{', '}', ',', '$', '#' };

        /// <summary>
        /// An array of special chars, which won't get escaped.
        /// </summary>
        private static readonly char[] RegexSymbols = { '\\', '[', ']', '-', '^' };

		#endregion // Constants

		#region Properties

		/// <summary>
		/// Gets the cached regex matchers. The keys are the LIKE expression while the values are the compiled matcher.
		/// </summary>
		/// <value>The regex objects cache. The key is the string pattern while the value is a <see cref="Regex"/> instance.</value>
		private readonly IDictionary<string, Func<string, bool>> _cachedMatchers =
			new Dictionary<string, Func<string, bool>>();

		#endregion // Properties

		#region Constructors
		#region Public

		/// <summary>
		/// Initializes an instance of <see cref="LikeFunctionCall"/>
		/// </summary>
		public LikeFunctionCall()
			: base()
		{
            this.FunctionType = Synetors.Reports.Expressions.FunctionType.BuiltIn;

			// initialize the manadatory properties
			this.Name = "Like";
			this.ReturnType = ReflectionType.GetBoolType();
			this.Parameters = new List<Variable>()
				{ 
					new Variable()
					{ 
						Name = "field",
						VariableType = ReflectionType.GetStringType()
					},
					new Variable()
					{ 
						Name = "pattern",
						VariableType = ReflectionType.GetStringType()
					}
				};
		}

		#endregion

		#endregion

		#region FunctionCall

		/// <summary>
		/// Evaluates the function call.
		/// </summary>
		/// <param name="arguments">The passed arguments.</param>
		/// <returns>
		/// The result of the evaluation.
		/// </returns>
		public override object Evaluate(params object[] arguments)
		{
			DataContract.NotNull(arguments, "arguments");

			// check the arguments
			if (2 != arguments.Length)
			{
				// Unlike IsNull and If, a wrong argument count yields false rather than null.
				return false;
			}

			string value = arguments[0] as string;
			string likeExpression = arguments[1] as string;

			if (string.IsNullOrEmpty(value) || string.IsNullOrEmpty(likeExpression))
			{
				// A non-string, null or empty value on either side yields false, so even the
				// pattern "%" does not match an empty field.
				return false;
			}

            return this.GetMatchFunction(likeExpression).Invoke(value);
        }

        /// <summary>
        /// Clears the cached matchers. 
        /// </summary>
        internal void ClearCachedMatchers()
        {
            // Drops every cached matcher. Entries are keyed by the exact pattern text.
            this._cachedMatchers.Clear();
        }

		#endregion

		#region Methods
		#region Static

        /// <summary>
        /// Converts to regex.
        /// </summary>
        /// <param name="likeExpression">The like expression.</param>
        /// <returns>The new <see cref="System.Text.RegularExpressions.Regex"/>.</returns>
        private static Regex ConvertToRegex(
            IEnumerable<char> likeExpression,
            out bool canUseStartsWith,
            out bool canUseEndsWith,
            out bool canUseContains)
        {
            // Translates a LIKE pattern into a regex and reports which plain string tests could
            // stand in for it. For example, "abc%" becomes "abc.*" with only StartsWith and
            // Contains left true, "%abc" keeps EndsWith and Contains, and "%abc%" keeps Contains
            // only.
            StringBuilder builder = new StringBuilder();
            canUseStartsWith = canUseEndsWith = canUseContains = true;

            int wildcardCount = 0;
            // Stays false only until the first character has been processed, so it tells whether
            // the current character opens the pattern.
            bool isFirstElement = false;
            bool previousIsWildCard = false;

            foreach (var currentChar in likeExpression)
            {
                // Specials are escaped with a backslash. One at the very start rules out EndsWith.
                if (Specials.Contains(currentChar))
                {
                    builder.Append("\\");
                    builder.Append(currentChar);

                    if (!isFirstElement)
                    {
                        canUseEndsWith = false;
                    }

                    isFirstElement = true;
                    previousIsWildCard = false;
                    continue;
                }

                switch (currentChar)
                {
                    // "%" becomes ".*". One that is not at the start rules out StartsWith.
                    case '%':
                        builder.Append(".*");

                        if (!isFirstElement)
                        {
                            canUseStartsWith = false;
                        }

                        wildcardCount++;
                        previousIsWildCard = true;
                        isFirstElement = true;
                        break;
                    case '_':
                        builder.Append(".");
                        // "_" becomes "." and cannot be expressed by any of the string shortcuts.
                        canUseStartsWith = canUseEndsWith = canUseContains = false;
                        previousIsWildCard = false;
                        isFirstElement = true;
                        break;
                    default:
                        builder.Append(currentChar);

                        // RegexSymbols pass through unescaped, so any of them disables all three
                        // shortcuts.
                        if (RegexSymbols.Contains(currentChar))
                        {
                            canUseStartsWith = canUseEndsWith = canUseContains = false;
                        }

                        if (!isFirstElement)
                        {
                            canUseEndsWith = false;
                        }

                        if (isFirstElement && !canUseStartsWith)
                        {
                            // "%b%abc"
                            if (previousIsWildCard && wildcardCount > 1)
                            {
                                canUseEndsWith = false;
                            }
                        }

                        // For example, in "%abc%def" the second wildcard before 'd' rules out
                        // EndsWith. With StartsWith already gone, Contains is ruled out as well.
                        if (previousIsWildCard && !canUseStartsWith && !canUseEndsWith)
                        {
                            // e.g. "%abc%def%"
                            canUseContains = false;
                        }

                        previousIsWildCard = false;
                        isFirstElement = true;
                        break;
                }
            }

            // With no wildcard at all StartsWith and Contains are dropped. With more than one
            // wildcard EndsWith is dropped.
            if (wildcardCount == 0)
            {
                canUseStartsWith = canUseContains = false;
            }
            else
            {
                if (wildcardCount > 1)
                {
                    // e.g. %mi%gi should use contains
                    canUseEndsWith = false;
                }
            }

            // The regex is anchored to the whole value and built with default options, so
            // matching is case-sensitive.
            return new Regex("^" + builder.ToString() + "$");
        }

		#endregion
		#endregion
	}

	#endregion
}

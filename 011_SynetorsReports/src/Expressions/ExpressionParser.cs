using System;
using System.Linq;
using System.Linq.Expressions;

namespace Synetors.Reports.Expressions
{
    /// <summary>
    /// An implementation of <see cref="IExpressionParser"/>.
    /// </summary>
    /// <unmanaged>public interface IExpressionParser</unmanaged>
    internal class ExpressionParser : IExpressionParser
    {
        private IEvaluationContext _context;
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="ExpressionParser"/> class.
        /// </summary>
        /// <param name="evaluationContext">The evaluation context.</param>
        public ExpressionParser(IEvaluationContext evaluationContext)
        {
            this._context = evaluationContext;
        }
        #endregion

        #region ParseExpression

        /// <summary>
        /// Parses the specified expression.
        /// </summary>
        /// <param name="expression">
        /// The expression to parse ( duh... ) 
        /// Expression Backends did not want to start having "=" or "'" characters right away
        /// From the docs.
        /// "If the text does not start with an equals sign, it will be treated as literal text. 
        /// If the text starts with a single quote, it will be treated as literal text."
        /// </param>
        /// <returns>The result of parsing the expression.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Needed so that the whole application doesn't crash if anything goes wrong while evaluating")]
        public ParseResult ParseExpression(string expression, bool equalSignRequired)
        {
            DataContract.NotNull(expression, "expression");
            ParseResult result;
            // Only leading whitespace is trimmed, so an expression such as "  'x" is still treated
            // as a literal.
            expression = expression.TrimStart();
            // A leading quote always means literal text, even when an equals sign is required, and
            // the quote itself is dropped. For example "'=1" gives the string "=1".
            if (expression.StartsWith("'", StringComparison.Ordinal))
                return ReturnStringConstant(expression.Substring(1));

            // When no equals sign is required and none is present, the whole text is a literal.
            // When one is present, it is passed to the parser unchanged.
            if (equalSignRequired == false && expression.StartsWith("=", StringComparison.Ordinal) == false)
            {
                return ReturnStringConstant(expression);
            }

            try
            {
                Parser parser = Parser.ParseExpression(expression, this._context);

                result = new ParseResult
                {
                    Expression = parser.Result,
                    Errors = parser.Errors,
                    AggregateExpressions = parser.AggregateExpressions
                };
            }
            catch (Exception e)
            {
                var error = new ExpressionError(SR.ParsingErrorMsg(e.GetType().FullName, e.Message), e);

                result = new ParseResult
                {
                    Expression = null,
                    Errors = Enumerable.Repeat(error, 1),
                    AggregateExpressions = Enumerable.Empty<FunctionCallExpression>()
                };
            }

            return result;
        }
        /// <summary>
        /// Parses the expression. The expression is assumed to contain an '=' character at the begining.
        /// IMPORTANT: Do not use this overload extensively as it can cause unexpected behaviour. The reason for this is that if any strings are to be evaluated,
        /// they will require a '=' character at the beggining which means the parser will try to evaluate the numeric representation of those and can lead
        /// to incorrect results.
        /// </summary>
        /// <param name="expression">The expression.</param>
        /// <returns></returns>
        public ParseResult ParseExpression(string expression)
        {
            return ParseExpression(expression, true);
        }

        public ParseResult ParseExpression(string expression, object cacheOwner)
        {
            ParseResult value;
            // Results are cached per owner and per text. Failed parses are cached too, so a
            // failing expression is not retried.
            if (this._context.ParseCache != null && this._context.ParseCache.TryGetValue(cacheOwner, expression, out value))
            {
                return value;
            }

            // Always requires the equals sign, so text without one is parsed as an expression, not
            // treated as a literal.
            value = ParseExpression(expression);

            if (this._context.ParseCache != null)
            {
                this._context.ParseCache.Add(cacheOwner, expression, value);
            }

            return value;
        }
        #endregion

        #region ReturnStringConstant
        private static ParseResult ReturnStringConstant(string stringConstant)
        {
            return new ParseResult
            {
                Expression = new StringLiteral
                {
                    Value = stringConstant,
                    Result = stringConstant,
                    ResultType = ReflectionType.GetStringType()
                },
                Errors = Enumerable.Empty<ExpressionError>(),
                AggregateExpressions = Enumerable.Empty<FunctionCallExpression>()
            };
        }
        #endregion

        #region ParseContext
        /// <summary>
        /// Gets or sets the parse context.
        /// </summary>
        /// <value>The parse context.</value>
        public IEvaluationContext ParseContext
        {
            get { return this._context; }
            set
            {
                DataContract.NotNull(value, "value");
                this._context = value;
            }
        }
        #endregion

    }
}

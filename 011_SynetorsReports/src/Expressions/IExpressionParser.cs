namespace Synetors.Reports.Expressions
{
    /// <summary>
    /// Turns expression text into a tree (see <see cref="ExpressionParser"/>).
    /// </summary>
    internal interface IExpressionParser
    {
        IEvaluationContext ParseContext { get; set; }

        ParseResult ParseExpression(string expression);

        ParseResult ParseExpression(string expression, bool equalSignRequired);

        ParseResult ParseExpression(string expression, object cacheOwner);
    }
}

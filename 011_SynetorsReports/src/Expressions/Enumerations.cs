namespace Synetors.Reports.Expressions
{
    /// <summary>
    /// The scopes a name can be found in. The names match EvaluationContext.Tokens.RootTokens.
    /// </summary>
    internal enum ContextScope
    {
        Global,
        Fields,
        Parameters,
        Variables,
        Custom
    }

    /// <summary>
    /// The operator of a binary expression.
    /// </summary>
    internal enum Operators
    {
        Plus,
        Minus,
        Multiplication,
        Division,
        IntegerDivision,
        Mod,
        LeftShift,
        RightShift,
        Like,
        Is,
        Equal,
        Different,
        EqualOrGreaterThan,
        EqualOrLessThan,
        GreaterThan,
        LessThan,
        And,
        AndAlso,
        Or,
        OrElse,
        Xor
    }

    /// <summary>
    /// The group a function is listed under.
    /// </summary>
    internal enum FunctionCategory
    {
        Aggregate,
        Math,
        Date,
        String
    }

    /// <summary>
    /// How a function is provided.
    /// </summary>
    internal enum FunctionType
    {
        BuiltIn
    }
}

namespace Synetors.Reports.Expressions
{
    /// <summary>
    /// A class that represents an error that occurs during an evalaution of an expression..
    /// </summary>
    /// <unmanaged>public class ExpressionError</unmanaged>
    [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1064:ExceptionsShouldBePublic", Justification = "This class is internal to the evaluator and hence it does not make sense to make it public")]
    internal class ExpressionError : Synetors.Reports.Engine.InternalEngineException
    {
        #region Constructor
        public ExpressionError(string message): base(message)
        {
        }

        public ExpressionError(string message, System.Exception innerException)
            : base(message, innerException)
        {
        }
        #endregion

        #region Line

        /// <summary>
        /// Position of the error in the expression text. It stays 0 unless someone sets it.
        /// </summary>
        internal int Line
        {
            get;
            set;
        }
        #endregion
        #region Column
        internal int Column
        {
            get;
            set;
        }
        #endregion
    }

    /// <summary>
    /// An error that occurs while reading the syntax of an expression.
    /// </summary>
    internal class SyntaxError : ExpressionError
    {
        public SyntaxError(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// An error that occurs while checking the meaning of an expression.
    /// </summary>
    internal class SemanticError : ExpressionError
    {
        public SemanticError(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// An error that occurs while evaluating an expression.
    /// </summary>
    internal class EvaluationError : ExpressionError
    {
        public EvaluationError(string message) : base(message)
        {
        }

        public EvaluationError(string message, System.Exception innerException)
            : base(message, innerException)
        {
        }
    }
}

using System.Collections.Generic;

namespace Synetors.Reports.Expressions
{
    /// <summary>
    /// Collects the syntax and semantic errors of one parse or evaluation.
    /// </summary>
    internal class ErrorManager
    {
        public ErrorManager()
        {
            this.Errors = new List<ExpressionError>();
        }

        internal ICollection<ExpressionError> Errors { get; private set; }

        internal void SynErr(int line, int col, string message)
        {
            this.Errors.Add(new SyntaxError(message) { Line = line, Column = col });
        }

        internal void SemErr(string message)
        {
            this.Errors.Add(new SemanticError(message));
        }
    }
}

using System.Collections.Generic;

namespace Synetors.Reports.Expressions
{
    /// <summary>
    /// A function that expressions can call: its name, parameters and return type, by which a
    /// call is matched to it, and how it is evaluated.
    /// </summary>
    internal abstract class FunctionCall
    {
        internal string Name { get; set; }

        internal List<Variable> Parameters { get; set; }

        internal IType ReturnType { get; set; }

        internal FunctionType FunctionType { get; set; }

        internal FunctionCategory Category { get; set; }

        public virtual bool IsCustom
        {
            get { return false; }
        }

        /// <summary>
        /// Evaluates the function over its evaluated arguments. Functions that are computed
        /// elsewhere (the aggregates) give null.
        /// </summary>
        public virtual object Evaluate(params object[] arguments)
        {
            return null;
        }
    }
}

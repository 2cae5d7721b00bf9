/*
 * Defines the built-in aggregate functions as parameterless classes that differ only in the name
 * they pass to a shared base constructor, which marks each one as built-in and aggregate. None of
 * them overrides Evaluate, so each inherits the base null result.
 */
namespace Synetors.Reports.Expressions
{
    /// <summary>
    /// A built-in function over all the records of a scope. The value is computed by the
    /// evaluator (EvaluatorHelper.Aggregator) from the function's name.
    /// </summary>
    internal abstract class AggregateFunctionCall : FunctionCall
    {
        protected AggregateFunctionCall(string name)
        {
            // Parameters and ReturnType stay null here; only the name, function type and category
            // are set.
            this.Name = name;
            this.FunctionType = FunctionType.BuiltIn;
            this.Category = FunctionCategory.Aggregate;
        }
    }

    internal sealed class FirstFunctionCall : AggregateFunctionCall
    {
        public FirstFunctionCall() : base("First") { }
    }

    internal sealed class LastFunctionCall : AggregateFunctionCall
    {
        public LastFunctionCall() : base("Last") { }
    }

    internal sealed class SumFunctionCall : AggregateFunctionCall
    {
        public SumFunctionCall() : base("Sum") { }
    }

    internal sealed class CountFunctionCall : AggregateFunctionCall
    {
        public CountFunctionCall() : base("Count") { }
    }

    internal sealed class AverageFunctionCall : AggregateFunctionCall
    {
        public AverageFunctionCall() : base("Average") { }
    }

    internal sealed class MinFunctionCall : AggregateFunctionCall
    {
        public MinFunctionCall() : base("Min") { }
    }

    internal sealed class MaxFunctionCall : AggregateFunctionCall
    {
        public MaxFunctionCall() : base("Max") { }
    }
}

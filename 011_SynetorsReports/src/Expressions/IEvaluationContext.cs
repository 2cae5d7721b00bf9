/*
 * Declares what parsing and evaluating an expression both draw on: the variables, functions and
 * data sources in scope, the type factory, the active data source and two caches keyed by
 * expression, one for values and one for compiled evaluators. Most members are settable, so
 * callers switch one context between modes through its flags.
 */
using System;
using System.Collections.Generic;

namespace Synetors.Reports.Expressions
{
    /// <summary>
    /// The names, functions, data sources and caches that expressions are parsed and evaluated
    /// against (see <see cref="EvaluationContext"/>).
    /// </summary>
    internal interface IEvaluationContext
    {
        /// <summary>
        /// Keyed by function name, with a collection of calls under each name, so one name can hold
        /// several overloads told apart by their parameters.
        /// </summary>
        IDictionary<string, ICollection<FunctionCall>> Functions { get; }

        IEnumerable<Variable> Variables { get; }

        /// <summary>
        /// Write-only, so callers can set the current localizable item but cannot read it back
        /// through this interface.
        /// </summary>
        ILocalizableItem CurrentLocalizableItem { set; }

        IReportDataSourceAccessor DataSourceAccessor { get; set; }

        IParserCache ParseCache { get; set; }

        IExpressionCache ExpressionCache { get; set; }

        Globals Globals { get; }

        bool TypeCheckingEnabled { get; set; }

        bool IsParsing { get; set; }

        bool IsInPostProcessingStep { get; set; }

        bool ReplaceMembersWithAggregates { get; set; }

        ITypeFactory TypeFactory { get; }

        DataSource ActiveDataSource { get; set; }

        Variable GetMemberAccessData(MemberAccessExpression expression);

        void AddCachedValue(object expression, object value);

        bool TryGetCachedValue(object expression, out object value);

        /// <summary>
        /// A cached evaluator takes the data source accessor when it is called, so one compiled
        /// delegate can be reused across records.
        /// </summary>
        bool TryGetCachedEvaluator(object expression, out Func<IReportDataSourceAccessor, object> evaluator);

        void AddCachedEvaluator(object expression, Func<IReportDataSourceAccessor, object> evaluator);

        IEnumerable<ContextScope> GetContextScopes(string unqualifiedIdentifier);

        void AddDataSource(DataSource dataSource);

        void AddParameter(Synetors.Reports.Engine.Parameter parameter);

        void AddVariable(ContextScope contextScope, Variable variable);

        void AddVariable(Variable variable);

        bool SetAggregateScope(string scope);

        void UnsetAggregateScope();

        IDictionary<string, Variable> GetScopeItems(ContextScope contextScope);

        void AddFunction(FunctionCall functionCall);

        void AddFunctions<T>(IEnumerable<T> functions) where T : FunctionCall;
    }
}

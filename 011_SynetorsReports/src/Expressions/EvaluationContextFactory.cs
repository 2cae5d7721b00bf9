/*
 * Builds ready-to-use evaluation contexts for the expression engine from a parse context, a report
 * definition or a runtime data evaluation context. Each entry point creates a new
 * EvaluationContext and registers the built-in functions and constants first, then data sources,
 * parameters and variables, in that order. The evaluation-time path also attaches the data source
 * accessor and selects the active data source, which works only once the data sources are
 * registered. The private helpers are static and act only on the context passed to them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Synetors.Reports.Expressions
{
    /// <summary>
    /// Defines the interface for a factory that is used for creating evaluation contexts.
    /// </summary>
    /// <unmanaged>public interface IEvaluationContextFactory
    /// {
    /// 	EvaluationContext GetParseContext(DataParseContext parseContext);
    /// }</unmanaged>
    internal class EvaluationContextFactory : IEvaluationContextFactory
    {
        /// <summary>
        /// Each entry point assigns a new context here and returns it, so the field only ever
        /// refers to the most recently built one.
        /// </summary>
        private IEvaluationContext _result;
        #region GetParseContext
        /// <summary>
        /// Initializes a new <see cref="EvaluationContext"/> from the specified parse context.
        /// </summary>
        /// <param name="parseContext">The parse context.</param>
        /// <param name="typeFactory">The implementation of the <see cref="ITypeFactory"/> interface.</param>
        /// <param name="enableTypeChecking">Whether type checking should be enabled for the current evaluation context.</param>
        public IEvaluationContext GetParseContext(DataParseContext parseContext, ITypeFactory typeFactory, bool enableTypeChecking)
        {
            DataContract.NotNull(parseContext, "parseContext");

            // The constructor already creates the root scopes and the Global variables for page
            // count, current page, execution time and culture.
            this._result = new EvaluationContext(typeFactory, enableTypeChecking);

            // Functions go first because AddFunctions also puts the Math constants E and PI and
            // the DateTime properties into the Variables scope. A report variable added later with
            // the same upper-cased name makes Dictionary.Add throw ArgumentException.
            AddFunctions(this._result);
            AddDataSources(this._result, parseContext.DataSources);
            AddParameters(this._result, parseContext.Parameters);
            AddVariables(this._result, parseContext.Variables);

            // Only this parse-time path attaches the parse cache, which ExpressionParser checks by
            // owner and expression text before parsing again.
            this._result.ParseCache = parseContext.Cache;

            return this._result;
        }

        /// <summary>
        /// Get a parse context from report.
        /// </summary>
        /// <param name="report">The report.</param>
        /// <param name="typeFactory">The implementation of the <see cref="ITypeFactory"/> interface.</param>
        /// <param name="enableTypeChecking">Whether type checking should be enabled for the current evaluation context.</param>
        /// <returns></returns>
        public IEvaluationContext GetParseContext(Report report, ITypeFactory typeFactory, bool enableTypeChecking)
        {
            DataContract.NotNull(report, "report");

            // This nested initializer sets CultureResolver on the Globals instance the constructor
            // created, rather than replacing that instance.
            this._result = new EvaluationContext(typeFactory, enableTypeChecking)
            {
                Globals = { CultureResolver = new CultureResolver(null) }
            };

            AddFunctions(this._result);
            AddDataSources(this._result, report.DataSources);

            // Report parameters are copied into engine parameters that carry only the name and
            // data type, which AddParameter turns into typed variables in the Parameters scope.
            // ToList materialises them once before registration.
            IEnumerable<Synetors.Reports.Engine.Parameter> prms = report.Parameters.Select(
                                            parameter =>
                                            {
                                                return new Synetors.Reports.Engine.Parameter
                                                {
                                                    Name = parameter.Name,
                                                    ParameterType = parameter.DataType
                                                };
                                            }).ToList();
            
            AddParameters(this._result, prms);

            return this._result;
        }
        #endregion

        #region GetEvaluationContext
        /// <summary>
        /// Initializes a new <see cref="IEvaluationContext"/> from the specified data evaluation context.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="enableTypeChecking">Whether type checking should be enabled for the current evaluation context.</param>
        public IEvaluationContext GetEvaluationContext(DataEvaluationContext context, bool enableTypeChecking)
        {
            DataContract.NotNull(context, "context");

            // This overload takes no type factory, so a ReflectionTypeFactory is always used here,
            // and the culture resolver starts from the context's root localizable item.
            this._result = new EvaluationContext(new ReflectionTypeFactory(), enableTypeChecking)
            {
                Globals = { CultureResolver = new CultureResolver(context.RootLocalizableItem) } 
            };

            AddFunctions(this._result);
            AddDataSources(this._result, context.DataSources);
            AddParameters(this._result, context.Parameters);
            AddVariables(this._result, context.Variables);

            // Field variables read their values through this accessor, and their Value delegates
            // return null while DataSourceAccessor is unset.
            if (context.DataSourceAccessor != null)
            {
                this._result.DataSourceAccessor = context.DataSourceAccessor;

                if (context.DataSourceAccessor.CurrentDataSource != null)
                {
                    // Setting ActiveDataSource clears the Fields scope and copies in the fields of
                    // the registered data source with the same name, so it depends on
                    // AddDataSources having run above. A name that was never registered leaves
                    // Fields empty.
                    this._result.ActiveDataSource = context.DataSourceAccessor.CurrentDataSource; 
                }
            }

            return this._result;
        }
        #endregion

        #region AddDataSources
        private static void AddDataSources(IEvaluationContext context, IEnumerable<DataSource> dataSources)
        {
            // A null sequence is skipped, leaving the context without data sources; the parameter
            // and variable helpers below do the same.
            if (dataSources == null) return;

            foreach (DataSource dataSource in dataSources)
            {
                context.AddDataSource(dataSource);
            }
        }
        #endregion

        #region AddParameters
        private static void AddParameters(IEvaluationContext context, IEnumerable<Synetors.Reports.Engine.Parameter> parameters)
        {
            if (parameters == null) return;

            foreach (Synetors.Reports.Engine.Parameter parameter in parameters)
            {
                context.AddParameter(parameter);
            }
        }
        #endregion

        #region AddVariables
        private static void AddVariables(IEvaluationContext context, IEnumerable<Variable> variables)
        {
            if (variables == null) return;

            foreach (Variable variable in variables)
            {
                context.AddVariable(variable);
            }
        }
        #endregion

        #region AddFunctions
        /// <summary>
        /// AddFunction groups entries by upper-cased name, so signatures registered here under the
        /// same name accumulate as overloads in one list instead of replacing each other.
        /// </summary>
        private static void AddFunctions(IEvaluationContext context)
        {
            AddAggregateFunctions(context);

            // Logical functions
            LikeFunctionCall likeFunctionCall = new LikeFunctionCall();
            context.AddFunction(likeFunctionCall);
            context.AddFunctions(IfFunctionCall.GetFunctionSignatures());

            context.AddFunctions(IsNullFunctionCall.GetFunctionSignatures());
            
            // Math functions
            ReflectionType mathType = new ReflectionType(typeof(Math));

            foreach (var methodCall in TypeInspector.Instance.InspectMethods(mathType, new[] { "BigMul", "DivRem", "Truncate", "IEEERemainder" }, true))
            {
                methodCall.Category = FunctionCategory.Math;
                context.AddFunction(methodCall);
            }

            foreach (var methodCall in TypeInspector.Instance.InspectMethods(mathType, new[] { "IEEERemainder" }, false))
            {
                methodCall.Category = FunctionCategory.Math;
                // Methods returned for the IEEERemainder name are exposed as Remainder, which
                // AddFunction stores under REMAINDER.
                methodCall.Name = "Remainder";
                context.AddFunction(methodCall); 
            }

            foreach (Variable variableCall in TypeInspector.Instance.InspectProperties(mathType, new[] { "E", "PI" }))
            {
                // The Math constants go into the Variables scope, not Global, so they resolve the
                // same way report variables do.
                context.AddVariable(ContextScope.Variables, variableCall);
            }

            foreach (Variable variableCall in TypeInspector.Instance.InspectProperties(ReflectionType.GetDateTimeType()))
            {
                context.AddVariable(ContextScope.Variables, variableCall);
            }

            // Date functions
            foreach (CustomFunctionCall methodCall in TypeInspector.Instance.InspectMethods(ReflectionType.GetDateTimeType(), new[] { "ParseExact", "SpecifyKind", "TryParse" }, true))
            {
                methodCall.Category = FunctionCategory.Date;
                context.AddFunction(methodCall);
            }
            
            foreach (CustomFunctionCall methodCall in TypeInspector.Instance.InspectMethods(ReflectionType.GetStringType(), new[] { "Format", "Compare", "IsNullOrEmpty" }))
            {
                methodCall.Category = FunctionCategory.String;
                context.AddFunction(methodCall);
            }

            IEnumerable<CustomFunctionCall> customMethods = TypeInspector.Instance.InspectMethod(new ReflectionType(typeof(CultureResolver)), "GetLanguage");
            // First throws InvalidOperationException if the inspection finds no GetLanguage method
            // on CultureResolver.
            context.AddFunction(customMethods.First());

        }
        #endregion

        #region AddAggregateFunctions
        private static void AddAggregateFunctions(IEvaluationContext context)
        {
            // Aggregate signatures are registered before any other function, and each aggregate
            // type's set is appended to its own name group.
            context.AddFunctions(FunctionHelper.GetFunctionSignatures<FirstFunctionCall>(false));
            context.AddFunctions(FunctionHelper.GetFunctionSignatures<LastFunctionCall>(false));
            context.AddFunctions(FunctionHelper.GetFunctionSignatures<SumFunctionCall>(true));
            context.AddFunctions(FunctionHelper.GetFunctionSignatures<CountFunctionCall>(true));
            context.AddFunctions(FunctionHelper.GetFunctionSignatures<AverageFunctionCall>(false));
            context.AddFunctions(FunctionHelper.GetFunctionSignatures<MinFunctionCall>(false));
            context.AddFunctions(FunctionHelper.GetFunctionSignatures<MaxFunctionCall>(false));
        }
        #endregion
    }
}

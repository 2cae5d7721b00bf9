/*
 * Supports function resolution for expressions. It lists the aggregate function names, builds
 * aggregate signatures for each supported type in a one-argument and a two-argument form, and
 * gives lenient numeric conversions that return zero. TryGetFunction picks the candidate set
 * (global functions, or methods of the receiver's type), then filters by argument count, by type
 * convertibility and by overload betterness. It returns null with the chosen function on success,
 * or a SemanticError otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Synetors.Reports.Expressions
{
	internal static class FunctionHelper
	{
		/// <summary>
		/// Names are matched ignoring case, so "sum" and "SUM" are both accepted.
		/// </summary>
		private static readonly IEnumerable<string> ValidAggregateFunctions = new[]
		{
			"First",
			"Last",
			"Count",
			"Sum",
			"Min",
			"Max",
			"Average"
		};

		/// <summary>
		/// Determines if a given function name is a valid aggregate function.
		/// </summary>
		/// <param name="functionName">Function's name to search.</param>
		/// <returns>True if func and false otherwise.</returns>
		internal static bool IsValidAggregateFunction(string functionName)
		{
			return ValidAggregateFunctions.Any(f => f.Equals(functionName, StringComparison.OrdinalIgnoreCase));
		}

		internal static IEnumerable<T> GetFunctionSignatures<T>(bool maximizeReturnType)
			where T : AggregateFunctionCall, new()
		{
			var functions = new List<T>();
			foreach (var supportedType in ReflectionTypeHelper.SupportedTypes.Values)
			{
				// With maximizeReturnType, scalar integer types return long and scalar float types
				// return double; other types, or all types without the flag, return their own
				// type. For example, Sum over an integer field is declared to return long.
				var fieldReturnType = maximizeReturnType
					? (ReflectionTypeHelper.Instance.IsScalar(supportedType)
						? (ReflectionTypeHelper.Instance.IsInteger(supportedType)
							? ReflectionType.GetLongType()
							: ReflectionTypeHelper.Instance.IsFloat(supportedType)
							? ReflectionType.GetDoubleType()
							: supportedType)
						: supportedType)
					: supportedType;

				//Field function
				var fieldFunction = new T
				{
					Category = FunctionCategory.Aggregate,
					ReturnType = fieldReturnType,
					Parameters = new List<Variable> { new Variable { Name = "field", VariableType = supportedType } }
				};
				// Each supported type yields two signatures: (field) and (field, scope), where
				// scope is a string.
				functions.Add(fieldFunction);

				//Field-With-Scope function
				var fieldWithScopeFunction = new T
				{
					Category = FunctionCategory.Aggregate,
					ReturnType = fieldReturnType,
					Parameters = new List<Variable>
					{
						new Variable {Name = "field", VariableType = supportedType},
						new Variable {Name = "scope", VariableType = ReflectionType.GetStringType()}
					}
				};

				functions.Add(fieldWithScopeFunction);
			}
			return functions;
		}

		internal static long ToLong(this object o)
		{
			// Returns 0 for null or for a type that cannot convert to long, instead of throwing.
			if (o != null && ReflectionTypeHelper.Instance.CanConvertTo(new ReflectionType(o.GetType()),
				ReflectionType.GetLongType()))
				return Convert.ToInt64(o, System.Globalization.CultureInfo.InvariantCulture);

			return 0L;
		}

		internal static double ToDouble(this object o)
		{
			// Same lenient rule as ToLong: null or a non-convertible type gives 0.
			if (o != null && ReflectionTypeHelper.Instance.CanConvertTo(new ReflectionType(o.GetType()),
				ReflectionType.GetDoubleType()))
				return Convert.ToDouble(o, System.Globalization.CultureInfo.InvariantCulture);
			return 0D;
		}

		internal static SemanticError TryGetFunction(
			FunctionCallExpression expression,
			IEvaluationContext context,
			out FunctionCall result)
		{
			DataContract.NotNull(expression, "expression");
			DataContract.NotNull(context, "context");
			result = null;

			IEnumerable<FunctionCall> functions;
			// A call with no receiver, or with a context receiver, is looked up in the global
			// table by its upper-cased name; otherwise the methods of the receiver's result type
			// are inspected.
			if (expression.PrimaryExpression == null ||
				(expression.PrimaryExpression as ContextExpression) != null)
			{
				ICollection<FunctionCall> globalFunctions;
				if (context.Functions.TryGetValue(expression.FunctionName.Value.ToUpperInvariant(),
					out globalFunctions))
				{
					functions = globalFunctions;
				}
				else
				{
					functions = new List<FunctionCall>(0);
				}
			}
			else
			{
				functions = TypeInspector.Instance.InspectMethod(expression.PrimaryExpression.ResultType,
					expression.FunctionName.Value)
					.Cast<FunctionCall>();
			}

			var argumentTypes = expression.Arguments != null
				? expression.Arguments.Arguments.Select(argument => argument.ResultType).ToList()
				: new List<IType>(0);

			//Find functions with the same number of parameters as the given arguments
			functions = functions.Where(
				f => (f.Parameters != null ? f.Parameters.Count : 0) == argumentTypes.Count);

			//Find those functions whose parameter types are ancestors of the 
			// argument types
			if (argumentTypes.Count() != 0 && functions.Any())
				functions = functions.Where(function =>
					function.Parameters.Zip(argumentTypes,
						(parameter, argumentType) =>
							ReflectionTypeHelper.Instance.CanConvertTo(argumentType,
								parameter.VariableType))
						.All(isTypeCompatible => isTypeCompatible));

			//Find those functions that are better than all the others
			functions = functions
				.Where(m => functions.All(n => (m == n) || ReflectionTypeHelper.Instance.IsBetterThan(expression.Arguments, m, n)))
				.ToArray();

			var count = functions.Count();
			// Several survivors mean the call is ambiguous; result stays null.
			if (count > 1)
			{
				return new SemanticError(
					SR.ExpressionsAmbiguousFunctionCall(expression));
			}
			if (count < 1)
			{
				return new SemanticError(SR.ExpressionsFunctionNotFound(expression));
			}
			var function = functions.FirstOrDefault();
			if (function == null)
			{
				return new SemanticError(SR.ExpressionsFunctionNotFound(expression));
			}
			result = function;
			return null;
		}
	}
}

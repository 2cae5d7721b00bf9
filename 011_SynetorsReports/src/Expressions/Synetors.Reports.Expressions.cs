/*
 * Supplies the runtime operations behind report expressions: arithmetic, comparison, logical and
 * shift operators, LIKE matching, aggregates, member access and calls to built-in static
 * functions, all taking and returning boxed objects. The static MethodInfo fields are handles that
 * callers use to bind to these private methods by reflection. Arithmetic promotes both operands to
 * the larger scalar type chosen by ReflectionTypeHelper, computes in ulong, decimal, long or
 * double, then narrows the result with DownscaleIntegerType or DownscaleDecimalType. Comparisons
 * first pass through SmartTypeConvertion, which fills a null side and widens mismatched scalars
 * before calling IComparable.CompareTo. Aggregates either read through an
 * IReportDataSourceAccessor, which caches one result per expression, or run over an in-memory
 * sequence.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition.Hosting;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Synetors.Reports.Expressions
{
	internal class EvaluatorHelper
	{
		/// <summary>
		/// Each handle is found by its string name with Static and NonPublic, which matches because
		/// the methods are protected static; renaming a method without changing its string leaves
		/// the field null.
		/// </summary>
		internal readonly static MethodInfo AggregatorMethod = typeof(EvaluatorHelper).GetMethod("Aggregator", BindingFlags.Static | BindingFlags.NonPublic);
		internal readonly static MethodInfo Aggregator2Method = typeof(EvaluatorHelper).GetMethod("Aggregator2", BindingFlags.Static | BindingFlags.NonPublic);
		internal readonly static MethodInfo AccessorMethod = typeof(EvaluatorHelper).GetMethod("Accessor", BindingFlags.Static | BindingFlags.NonPublic);
		internal readonly static MethodInfo CallerMethod = typeof(EvaluatorHelper).GetMethod("Caller", BindingFlags.Static | BindingFlags.NonPublic);
		internal readonly static MethodInfo EvaluatorMethod = typeof(EvaluatorHelper).GetMethod("Eval", BindingFlags.Static | BindingFlags.NonPublic);
		internal readonly static MethodInfo NotMethod = typeof(EvaluatorHelper).GetMethod("Not", BindingFlags.Static | BindingFlags.NonPublic);
		internal readonly static MethodInfo NegateMethod = typeof(EvaluatorHelper).GetMethod("Negate", BindingFlags.Static | BindingFlags.NonPublic);
		internal readonly static MethodInfo AddMethod = typeof(EvaluatorHelper).GetMethod("Add", BindingFlags.Static | BindingFlags.NonPublic);
		internal readonly static MethodInfo SubtractMethod = typeof(EvaluatorHelper).GetMethod("Subtract", BindingFlags.Static | BindingFlags.NonPublic);
		internal readonly static MethodInfo MultiplyMethod = typeof(EvaluatorHelper).GetMethod("Multiply", BindingFlags.Static | BindingFlags.NonPublic);
		internal readonly static MethodInfo DivideMethod = typeof(EvaluatorHelper).GetMethod("Divide", BindingFlags.Static | BindingFlags.NonPublic);
		internal readonly static MethodInfo IntegralDivideMethod = typeof(EvaluatorHelper).GetMethod("IntegralDivide", BindingFlags.Static | BindingFlags.NonPublic);
		internal readonly static MethodInfo ModuloMethod = typeof(EvaluatorHelper).GetMethod("Modulo", BindingFlags.Static | BindingFlags.NonPublic);
		internal readonly static MethodInfo LikeMethod = typeof(EvaluatorHelper).GetMethod("Like", BindingFlags.Static | BindingFlags.NonPublic);
		internal readonly static MethodInfo EqualMethod = typeof(EvaluatorHelper).GetMethod("Equal", BindingFlags.Static | BindingFlags.NonPublic);
		internal readonly static MethodInfo NotEqualMethod = typeof(EvaluatorHelper).GetMethod("NotEqual", BindingFlags.Static | BindingFlags.NonPublic);
		internal readonly static MethodInfo GreaterThanOrEqualMethod = typeof(EvaluatorHelper).GetMethod("GreaterThanOrEqual", BindingFlags.Static | BindingFlags.NonPublic);
        internal readonly static MethodInfo LessThanOrEqualMethod = typeof(EvaluatorHelper).GetMethod("LessThanOrEqual", BindingFlags.Static | BindingFlags.NonPublic);
        internal readonly static MethodInfo GreaterThanMethod = typeof(EvaluatorHelper).GetMethod("GreaterThan", BindingFlags.Static | BindingFlags.NonPublic);
		internal readonly static MethodInfo LessThanMethod = typeof(EvaluatorHelper).GetMethod("LessThan", BindingFlags.Static | BindingFlags.NonPublic);
		/// <summary>
		/// LazyAnd and LazyOr are generic, so these two handles hold open generic definitions that
		/// must be closed with MakeGenericMethod before they can be invoked.
		/// </summary>
		internal readonly static MethodInfo LazyAndMethod = typeof(EvaluatorHelper).GetMethod("LazyAnd", BindingFlags.Static | BindingFlags.NonPublic);
		internal readonly static MethodInfo AndMethod = typeof(EvaluatorHelper).GetMethod("And", BindingFlags.Static | BindingFlags.NonPublic);
		internal readonly static MethodInfo LazyOrMethod = typeof(EvaluatorHelper).GetMethod("LazyOr", BindingFlags.Static | BindingFlags.NonPublic);
		internal readonly static MethodInfo OrMethod = typeof(EvaluatorHelper).GetMethod("Or", BindingFlags.Static | BindingFlags.NonPublic);
		internal readonly static MethodInfo XorMethod = typeof(EvaluatorHelper).GetMethod("Xor", BindingFlags.Static | BindingFlags.NonPublic);
		internal readonly static MethodInfo LeftShiftMethod = typeof(EvaluatorHelper).GetMethod("LeftShift", BindingFlags.Static | BindingFlags.NonPublic);
		internal readonly static MethodInfo RightShiftMethod = typeof(EvaluatorHelper).GetMethod("RightShift", BindingFlags.Static | BindingFlags.NonPublic);
		internal readonly static MethodInfo IsMethod = typeof(EvaluatorHelper).GetMethod("Is", BindingFlags.Static | BindingFlags.NonPublic);

		/// <summary>
		/// Null, or a value that ReflectionTypeHelper reports as not convertible, becomes zero
		/// instead of throwing. Because of this, Sum and Average count nulls as zeros: the items 2,
		/// null and 4 average to 6 / 3 = 2.
		/// </summary>
		internal readonly static Func<object, decimal> DecimalConverter = x => x == null || !ReflectionTypeHelper.CanConvertTo(x.GetType(), typeof(decimal)) ? 0m : Convert.ToDecimal(x, CultureInfo.InvariantCulture);
		internal readonly static Func<object, double> DoubleConverter = x => x == null || !ReflectionTypeHelper.CanConvertTo(x.GetType(), typeof(double)) ? 0d : Convert.ToDouble(x, CultureInfo.InvariantCulture);
		internal readonly static Func<object, long> LongConverter = x => x == null || !ReflectionTypeHelper.CanConvertTo(x.GetType(), typeof(long)) ? 0 : Convert.ToInt64(x, CultureInfo.InvariantCulture);
		internal readonly static Func<object, ulong> ULongConverter = x => x == null || !ReflectionTypeHelper.CanConvertTo(x.GetType(), typeof(ulong)) ? 0 : Convert.ToUInt64(x, CultureInfo.InvariantCulture);

		/// <summary>
		/// Eval searches these groups in this order: Math, DateTime, string, CultureResolver. The
		/// first method whose name and arguments fit is called, so a Math method hides a same-named
		/// method in a later group.
		/// </summary>
		internal readonly static IEnumerable<MethodInfo>[] StaticMethodsByClass = new[] { typeof(Math).GetMethods(BindingFlags.Public | BindingFlags.Static), typeof(DateTime).GetMethods(BindingFlags.Public | BindingFlags.Static), typeof(string).GetMethods(BindingFlags.Public | BindingFlags.Static), typeof(CultureResolver).GetMethods(BindingFlags.Public | BindingFlags.Static) };

		/// <summary>
		/// Without a selector the result is null, and without an accessor the selector is applied
		/// to null to give a single value. Otherwise the result is stored on the accessor keyed by
		/// the expression, so later evaluations of the same aggregate return the stored value
		/// without reading the data again.
		/// </summary>
		protected static object Aggregator(IReportDataSourceAccessor accesor, FunctionCallExpression expression, Func<object, object> selector)
		{
			if (selector == null)
				return null;

			if (accesor == null)
				return selector(null);

			object result;

			if (!accesor.TryGetCachedValue(expression, out result))
			{
				// A null sequence from the accessor counts as empty, so COUNT gives 0 and SUM and
				// AVERAGE give 0d.
				var items = (expression.Scope == null ? accesor.GetValues(selector) : accesor.GetValues(selector, expression.Scope)) ?? Enumerable.Empty<object>();
				// The non-null values choose the result type from their first element; the sums
				// themselves still run over all items, with nulls turned into zero by the
				// converters.
				var values = items.Where(item => item != null);
				// An unrecognised function name leaves result null, and that null is cached like
				// any other result.
				switch (expression.FunctionName.Value.ToUpperInvariant())
				{
					case "FIRST": result = items.FirstOrDefault(); break;
					case "LAST": result = items.LastOrDefault(); break;
					case "MIN": result = items.Min(); break;
					case "MAX": result = items.Max(); break;
					// COUNT includes null elements and is boxed as a long.
					case "COUNT": result = LongConverter(items.Count()); break;
					// Example: ints 3 and 4 sum to long 7, and DownscaleIntegerType(7, int) gives
					// back int 7. Decimals stay decimal. Any other type is summed in double and
					// narrowed, so floats 1.5 and 2.5 give float 4.
					case "SUM":
						result = values.Any() ?
							ReflectionTypeHelper.Instance.IsInteger(new ReflectionType(values.First().GetType())) ? DownscaleIntegerType(items.Sum(LongConverter), values.First().GetType()) :
							values.First().GetType() == typeof(decimal) ? items.Sum(DecimalConverter) :
							DownscaleDecimalType(items.Sum(DoubleConverter), values.First().GetType()) :
							0d;
						break;
					// An integer average is not turned back into an integer: DownscaleDecimalType
					// returns the double unchanged for int, so ints 1 and 2 average to 1.5.
					case "AVERAGE":
						result = values.Any() ?
							ReflectionTypeHelper.Instance.IsInteger(new ReflectionType(values.First().GetType())) ? DownscaleDecimalType(items.Average(LongConverter), values.First().GetType()) :
							values.First().GetType() == typeof(decimal) ? items.Average(DecimalConverter) :
							DownscaleDecimalType(items.Average(DoubleConverter), values.First().GetType()) :
							0d;
						break;
				}

				accesor.AddCachedValue(expression, result);
			}

			return result;
		}

		/// <summary>
		/// Works like Aggregator but without a cache and over an object passed in directly. The
		/// selector is applied here to each element, not by an accessor.
		/// </summary>
		protected static object Aggregator2(object source, FunctionCallExpression expression, Func<object, object> selector)
		{
			object result = null;
			if (selector == null)
				return null;

			if (source == null)
				return selector(null);

			// Only an IEnumerable<object> is enumerated. Through covariance this covers sequences
			// of reference types but not a List<int>, which is treated as one item, as is any
			// other single object.
			var items = source as IEnumerable<object> ?? Enumerable.Repeat(source, 1);
			var name = expression.FunctionName.Value.ToUpperInvariant();
			// Select is lazy, so each operation below enumerates the items again and calls the
			// selector again. The result type is taken from the first projected element.
			items = items.Select(selector);
			switch (name.ToUpperInvariant())
			{
				case "FIRST": result = items.FirstOrDefault(); break;
				case "LAST": result = items.LastOrDefault(); break;
				case "MIN": result = items.Min(); break;
				case "MAX": result = items.Max(); break;
				case "COUNT": result = LongConverter(items.Count()); break;
				case "SUM":
					result = items.Any() ?
						ReflectionTypeHelper.Instance.IsInteger(new ReflectionType(items.First().GetType())) ? DownscaleIntegerType(items.Sum(LongConverter), items.First().GetType()) :
						items.First().GetType() == typeof(decimal) ? items.Sum(DecimalConverter) :
						DownscaleDecimalType(items.Sum(DoubleConverter), items.First().GetType()) :
						0d;
					break;
				case "AVERAGE":
					result = items.Any() ?
						ReflectionTypeHelper.Instance.IsInteger(new ReflectionType(items.First().GetType())) ? DownscaleDecimalType(items.Average(LongConverter), items.First().GetType()) :
						items.First().GetType() == typeof(decimal) ? items.Average(DecimalConverter) :
						DownscaleDecimalType(items.Average(DoubleConverter), items.First().GetType()) :
						0d;
					break;
			}
			return result;
		}

		/// <summary>
		/// Names are looked up in this order: an accessor resolves the name itself; a Variable
		/// dictionary is indexed by the upper-cased name, so its keys must be stored in upper case
		/// and a missing key throws. Otherwise the name is read by reflection on the target.
		/// </summary>
		protected static object Accessor(object target, string propertyName)
		{
			var accesor = target as IReportDataSourceAccessor;
			if (accesor != null)
				return accesor.GetValue(propertyName);

			var variables = target as IDictionary<string, Variable>;
			if (variables != null)
				return variables[propertyName.ToUpperInvariant()].Value();

			// A sequence that has no property of that name stands in for its first element. A list
			// of orders asked for "Total" reads the first order's Total, but asked for "Count" it
			// reads the list's own Count.
			var items = target as IEnumerable;
			if (items != null && GetPropertyInfo(target, propertyName) == null)
				target = items.Cast<object>().FirstOrDefault();

			return GetPropertyValue(target, propertyName);
		}

		/// <summary>
		/// Finds a public method with a case-insensitive name and the same number of parameters. An
		/// argument's position is found with IndexOf of its parameter. Null is returned when the
		/// target is null or no method fits, so an unknown method gives null, not an error.
		/// </summary>
		protected static object Caller(object target, string methodName, params object[] parms)
		{
			if (target == null)
				return null;

			var methods = target.GetType().GetMethods();
			// The first pass needs each argument's runtime type to equal the parameter type
			// exactly, so an exact overload wins over one reached by conversion.
			var methodMatches = from methodInfo in methods
								where methodInfo.Name.ToUpperInvariant() == methodName.ToUpperInvariant() && methodInfo.GetParameters().Length == parms.Length && methodInfo.GetParameters().All(p => parms[methodInfo.GetParameters().ToList().IndexOf(p)].GetType() == p.ParameterType)
								select methodInfo;

			var method = methodMatches.FirstOrDefault();

			if (method == null)
			{
				// The second pass accepts any argument that ReflectionTypeHelper says can be
				// converted to the parameter type.
				methodMatches = from methodInfo in methods
								where methodInfo.Name.ToUpperInvariant() == methodName.ToUpperInvariant() && methodInfo.GetParameters().Length == parms.Length && methodInfo.GetParameters().All(p => ReflectionTypeHelper.CanConvertTo(parms[methodInfo.GetParameters().ToList().IndexOf(p)].GetType(), p.ParameterType))
								select methodInfo;

				method = methodMatches.FirstOrDefault();
			}

			if (method != null)
				return method.Invoke(target, method.GetParameters().Select(p => Convert.ChangeType(parms[method.GetParameters().ToList().IndexOf(p)], p.ParameterType, CultureInfo.InvariantCulture)).ToArray());

			return null;
			}

		/// <summary>
		/// Runs a built-in function. ISNULL, IF and LIKE are handled before the reflection lookup,
		/// so they cannot be shadowed by a static method with the same name.
		/// </summary>
		protected static object Eval(string methodName, params object[] parms)
		{
			// Only the first argument is checked; any further arguments are ignored.
			if (methodName.ToUpperInvariant() == "ISNULL")
				return parms[0] == null;

			// Both branches arrive already evaluated. Convert.ToBoolean turns a null condition
			// into false, so IF(null, a, b) returns b.
			if (methodName.ToUpperInvariant() == "IF")
			{
				if (!Convert.ToBoolean(parms[0], CultureInfo.InvariantCulture))
					return parms[2];
				return parms[1];
			}

			if (methodName.ToUpperInvariant() == "LIKE")
				return new LikeFunctionCall().Evaluate(parms);

			// REMAINDER is routed to Math.IEEERemainder, which rounds the quotient to the nearest
			// integer: REMAINDER(7, 4) is 7 - 4 * 2 = -1, not 3.
			if (methodName.Equals("Remainder", StringComparison.OrdinalIgnoreCase))
				methodName = "IEEERemainder";

			foreach (var methodsByClass in StaticMethodsByClass)
			{
				var methodInfos = methodsByClass.Where(nfo => nfo.Name.ToUpperInvariant() == methodName.ToUpperInvariant());
				if (methodInfos.Any())
				{
					foreach (var methodInfo in methodInfos)
					{
						var parameters = methodInfo.GetParameters().ToList();
						// A null argument fits any parameter and is passed as null; others must
						// match exactly or be convertible. Overloads are tried in the order
						// reflection returns them, and the first that fits is invoked.
						if (parameters.Count == parms.Length && parameters.All(p => parms[parameters.IndexOf(p)] == null || parms[parameters.IndexOf(p)].GetType() == p.ParameterType || ReflectionTypeHelper.CanConvertTo(parms[parameters.IndexOf(p)].GetType(), p.ParameterType)))
							return methodInfo.Invoke(null, parameters.Select(p => parms[parameters.IndexOf(p)] != null ? Convert.ChangeType(parms[parameters.IndexOf(p)], p.ParameterType, CultureInfo.InvariantCulture) : null).ToArray());
					}
				}
			}

			// A name found nowhere, or found only with arguments that do not fit, gives null.
			return null;
		}

		/// <summary>
		/// Null counts as false, so NOT null is false. Any other value goes through bool.Parse of
		/// its text, which accepts "true" and "False" in any case, but a number such as 1 throws
		/// FormatException.
		/// </summary>
		protected static object Not(object value)
		{
			if (value == null)
				return false;
			return !bool.Parse(value.ToString());
		}

		/// <summary>
		/// Integers come back as long, so -(int 5) is long -5. Every other type comes back as
		/// double.
		/// </summary>
		protected static object Negate(object value)
		{
			if (value == null)
				return null;
			var valueType = new ReflectionType(value.GetType());
			if (ReflectionTypeHelper.Instance.IsInteger(valueType))
				return -Convert.ToInt64(value, CultureInfo.InvariantCulture);

			return -Convert.ToDouble(value, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// A null operand makes the other operand the result. If either side is a string or char,
		/// the result is their invariant-culture concatenation.
		/// </summary>
		protected static object Add(object left, object right)
		{
			if (left == null)
				return right;

			if (right == null)
				return left;

			if (left is string || right is string || left is char || right is char)
				return Convert.ToString(left, CultureInfo.InvariantCulture) + Convert.ToString(right, CultureInfo.InvariantCulture);

			// A DateTime plus a whole number of type short, ushort, int, uint or long moves that
			// many days; plus 3 is three days later.
			if (left is DateTime)
			{
				if (right is Int16 || right is UInt16 || right is int || right is uint || right is long)
					return ((DateTime)left).AddDays(Convert.ToDouble(right, CultureInfo.InvariantCulture));
			}

			var leftType = new ReflectionType(left.GetType());
			var rightType = new ReflectionType(right.GetType());
			var resultType = ReflectionTypeHelper.Instance.GetLargerScalar(leftType, rightType);

			if (resultType.ToType() == typeof(ulong))
				return Convert.ToUInt64(left, CultureInfo.InvariantCulture) + Convert.ToUInt64(right, CultureInfo.InvariantCulture);

			if (resultType.ToType() == typeof(decimal))
				return Convert.ToDecimal(left, CultureInfo.InvariantCulture) + Convert.ToDecimal(right, CultureInfo.InvariantCulture);

			// The sum is done in long and then narrowed, so overflow widens the result instead of
			// wrapping: int.MaxValue + 1 becomes 2147483648, which DownscaleIntegerType returns as
			// a long because it does not fit in an int.
			if (ReflectionTypeHelper.Instance.IsInteger(resultType))
				return DownscaleIntegerType(Convert.ToInt64(left, CultureInfo.InvariantCulture) + Convert.ToInt64(right, CultureInfo.InvariantCulture), resultType.ToType());

			if (ReflectionTypeHelper.Instance.IsFloat(resultType))
				return DownscaleDecimalType(Convert.ToDouble(left, CultureInfo.InvariantCulture) + Convert.ToDouble(right, CultureInfo.InvariantCulture), resultType.ToType());

			// When no numeric type fits, the result is the message text itself, returned as a
			// value and not thrown.
			return SR.ExpressionsIncompatibleOperands;
		}

		protected static object Subtract(object left, object right)
		{
			// Two DateTimes differ by fractional days as a double; times 36 hours apart give 1.5.
			// A DateTime minus a whole number moves back that many days.
			if (left is DateTime)
			{
				if (right is DateTime)
				{
					return ((DateTime)left - (DateTime)right).TotalDays;
				}
				if (right is Int16 || right is UInt16 || right is int || right is uint || right is long)
					return ((DateTime)left).AddDays(-Convert.ToDouble(right, CultureInfo.InvariantCulture));
			}

			var leftType = new ReflectionType(left.GetType());
			var rightType = new ReflectionType(right.GetType());
			var resultType = ReflectionTypeHelper.Instance.GetLargerScalar(leftType, rightType);

			if (resultType.ToType() == typeof(ulong))
				return Convert.ToUInt64(left, CultureInfo.InvariantCulture) - Convert.ToUInt64(right, CultureInfo.InvariantCulture);

			if (resultType.ToType() == typeof(decimal))
				return Convert.ToDecimal(left, CultureInfo.InvariantCulture) - Convert.ToDecimal(right, CultureInfo.InvariantCulture);

			// When both operands are byte, 3 - 5 gives -2, which DownscaleIntegerType returns as
			// long because no unsigned type can hold it.
			if (ReflectionTypeHelper.Instance.IsInteger(resultType))
				return DownscaleIntegerType(Convert.ToInt64(left, CultureInfo.InvariantCulture) - Convert.ToInt64(right, CultureInfo.InvariantCulture), resultType.ToType());

			if (ReflectionTypeHelper.Instance.IsFloat(resultType))
				return DownscaleDecimalType(Convert.ToDouble(left, CultureInfo.InvariantCulture) - Convert.ToDouble(right, CultureInfo.InvariantCulture), resultType.ToType());

			return SR.ExpressionsIncompatibleOperands;
		}

		/// <summary>
		/// A null base gives int 0 and a null exponent gives int 1. Otherwise both sides go to
		/// double and Math.Pow returns a double.
		/// </summary>
		protected static object Power(object left, object right)
		{
			if (left == null)
				return 0;

			if (right == null)
				return 1;

			return Math.Pow(Convert.ToDouble(left, CultureInfo.InvariantCulture), Convert.ToDouble(right, CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// A null on either side gives int 0 before any type promotion.
		/// </summary>
		protected static object Multiply(object left, object right)
		{
			if (left == null)
				return 0;

			if (right == null)
				return 0;

			var leftType = new ReflectionType(left.GetType());
			var rightType = new ReflectionType(right.GetType());
			var resultType = ReflectionTypeHelper.Instance.GetLargerScalar(leftType, rightType);

			if (resultType.ToType() == typeof(ulong))
				return Convert.ToUInt64(left, CultureInfo.InvariantCulture) * Convert.ToUInt64(right, CultureInfo.InvariantCulture);

			if (resultType.ToType() == typeof(decimal))
				return Convert.ToDecimal(left, CultureInfo.InvariantCulture) * Convert.ToDecimal(right, CultureInfo.InvariantCulture);

			if (ReflectionTypeHelper.Instance.IsInteger(resultType))
				return DownscaleIntegerType(Convert.ToInt64(left, CultureInfo.InvariantCulture) * Convert.ToInt64(right, CultureInfo.InvariantCulture), resultType.ToType());

			if (ReflectionTypeHelper.Instance.IsFloat(resultType))
				return DownscaleDecimalType(Convert.ToDouble(left, CultureInfo.InvariantCulture) * Convert.ToDouble(right, CultureInfo.InvariantCulture), resultType.ToType());

			return SR.ExpressionsIncompatibleOperands;
		}

		/// <summary>
		/// Division is done in ulong or decimal when those are the promoted types: ulong 7 / 2 is
		/// 3, and decimal by zero throws DivideByZeroException. Every other type is divided as
		/// double.
		/// </summary>
		protected static object Divide(object left, object right)
		{
			var leftType = left.GetType();
			var rightType = right.GetType();

			var resultType = ReflectionTypeHelper.Instance.GetLargerScalar(new ReflectionType(leftType), new ReflectionType(rightType));

			if (resultType.ToType() == typeof(UInt64))
				return Convert.ToUInt64(left, CultureInfo.InvariantCulture) / Convert.ToUInt64(right, CultureInfo.InvariantCulture);

			if (resultType.ToType() == typeof(decimal))
				return Convert.ToDecimal(left, CultureInfo.InvariantCulture) / Convert.ToDecimal(right, CultureInfo.InvariantCulture);

			// A nonzero value divided by zero gives positive infinity whatever its sign, so -5 / 0
			// is +Infinity. Zero divided by zero falls through and gives NaN.
			if ((Convert.ToDouble(right, CultureInfo.InvariantCulture) == 0) && (Convert.ToDouble(left, CultureInfo.InvariantCulture) != 0))
				return Double.PositiveInfinity;

			return Convert.ToDouble(left, CultureInfo.InvariantCulture) / Convert.ToDouble(right, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Divides as double and truncates toward zero, so -7 \ 2 is -3.5 and then -3, returned as
		/// a double. A nonzero value divided by zero gives +Infinity; 0 \ 0 gives NaN.
		/// </summary>
		protected static object IntegralDivide(object left, object right)
		{
			if ((Convert.ToDouble(right, CultureInfo.InvariantCulture) == 0) && (Convert.ToDouble(left, CultureInfo.InvariantCulture) != 0))
				return Double.PositiveInfinity;

			return Truncate(Convert.ToDouble(left, CultureInfo.InvariantCulture) / Convert.ToDouble(right, CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// A nonzero value modulo zero gives 0. Otherwise the double remainder takes the sign of
		/// the left side: -7 % 3 is -1.
		/// </summary>
		protected static object Modulo(object left, object right)
		{
			if ((Convert.ToDouble(right, CultureInfo.InvariantCulture) == 0) && (Convert.ToDouble(left, CultureInfo.InvariantCulture) != 0))
				return 0d;

			return Convert.ToDouble(left, CultureInfo.InvariantCulture) % Convert.ToDouble(right, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// % matches any run of characters and _ matches one character. The whole text must match,
		/// ignoring case. The rest of the pattern is used as regex syntax as it stands: "A%_c"
		/// becomes ^A.*.c$ and matches "abc".
		/// </summary>
		protected static object Like(object left, object right)
		{
			var result = 
				Regex.IsMatch(
					Convert.ToString(left, CultureInfo.InvariantCulture), 
					"^" + Convert.ToString(right, CultureInfo.InvariantCulture).Replace("%", ".*").Replace("_", ".") + "$", RegexOptions.IgnoreCase);
			return result;
		}

		/// <summary>
		/// All six comparisons share this shape: a null side takes a default value, mismatched
		/// scalars are widened, and any pair that is not IComparable on both sides, including two
		/// nulls, gives false.
		/// </summary>
		protected static object Equal(object left, object right)
		{
			SmartTypeConvertion(ref left, ref right);
			var icomparable = left as IComparable;
			var icomparable2 = right as IComparable;
			var result = (icomparable != null && icomparable2 != null && icomparable.CompareTo(icomparable2) == 0);
			return result;
		}

		/// <summary>
		/// NotEqual is not the negation of Equal: for two nulls or a non-comparable operand, both
		/// return false.
		/// </summary>
		protected static object NotEqual(object left, object right)
		{
			SmartTypeConvertion(ref left, ref right);
			var icomparable = left as IComparable;
			var icomparable2 = right as IComparable;
			var result = (icomparable != null && icomparable2 != null && icomparable.CompareTo(icomparable2) != 0);
			return result;
		}

		protected static object GreaterThanOrEqual(object left, object right)
		{
			SmartTypeConvertion(ref left, ref right);
			var icomparable = left as IComparable;
			var icomparable2 = right as IComparable;
			var result = (icomparable != null && icomparable2 != null && icomparable.CompareTo(icomparable2) >= 0);
			return result;
		}

		protected static object LessThanOrEqual(object left, object right)
		{
			SmartTypeConvertion(ref left, ref right);
			var icomparable = left as IComparable;
			var icomparable2 = right as IComparable;
			var result = (icomparable != null && icomparable2 != null && icomparable.CompareTo(icomparable2) <= 0);
			return result;
		}

		protected static object GreaterThan(object left, object right)
		{
			SmartTypeConvertion(ref left, ref right);
			var icomparable = left as IComparable;
			var icomparable2 = right as IComparable;
			var result = (icomparable != null && icomparable2 != null && icomparable.CompareTo(icomparable2) > 0);
			return result;
		}

		protected static object LessThan(object left, object right)
		{
			SmartTypeConvertion(ref left, ref right);
			var icomparable = left as IComparable;
			var icomparable2 = right as IComparable;
			var result = (icomparable != null && icomparable2 != null && icomparable.CompareTo(icomparable2) < 0);
			return result;
		}

		/// <summary>
		/// Both sides are evaluated before this is called. Convert.ToBoolean turns null into false
		/// and any nonzero number into true, but throws for text other than "true" or "false".
		/// </summary>
		protected static object And(object left, object right)
		{
			var leftBool = Convert.ToBoolean(left, CultureInfo.InvariantCulture);
			var rightBool = Convert.ToBoolean(right, CultureInfo.InvariantCulture);
			var result = leftBool && rightBool;
			return result;
		}

		/// <summary>
		/// The right delegate runs only when the left one gives true, so its side effects and
		/// exceptions are skipped otherwise. Both delegates receive the same argument.
		/// </summary>
		protected static object LazyAnd<T>(Func<T, object> left, Func<T, object> right, T p)
		{
			var result = Convert.ToBoolean(left(p), CultureInfo.InvariantCulture);
			if (result)
				result = Convert.ToBoolean(right(p), CultureInfo.InvariantCulture);

			return result;
		}

		protected static object Or(object left, object right)
		{
			var leftBool = Convert.ToBoolean(left, CultureInfo.InvariantCulture);
			var rightBool = Convert.ToBoolean(right, CultureInfo.InvariantCulture);
			var result = leftBool || rightBool;

			return result;
		}

		/// <summary>
		/// The right delegate runs only when the left one gives false.
		/// </summary>
		protected static object LazyOr<T>(Func<T, object> left, Func<T, object> right, T p)
		{
			var result = Convert.ToBoolean(left(p), CultureInfo.InvariantCulture);
			if (!result)
				result = Convert.ToBoolean(right(p), CultureInfo.InvariantCulture);

			return result;
		}

		protected static object Xor(object left, object right)
		{
			var leftBool = Convert.ToBoolean(left, CultureInfo.InvariantCulture);
			var rightBool = Convert.ToBoolean(right, CultureInfo.InvariantCulture);
			// Equivalent to leftBool != rightBool.
			var result = leftBool ? !rightBool : rightBool;

			return result;
		}

		/// <summary>
		/// Matches the exact type, a subclass of it or an interface it implements. A null right
		/// side, or a right side that is not an IType, gives false. A null left side throws.
		/// </summary>
		protected static object Is(object left, object right)
		{
			var type = right as IType;
			return type != null && (left.GetType() == type.ToType() || type.ToType().IsInstanceOfType(left) || left.GetType().IsSubclassOf(type.ToType()));
		}

		// << operator
		protected static object LeftShift(object left, object right)
		{
			// The boxed type of the left side chooses the width, and any other left type must be a
			// boxed long. The count must be a boxed long, since unboxing an int as long throws
			// InvalidCastException. C# masks the count to the width, so int 1 << 33 is 2.
			if (left is UInt32)
				return ((UInt32)left << (int)(long)right);
			if (left is int)
				return ((int)left << (int)(long)right);
			if (left is UInt64)
				return ((UInt64)left << (int)(long)right);

			return ((long)left << (int)(long)right);
		}

		// >> operator
		protected static object RightShift(object left, object right)
		{
			// As in LeftShift, the shift count must arrive boxed as a long.
			if (left is UInt32)
				return ((UInt32)left >> (int)(long)right);
			if (left is int)
				return ((int)left >> (int)(long)right);
			if (left is UInt64)
				return ((UInt64)left >> (int)(long)right);

			// Signed types shift arithmetically and keep the sign, so -8 >> 1 is -4; unsigned
			// types fill with zeros.
			return ((Int64)left >> (int)(long)right);
		}

		/// <summary>
		/// Returns -1, 0 or 1. If only the right side is comparable, the comparison is run from
		/// that side and negated: Compare(null, 5) runs 5.CompareTo(null), which gives 1, and
		/// returns -1.
		/// </summary>
		protected static int Compare(object o1, object o2)
		{
			var c1 = o1 as IComparable;
			var c2 = o2 as IComparable;

			if (c1 == null && c2 == null)
				throw new InvalidOperationException(SR.ExpressionsOperandsCannotBeCompared);

			if (c1 != null)
				return Math.Sign(c1.CompareTo(c2));

			return -Math.Sign(c2.CompareTo(c1));
		}

		/// <summary>
		/// A null becomes false for bool, an empty string for string, or the default of any other
		/// value type. Reference types stay null, and a non-null value is returned unchanged.
		/// </summary>
		protected static object NullChecker(object o, Type t)
		{
			var result = o;
			if (o == null)
			{
				if (t == typeof(bool))
					result = false;
				else if (t == typeof(string))
					result = String.Empty;
				else if (t.IsValueType)
					return Activator.CreateInstance(t);
				else
					return null;
			}
			return result;
		}

		private static void SmartTypeConvertion(ref object left, ref object right)
		{
			if (left == null & right == null)
				return;

			// A null side borrows the type of the other side. Both sides then have the same type,
			// so the early return below fires and no widening happens.
			var leftType = new ReflectionType(left != null ? left.GetType() : right.GetType()); // If left is null means need to select right which is not null
			var rightType = new ReflectionType(right != null ? right.GetType() : left.GetType()); // If right is null means need to select left which is not null

			if (left == null)
				left = ReflectionTypeHelper.Instance.GetDefaultValue(rightType);

			if (right == null)
				right = ReflectionTypeHelper.Instance.GetDefaultValue(leftType);

			// Values of the same type, or with a non-scalar side, are compared as they are.
			if (leftType == rightType || !ReflectionTypeHelper.Instance.IsScalar(leftType) || !ReflectionTypeHelper.Instance.IsScalar(rightType))
				return;

			// The side that is not already of the larger scalar type is converted to it with
			// Convert.ChangeType, so CompareTo sees two values of one type.
			var scalarType = ReflectionTypeHelper.Instance.GetLargerScalar(leftType, rightType);

			if (scalarType != leftType)
				left = Convert.ChangeType(left, scalarType.ToType(), CultureInfo.InvariantCulture);

			if (rightType != scalarType)
				right = Convert.ChangeType(right, scalarType.ToType(), CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Picks the result type from a 64-bit result and the operand type, widening only as far as
		/// needed. Byte 100 + 100 gives 200, which exceeds 127, so it comes back as ushort. Sbyte
		/// 100 + 100 comes back as short. An int result above int.MaxValue comes back as long.
		/// </summary>
		private static object DownscaleIntegerType(long value, Type type)
		{
			if (value >= 0)
			{
				if (type == typeof(ulong) || ScaleToULong(value, type))
					return (ulong)value;

				if (type == typeof(uint) || ScaleToUInt(value, type))
					return (uint)value;

				if (type == typeof(ushort) || ScaleToUShort(value, type))
					return (ushort)value;

				if (type == typeof(byte))
					return (byte)value;
			}

			if (type == typeof(long) || ScaleToLong(value, type))
				return value;

			if (type == typeof(int) || ScaleToInt(value, type))
				return (int)value;

			if (type == typeof(short) || ScaleToShort(value, type))
				return (short)value;

			if (type == typeof(sbyte))
				return (sbyte)value;

			return value;
		}

		private static bool ScaleToULong(long value, Type type)
		{
			return (type == typeof(uint) || type == typeof(ushort) || type == typeof(byte)) && value > uint.MaxValue;
		}

		private static bool ScaleToUInt(long value, Type type)
		{
			return (type == typeof(ushort) || type == typeof(byte)) && value > ushort.MaxValue;
		}

		private static bool ScaleToUShort(long value, Type type)
		{
			return type == typeof(byte) && value > sbyte.MaxValue;
		}

		private static bool ScaleToLong(long value, Type type)
		{
			return (type == typeof(int) || type == typeof(short) || type == typeof(sbyte)) && (value > int.MaxValue || value < int.MinValue);
		}

		private static bool ScaleToInt(long value, Type type)
		{
			return (type == typeof(short) || type == typeof(sbyte)) && (value > short.MaxValue || value < short.MinValue);
		}

		private static bool ScaleToShort(long value, Type type)
		{
			return type == typeof(sbyte) && (value > sbyte.MaxValue || value < sbyte.MinValue);
		}

		private static bool ScaleToDouble(double value, Type type)
		{
			return type == typeof(sbyte) && (value > float.MaxValue || value < float.MinValue);
		}

		/// <summary>
		/// Double stays double, float is cast back to float, and bool becomes true for any nonzero
		/// value. Every other type receives the double unchanged.
		/// </summary>
		private static object DownscaleDecimalType(double value, Type type)
		{
			if (type == typeof(double) || ScaleToDouble(value, type))
				return value;

			if (type == typeof(float))
				return (float)value;

			if (type == typeof(bool))
				return !(value == 0);

			return value;
		}

		/// <summary>
		/// Rounds toward zero: 2.7 becomes 2 and -2.7 becomes -2. NaN stays NaN.
		/// </summary>
		private static double Truncate(double value)
		{
			return value < 0 ? Math.Ceiling(value) : Math.Floor(value);
		}

		/// <summary>
		/// The name is matched ignoring case, on public or non-public, instance or static members;
		/// a null object gives null.
		/// </summary>
		private static PropertyInfo GetPropertyInfo(object obj, string propertyName)
		{
			if (obj != null)
				return obj.GetType().GetProperty(propertyName, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);

			return null;
		}

		private static FieldInfo GetFieldInfo(object obj, string propertyName)
		{
			if (obj != null)
				return obj.GetType().GetField(propertyName, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);

			return null;
		}

		/// <summary>
		/// A property is tried before a field with the same name; when neither exists the result is
		/// null, not an error.
		/// </summary>
		private static object GetPropertyValue(object obj, string propertyName)
		{
			var propInfo = GetPropertyInfo(obj, propertyName);
			if (propInfo != null)
			{
				return propInfo.GetValue(obj, null);
			}

			var fieldInfo = GetFieldInfo(obj, propertyName);
			if (fieldInfo != null)
			{
				return fieldInfo.GetValue(obj);
			}

			return null;
		}
	}
}

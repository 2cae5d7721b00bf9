using System;
using System.Collections.Generic;
using System.Linq;

namespace Synetors.Reports.Expressions
{
    /// <summary>
    /// The rules of the expression language's types: which types it supports and knows by name,
    /// which are scalars and in what order they widen, which conversions are allowed and which
    /// function overload fits its arguments best.
    /// </summary>
    internal class ReflectionTypeHelper
    {
        /// <summary>
        /// Scalars from the narrowest to the widest; two scalars combine to the later one.
        /// </summary>
        private static readonly Type[] Scalars =
        {
            typeof(bool), typeof(sbyte), typeof(byte), typeof(short), typeof(ushort), typeof(int), typeof(uint),
            typeof(long), typeof(ulong), typeof(float), typeof(double), typeof(decimal)
        };

        private static readonly Type[] Integers =
        {
            typeof(sbyte), typeof(byte), typeof(short), typeof(ushort), typeof(int), typeof(uint), typeof(long), typeof(ulong)
        };

        private static readonly Type[] Floats = { typeof(float), typeof(double) };

        private static readonly ReflectionTypeHelper _instance = new ReflectionTypeHelper();

        /// <summary>
        /// The types that built-in functions have an overload for, by their name. The names are
        /// also the type names that expressions can use, as in "x Is String".
        /// </summary>
        internal static readonly IDictionary<string, IType> SupportedTypes =
            Scalars.Concat(new[] { typeof(char), typeof(string), typeof(DateTime), typeof(object) })
                .ToDictionary(type => type.Name, type => (IType)new ReflectionType(type), StringComparer.OrdinalIgnoreCase);

        internal static ReflectionTypeHelper Instance
        {
            get { return _instance; }
        }

        internal static bool IsOfType<T>(Type type)
        {
            return typeof(T).IsAssignableFrom(type);
        }

        /// <summary>
        /// A value converts to a type it is assignable to, and a number to a wider number or, as
        /// a long (the type of integer literals), to an int (the type that counts and indexes
        /// take). A nullable target accepts what its underlying type accepts.
        /// </summary>
        internal static bool CanConvertTo(Type from, Type to)
        {
            if (from == null || to == null)
                return false;

            var underlying = Nullable.GetUnderlyingType(to);
            if (underlying != null)
                return CanConvertTo(from, underlying);

            return to.IsAssignableFrom(from) || (IsNumber(from) && IsNumber(to)
                && (Array.IndexOf(Scalars, to) >= Array.IndexOf(Scalars, from) || (from == typeof(long) && to == typeof(int))));
        }

        internal bool IsInteger(IType type)
        {
            return type != null && Integers.Contains(type.ToType());
        }

        internal bool IsFloat(IType type)
        {
            return type != null && Floats.Contains(type.ToType());
        }

        internal bool IsScalar(IType type)
        {
            return type != null && Scalars.Contains(type.ToType());
        }

        /// <summary>
        /// Gives back whichever of the two is the wider scalar (the first on a tie), or the first
        /// that is not a scalar.
        /// </summary>
        internal IType GetLargerScalar(IType first, IType second)
        {
            if (!IsScalar(first))
                return first;
            if (!IsScalar(second))
                return second;

            return Array.IndexOf(Scalars, second.ToType()) > Array.IndexOf(Scalars, first.ToType()) ? second : first;
        }

        /// <summary>
        /// At parse time a value of unknown type (none, or object) may turn out to be of any type.
        /// </summary>
        internal bool CanConvertTo(IType from, IType to)
        {
            if (to == null)
                return false;

            return IsUnknown(from) || CanConvertTo(from.ToType(), to.ToType());
        }

        /// <summary>
        /// The supported type with the given name, or null.
        /// </summary>
        internal IType ParseType(string typeName)
        {
            IType type;
            return typeName != null && SupportedTypes.TryGetValue(typeName, out type) ? type : null;
        }

        /// <summary>
        /// What a missing value counts as: false, an empty string, a zero value, or null.
        /// </summary>
        internal object GetDefaultValue(IType type)
        {
            var clrType = type.ToType();
            if (clrType == typeof(string))
                return string.Empty;

            return clrType.IsValueType ? Activator.CreateInstance(clrType) : null;
        }

        /// <summary>
        /// Whether overload <paramref name="first"/> fits the arguments at least as well as
        /// <paramref name="second"/>: its conversions cost no more in total.
        /// </summary>
        internal bool IsBetterThan(ArgumentList arguments, FunctionCall first, FunctionCall second)
        {
            if (arguments == null)
                return true;

            int firstCost = 0, secondCost = 0;
            for (int i = 0; i < arguments.Arguments.Count; i++)
            {
                var argumentType = arguments.Arguments[i].ResultType;
                firstCost += GetConversionCost(argumentType, first.Parameters[i].VariableType);
                secondCost += GetConversionCost(argumentType, second.Parameters[i].VariableType);
            }

            return firstCost <= secondCost;
        }

        /// <summary>
        /// 0 for the same type, then widening a scalar (the nearer the cheaper), narrowing it,
        /// passing it as object, and last a guess about a value of unknown type.
        /// </summary>
        private int GetConversionCost(IType from, IType to)
        {
            var toType = to.ToType();
            if (IsUnknown(from))
                return toType == typeof(object) ? 0 : 5000;

            var fromType = from.ToType();
            if (fromType == toType)
                return 0;

            if (IsScalar(from) && IsScalar(to))
            {
                int distance = Array.IndexOf(Scalars, toType) - Array.IndexOf(Scalars, fromType);
                return distance > 0 ? 10 + distance : 100 - distance;
            }

            return toType == typeof(object) ? 1000 : 2000;
        }

        private static bool IsUnknown(IType type)
        {
            return type == null || type.ToType() == typeof(object);
        }

        private static bool IsNumber(Type type)
        {
            return type != typeof(bool) && Scalars.Contains(type);
        }
    }
}

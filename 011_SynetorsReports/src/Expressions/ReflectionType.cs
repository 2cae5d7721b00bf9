/*
 * Adapts CLR reflection to the IType, IPropertyInfo and IMethodInfo interfaces that the expression
 * code works with. ReflectionType wraps a Type and hands out ReflectionPropertyInfo wrappers for
 * its public properties. ReflectionMethodInfo invokes a MethodInfo after converting its arguments.
 * The static Get…Type methods create a new instance on every call, so types are compared through
 * Equals or ToType rather than by reference.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Synetors.Reports.Expressions
{
    /// <summary>
    /// An <see cref="IType"/> over a CLR type. Two instances are equal when they wrap the same
    /// type, and an instance also equals the <see cref="Type"/> it wraps.
    /// </summary>
    internal class ReflectionType : IType
    {
        /// <summary>
        /// The wrapped type, which decides equality, hashing and every lookup.
        /// </summary>
        private readonly Type _type;

        public ReflectionType(Type type)
        {
            this._type = type;
        }

        internal static IType GetBoolType()
        {
            return new ReflectionType(typeof(bool));
        }

        internal static IType GetIntType()
        {
            return new ReflectionType(typeof(int));
        }

        internal static IType GetLongType()
        {
            return new ReflectionType(typeof(long));
        }

        internal static IType GetDoubleType()
        {
            return new ReflectionType(typeof(double));
        }

        internal static IType GetStringType()
        {
            return new ReflectionType(typeof(string));
        }

        internal static IType GetDateTimeType()
        {
            return new ReflectionType(typeof(DateTime));
        }

        /// <summary>
        /// Types of the core library go by their full name; others by their assembly-qualified
        /// name, so that <see cref="ReflectionTypeFactory"/> finds them again.
        /// </summary>
        public string TypeName
        {
            get { return this._type.Assembly == typeof(object).Assembly ? this._type.FullName : this._type.AssemblyQualifiedName; }
        }

        public Type ToType()
        {
            return this._type;
        }

        public IPropertyInfo GetProperty(string name)
        {
            // Matches the name in any letter case, on static as well as instance properties, and
            // gives null when no property has it.
            var property = this._type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.IgnoreCase);
            return property == null ? null : new ReflectionPropertyInfo(property);
        }

        public IEnumerable<IPropertyInfo> GetProperties()
        {
            // Only instance properties are listed, and indexers are left out because they need
            // index arguments.
            return this._type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(property => property.GetIndexParameters().Length == 0)
                .Select(property => (IPropertyInfo)new ReflectionPropertyInfo(property))
                .ToList();
        }

        public override bool Equals(object obj)
        {
            var type = obj as IType;
            // An IType compares by the type it wraps; any other object is equal only when it is
            // that same Type.
            return type != null ? type.ToType() == this._type : obj as Type == this._type;
        }

        public override int GetHashCode()
        {
            // Hashes like the wrapped Type, so equal wrappers fall into the same bucket.
            return this._type.GetHashCode();
        }

        public override string ToString()
        {
            // The short name, such as Int32 rather than System.Int32.
            return this._type.Name;
        }

        private class ReflectionPropertyInfo : IPropertyInfo
        {
            private readonly PropertyInfo _property;

            internal ReflectionPropertyInfo(PropertyInfo property)
            {
                this._property = property;
            }

            public string Name
            {
                get { return this._property.Name; }
            }

            public IType PropertyType
            {
                // A new wrapper on each read, so it must be compared with Equals.
                get { return new ReflectionType(this._property.PropertyType); }
            }

            public object GetValue(object instance, object[] index)
            {
                return this._property.GetValue(instance, index);
            }
        }
    }

    /// <summary>
    /// Runs a CLR method; each argument is converted to its parameter's type first.
    /// </summary>
    internal class ReflectionMethodInfo : IMethodInfo
    {
        private readonly MethodInfo _method;

        internal ReflectionMethodInfo(MethodInfo method)
        {
            this._method = method;
        }

        public object Invoke(object instance, object[] arguments)
        {
            var parameters = this._method.GetParameters();
            // Null and values already of the parameter's type pass as they are. Other values go
            // through Convert.ChangeType with the invariant culture, so a long 5 becomes an int 5
            // and the string "1.5" becomes a double 1.5 on any machine.
            var converted = parameters.Select((parameter, i) => arguments[i] == null || parameter.ParameterType.IsInstanceOfType(arguments[i])
                ? arguments[i]
                : Convert.ChangeType(arguments[i], parameter.ParameterType, CultureInfo.InvariantCulture)).ToArray();
            return this._method.Invoke(instance, converted);
        }
    }
}

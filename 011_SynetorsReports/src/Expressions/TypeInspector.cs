using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Synetors.Reports.Expressions
{
    /// <summary>
    /// Makes functions and variables of a type's public methods, properties and fields, so that
    /// expressions can call them (the Math, DateTime and String functions, or custom ones).
    /// </summary>
    internal class TypeInspector
    {
        private static readonly TypeInspector _instance = new TypeInspector();

        internal static TypeInspector Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// One function per public static method of the type. With <paramref name="exclude"/>
        /// the named methods are left out; otherwise only they are taken (all with no names).
        /// </summary>
        internal IEnumerable<CustomFunctionCall> InspectMethods(IType type, IEnumerable<string> names = null, bool exclude = false)
        {
            return type.ToType().GetMethods(BindingFlags.Public | BindingFlags.Static)
                .Where(method => names == null || exclude != names.Contains(method.Name, StringComparer.OrdinalIgnoreCase))
                .Where(IsCallable)
                .Select(CreateFunction)
                .ToList();
        }

        /// <summary>
        /// One function per public method of the type with that name, static or not.
        /// </summary>
        internal IEnumerable<CustomFunctionCall> InspectMethod(IType type, string name)
        {
            return type.ToType().GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance)
                .Where(method => method.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
                .Where(IsCallable)
                .Select(CreateFunction)
                .ToList();
        }

        /// <summary>
        /// One variable per public static property or field of the type, all or only the named
        /// ones, that reads its value when evaluated.
        /// </summary>
        internal IEnumerable<Variable> InspectProperties(IType type, IEnumerable<string> names = null)
        {
            var clrType = type.ToType();
            var properties = clrType.GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Where(property => property.GetIndexParameters().Length == 0)
                .Select(property => new Variable
                {
                    Name = property.Name,
                    VariableType = new ReflectionType(property.PropertyType),
                    Value = () => property.GetValue(null, null)
                });
            var fields = clrType.GetFields(BindingFlags.Public | BindingFlags.Static)
                .Select(field => new Variable
                {
                    Name = field.Name,
                    VariableType = new ReflectionType(field.FieldType),
                    Value = () => field.GetValue(null)
                });

            return properties.Concat(fields)
                .Where(variable => names == null || names.Contains(variable.Name, StringComparer.OrdinalIgnoreCase))
                .ToList();
        }

        private static bool IsCallable(MethodInfo method)
        {
            return !method.IsSpecialName && !method.IsGenericMethodDefinition
                && method.GetParameters().All(parameter => !parameter.ParameterType.IsByRef && !parameter.ParameterType.IsPointer);
        }

        private static CustomFunctionCall CreateFunction(MethodInfo method)
        {
            return new CustomFunctionCall
            {
                Name = method.Name,
                ReturnType = new ReflectionType(method.ReturnType),
                Parameters = method.GetParameters()
                    .Select(parameter => new Variable { Name = parameter.Name, VariableType = new ReflectionType(parameter.ParameterType) })
                    .ToList(),
                Method = new ReflectionMethodInfo(method)
            };
        }
    }
}

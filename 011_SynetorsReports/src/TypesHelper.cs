using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using Synetors.Reports.Engine;
using Synetors.Reports.Expressions;

namespace Synetors.Reports
{
    /// <summary>
    /// Provides helper methods for working with types.
    /// </summary>
    internal class TypesHelper
    {
        private const string NullableTypeName = "System.Nullable`1";

        /// <summary>
        /// Evaluates whether specified type represents on bacis type.
        /// </summary>
        /// <param name="typeName">Full type name.</param>
        /// <returns>True if specified type represents basic type; otherwise false.</returns>
        internal static bool IsBasicType(string typeName)
        {
            // For example, "System.Nullable`1<System.Int32>" is checked as "System.Int32".
            if (IsNullableBasicType(typeName))
                typeName = UnwrapNullableBasicType(typeName);

            return BasicTypes.Instance.BasicTypeNames.Contains(typeName);
        }

        /// <summary>
        /// Evaluates whether specified argument is valid for current type.
        /// </summary>
        /// <param name="typeName">Full type name.</param>
        /// <param name="value">Value of the argument.</param>
        /// <returns>True if specified argument is valid; otherwise false.</returns>
        internal static bool IsValidArgument(string typeName, string value)
        {
            try
            {
                // Only FormatException and ArgumentNullException count as invalid input; other
                // exceptions from the parser, such as OverflowException, reach the caller.
                GetValue(typeName, value);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
            catch (ArgumentNullException)
            {
                return false;
            }
        }

        /// <summary>
        /// Parses specified value as specified type.
        /// </summary>
        /// <param name="typeName">Full type name.</param>
        /// <param name="value">Value of the argument.</param>
        /// <returns>Returns the parsed value, or the value itself if the type has no parser.</returns>
        internal static object GetValue(string typeName, string value)
        {
            // Anything after the first comma, such as an assembly name, is dropped before the
            // parser lookup.
            int ind = typeName.IndexOf(",");
            if (ind >=  0)
            {
                typeName = typeName.Substring(0, ind);
            }

            if (IsNullableBasicType(typeName))
            {
                // For a nullable type, a null or empty value parses to null instead of failing.
                if (String.IsNullOrEmpty(value)) return null;
                typeName = UnwrapNullableBasicType(typeName);
            }

            Func<string, object> func;
            if (!BasicTypes.Instance.ParseFunctions.TryGetValue(typeName, out func))
            {
                // Types without a parser get the raw string back, so every such value counts as
                // valid.
                return value;
            }
            return func(value);
        }

        /// <summary>
        /// Maps basic .NET type to mtype from the expression evaluator library.
        /// </summary>
        /// <param name="type">Full type name.</param>
        /// <returns>Returns mapped basic type.</returns>
        internal static Type MapBasicTypeToExpressionsType(Type type)
        {

            string fullName = type.FullName;
            // Names are compared case-insensitively with FullName; a type that fits none of the
            // groups maps to null.
            if (BasicTypes.Instance.BooleanTypeName.Equals(fullName, StringComparison.OrdinalIgnoreCase))
            {
                return BasicTypes.Instance.Boolean;
            }

            if (BasicTypes.Instance.ShortTypeName.Equals(fullName, StringComparison.OrdinalIgnoreCase) ||
                BasicTypes.Instance.UshortTypeName.Equals(fullName, StringComparison.OrdinalIgnoreCase) ||
                BasicTypes.Instance.IntTypeName.Equals(fullName, StringComparison.OrdinalIgnoreCase) ||
                BasicTypes.Instance.UintTypeName.Equals(fullName, StringComparison.OrdinalIgnoreCase) ||
                BasicTypes.Instance.LongTypeName.Equals(fullName, StringComparison.OrdinalIgnoreCase) ||
                BasicTypes.Instance.UlongTypeName.Equals(fullName, StringComparison.OrdinalIgnoreCase) ||
                BasicTypes.Instance.ByteTypeName.Equals(fullName, StringComparison.OrdinalIgnoreCase) ||
                BasicTypes.Instance.SByteTypeName.Equals(fullName, StringComparison.OrdinalIgnoreCase))
            {
                return BasicTypes.Instance.Int;
            }

            if (BasicTypes.Instance.SingleTypeName.Equals(fullName, StringComparison.OrdinalIgnoreCase) ||
                BasicTypes.Instance.DoubleTypeName.Equals(fullName, StringComparison.OrdinalIgnoreCase) ||
                BasicTypes.Instance.DecimalTypeName.Equals(fullName, StringComparison.OrdinalIgnoreCase))
            {
                // Single, Double and Decimal all map to the same Single entry.
                return BasicTypes.Instance.Single;
            }

            if (BasicTypes.Instance.CharTypeName.Equals(fullName, StringComparison.OrdinalIgnoreCase) ||
                BasicTypes.Instance.StringTypeName.Equals(fullName, StringComparison.OrdinalIgnoreCase))
            {
                return BasicTypes.Instance.String;
            }

            if (BasicTypes.Instance.DateTimeTypeName.Equals(fullName, StringComparison.OrdinalIgnoreCase))
            {
                return BasicTypes.Instance.DateTime;
            }

            return null;
        }

        /// <summary>
         /// Gets type from full type name.
         /// </summary>
         /// <param name="typeName">Full type name.</param>
         /// <returns>Returns type corresponding to specified type name.</returns>
        internal static Type GetBasicType(string typeName)
        {
            if (IsNullableBasicType(typeName))
                typeName = UnwrapNullableBasicType(typeName);

            // This returns null if the name cannot be resolved.
            return Type.GetType(typeName);
        }

        /// <summary>
        /// Determines whether specified type is Nullable.
        /// </summary>
        /// <param name="typeName">Full type name.</param>
        /// <returns>True if specified type is Nullable; otherwise false.</returns>
        internal static bool IsNullableBasicType(string typeName)
        {
            if (String.IsNullOrEmpty(typeName)) return false;
            // The match is on the prefix only, so any name that begins with "System.Nullable`1"
            // counts as nullable.
            return typeName.StartsWith(NullableTypeName, StringComparison.CurrentCulture);
        }

        /// <summary>
        ///  Gets the underlying type.
        /// </summary>
        /// <param name="typeName">Full type name.</param>
        /// <returns>Returns the underlying type if the specified type is Nullable; otherwise null.</returns>
        internal static string UnwrapNullableBasicType(string typeName)
        {
            if (String.IsNullOrEmpty(typeName)) return null;
            int beginOffset = typeName.IndexOf("<");
            if (beginOffset < 0) return null;
            beginOffset++;
            int endOffset = typeName.IndexOf(">", beginOffset);
            if (endOffset < 0) return null;
            // This returns the text between the first "<" and the following ">".
            return typeName.Substring(beginOffset, endOffset - beginOffset);
        }

        internal static Type LoadType(string typeName)
        {
            // The assemblyName is included
            if(typeName.Split(',').Length <= 2)
            {
                return GetTypeFromLoadedAssemblies(typeName);
            }

            try
            {
                return Type.GetType(typeName);
            }
            catch (System.IO.FileLoadException ex)
            {
                // Only load failures are wrapped; Type.GetType returns null when it cannot find
                // the type.
                throw new EngineException(SR.CouldNotLoadTypeErrorMsg(typeName), ex);
            }
        }

        private static List<Assembly> GetLoadedAssemblies()
        {
            // Each deployment part that is not loaded yet is loaded from its application resource
            // stream. These deployment APIs are used on the UI thread, which is why
            // GetTypeFromLoadedAssemblies calls this through UiThreadHelper.
            var assemblies = from ap in Deployment.Current.Parts select ap.Assembly ?? LoadPart(ap);
            return assemblies.ToList();
        }

        /// <summary>
        /// Application and StreamResourceInfo are PresentationFramework types, which Mono lacks, so
        /// they stay in this method: the parts of this host are all loaded already and never reach it.
        /// </summary>
        private static Assembly LoadPart(AssemblyPart part)
        {
            var stream = Application.GetResourceStream(new Uri(part.Source, UriKind.Relative));
            return new AssemblyPart().Load(stream.Stream);
        }

        private static Type GetTypeByAssemblyQualifiedNameStartsWith(string typeName, string assemblyName, IEnumerable<Assembly> assemblies)
        {
            // The assembly name is matched as a prefix of FullName, so "Foo" also matches
            // "Foo.Bar" and the first such assembly that contains the type wins.
            foreach (var assembly in assemblies.Where(a => a.FullName.StartsWith(assemblyName, StringComparison.CurrentCulture)))
            {
                var type = assembly.GetTypes().FirstOrDefault(t => t.FullName == typeName);
                if (type != null)
                {
                    return type;
                }
            }

            return null;
        }

        private static Type GetTypeFromLoadedAssemblies(string typeName)
        {
            int ci = typeName.IndexOf(",");
            if (ci < 0)
            {
                return Type.GetType(typeName);
            }

            // For example, "A.B.C, Lib" gives the assembly name "Lib" and the type name "A.B.C".
            string assemblyName = typeName.Substring(ci + 1).Trim();
            string simpleTypeName = typeName.Substring(0, ci).Trim();

            // Any failure while loading is rethrown as an EngineException that names the requested
            // type.
            var assemblies = UiThreadHelper.EvaluateInUiThread(GetLoadedAssemblies,
                                                                    e => new EngineException(SR.CouldNotLoadTypeErrorMsg(typeName), e));
            return GetTypeByAssemblyQualifiedNameStartsWith(simpleTypeName, assemblyName, assemblies);
        }
    }
}

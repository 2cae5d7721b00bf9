/*
 * Fetches report data by calling, through reflection, a constructor or method described by an
 * object data source. Arguments come from supplied report parameter values or from quoted literals
 * in the data source definition. The result is normalized into a sequence: null becomes an empty
 * list, and a single non-sequence object becomes a one-item list. A sequence whose items are basic
 * types is rewrapped as BasicTypeWrapper items. The limited Execute overload pulls from the full
 * Execute and stops after the requested count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

using Synetors.Reports.Expressions;

namespace Synetors.Reports.Engine.Data
{
    class ObjectDataProvider : IReportDataProvider
    {
        /// <summary>
        /// Generic definition name used to recognize IEnumerable&lt;T&gt; by name on a type or its
        /// interfaces.
        /// </summary>
        private const string EnumerableInterfaceName = "System.Collections.Generic.IEnumerable`1";

        private ObjectDataSource _objectDataSource;
        /// <summary>
        /// Values keyed by data source parameter name, consulted only for arguments written as
        /// "=Parameters." references.
        /// </summary>
        private IDictionary<string, object> _parameterValues;

		public ObjectDataProvider(ObjectDataSource objectDataSource)
		{
			_objectDataSource = objectDataSource;
			_parameterValues = new Dictionary<string, object>();
		}

		public ObjectDataProvider(ObjectDataSource objectDataSource, IDictionary<string, object> parameterValues)
		{
			_objectDataSource = objectDataSource;
			_parameterValues = parameterValues;
		}

        public IEnumerable Execute()
        {            
			var type = TypesHelper.LoadType(_objectDataSource.InvocationType);

			if (type == null)
				throw new EngineDataException(SR.CouldNotFindInformationForTypeErrorMsg(_objectDataSource.InvocationType));

			// Values and types are built from the same parameter list in the same order, so
			// position i of each matches the i-th parameter of the overload being looked up.
			object[] parameterValues = _objectDataSource.Parameters.Select(param => GetArgumentValue(param.Name, param.Type, param.Value, _parameterValues))
				.ToArray();
			var parameterTypes = _objectDataSource.Parameters.Select(param => TypesHelper.GetBasicType(param.Type)).ToArray();
			var methodName = TrimInvocationMethod(_objectDataSource.InvocationMethod);
			object result;
        	
			// ".ctor" selects a constructor, and the newly built object itself is the data.
			if (methodName == ".ctor")
			{
				var constructor = type.GetConstructor(BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic, null, parameterTypes, null);
				result = constructor.Invoke(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic, null, parameterValues, CultureInfo.CurrentCulture);
			}
			else
			{
				var method = type.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic, null, parameterTypes, null);

				if (method == null)
					throw new EngineDataException(SR.CouldNotFindMethodForTypeErrorMsg(methodName, _objectDataSource.InvocationType));

				if (method.IsStatic)
				{
					result = method.Invoke(null, parameterValues);
				}
				else
				{
					// Instance methods need a parameterless constructor, public or not, to create
					// the object they run on.
					var constructor = type.GetConstructor(BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic, null, new Type[0], null);

					if (constructor == null)
						throw new EngineDataException(SR.ParameterlessConstructorMissingErrorMsg(_objectDataSource.InvocationType));

					var instance = constructor.Invoke(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] {}, CultureInfo.CurrentCulture);

					result = method.Invoke(instance, parameterValues);
				}
			}

			if (result == null)
				return new List<object>();

			// For example, a method returning one Customer object yields a List<Customer> holding
			// that object.
			if (!IsEnumerable(result.GetType()))
			{
				result = WrapIntoList(result);
			}

			if (IsCollectionOfBasicType(result.GetType()))
			{
				result = BuildBasicTypeWrapper(result as IEnumerable);
			}

			return result as IEnumerable;
        }

        /// <summary>
        /// Lazy: the full Execute runs on the first MoveNext and again on every fresh enumeration;
        /// with recordsToFetch 2, two items are yielded and the third pass stops, while 0 or less
        /// yields nothing.
        /// </summary>
        public IEnumerable Execute(long recordsToFetch)
        {
            foreach (var item in Execute())
            {
                if (recordsToFetch <= 0)
                    yield break;

                recordsToFetch--;
                yield return item;
            }
        }

        public IEnumerable<string> ParameterNamesInQuery
        {
            get { return new List<string>(); }
        }

        public DataItemTypeInfo ItemInfo
        {
            get { return null; }
        }

		/// <summary>
		/// Takes the name between "::" and the first "(" after it; for example
		/// "Ns.Type::GetData(System.Int32)" gives "GetData", and null is returned if either marker
		/// is missing.
		/// </summary>
		private static string TrimInvocationMethod(string invocationMethod)
		{
			int startIndex = invocationMethod.IndexOf("::", StringComparison.Ordinal);
			if (startIndex < 0)
				return null;

			startIndex += 2;

			int endIndex = invocationMethod.IndexOf("(", startIndex, StringComparison.Ordinal);
			if (endIndex < 0)
				return null;

			return invocationMethod.Substring(startIndex, endIndex - startIndex);
		}

		/// <summary>
		/// A "=Parameters." argument with a supplied value returns it unchanged when null or when
		/// its runtime type's full name equals the declared type, and otherwise converts its string
		/// form. A quoted literal such as ="abc" drops the leading =" and the last character, then
		/// parses "abc". Anything else, including a parameter reference with no supplied value,
		/// gives null.
		/// </summary>
		private static object GetArgumentValue(string argumentName, string type, string value, IDictionary<string, object> parameterValues)
		{
            if (value.StartsWith("=Parameters.", StringComparison.Ordinal) && parameterValues.ContainsKey(argumentName))
        	{
        	    var parameterValue = parameterValues[argumentName];
        	    return (parameterValue == null || parameterValue.GetType().FullName == type) ? parameterValue : TypesHelper.GetValue(type, parameterValue.ToString());
        	}
        	if(value.StartsWith("=\"", StringComparison.Ordinal))
			{
        	    // The format must be = " + something + "
			    var parsedValue = StringHelper.ParseLiteral(value.Substring(2, value.Length - 3));
			    return TypesHelper.GetValue(type, parsedValue);
			}
            
            return null;
		}

		private static bool IsEnumerable(Type type)
		{
            // Basic types are checked first, so any basic type that implements IEnumerable<T>
            // still counts as a single value.
            if (TypesHelper.IsBasicType(type.FullName))
                return false;

			if(type.FullName == EnumerableInterfaceName)
			{
				return true;
			}
			
			return type.GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition().FullName == EnumerableInterfaceName);
		}

        private static IEnumerable WrapIntoList(object result)
        {
            // The list's element type is the result's runtime type.
            var type = typeof (List<>).MakeGenericType(result.GetType());
            IList list = Activator.CreateInstance(type) as IList;
            
            if (list == null)
                return null;

            list.Add(result);

            return list;
        }

		/// <summary>
		/// Converts an enumerable collection of basic types into a collection of BasicTypeWrapper instances. 
		/// </summary>
		/// <param name="enumerable">The collection of basic types. </param>
		/// <returns>The new collection containing items of type BasicTypeWrapper.</returns>
		private static object BuildBasicTypeWrapper(IEnumerable enumerable)
		{
			List<BasicTypeWrapper> convertedCollection = new List<BasicTypeWrapper>();
			foreach (var item in enumerable)
			{
				convertedCollection.Add(new BasicTypeWrapper { Data = item });
			}

			return convertedCollection;
		}

		private static bool IsCollectionOfBasicType(Type type)
		{
			if(type.FullName == EnumerableInterfaceName && type.IsGenericTypeDefinition)
			{
				var itemType = type.GetGenericArguments()[0];
				return TypesHelper.IsBasicType(itemType.FullName);
			}

			// Only the first IEnumerable<T> interface found is inspected; for a type with several,
			// which one comes first depends on GetInterfaces ordering.
			var innerType = type.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition().FullName == EnumerableInterfaceName);
			if (innerType != null)
			{
				var innerItemType = innerType.GetGenericArguments()[0];
				return TypesHelper.IsBasicType(innerItemType.FullName);
			}
			return false;
		}
	}
}

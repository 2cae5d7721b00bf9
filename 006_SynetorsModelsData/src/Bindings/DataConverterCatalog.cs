/*
 * Keeps a process-wide registry of data converters keyed by source and target type and hands them
 * out to bindings. Register adds either a ready instance or a converter type. GetConverter looks a
 * pair up by walking the source type's base chain, and creates type-registered converters on first
 * use through GetConverterInstance, which keeps one instance per converter type.
 * GetConcreteConverter turns any untyped converter into a typed DataConverter, wrapping and
 * caching it when needed. GetItemConverter resolves and caches the converter between the element
 * types of two list types. All state sits in static dictionaries, each guarded by locking that
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Linq;
using Synetors.Models.Data.Bindings.Evaluation;
using Synetors.Shared;

namespace Synetors.Models.Data.Bindings
{
    /// <summary>
    /// Catalog of data converters associated with source and target types of a data binding
    /// </summary>
    /// <seealso cref="DataBinding.Converter"/>
    /// <seealso cref="DataBinding.TargetConverter"/>
    public static class DataConverterCatalog
    {
        /// <summary>
        /// Registrations from Register, keyed by the exact (from, to) pair; each entry holds either
        /// the registered instance or a converter type that is resolved lazily.
        /// </summary>
        private static readonly Dictionary<ConverterKey, ConverterEntry> _Converters = new Dictionary<ConverterKey, ConverterEntry>();
        /// <summary>
        /// Results of GetItemConverter per (source list type, target list type), including null
        /// results, so the element types of a pair are reflected only once.
        /// </summary>
        private static readonly Dictionary<ConverterKey, IDataConverter> _ItemConverters = new Dictionary<ConverterKey, IDataConverter>();
        /// <summary>
        /// One shared instance per converter type, created on first request and kept even after
        /// Clear.
        /// </summary>
        private static readonly Dictionary<Type, IDataConverter> _ConverterInstances = new Dictionary<Type, IDataConverter>();
        /// <summary>
        /// Typed wrappers made by GetConcreteConverter, keyed by the wrapped converter together
        /// with the requested generic arguments.
        /// </summary>
        private static readonly Dictionary<ConcreateConverterKey, Object> _ConcreateConverters = new Dictionary<ConcreateConverterKey, Object>();

        /// <summary> 
        /// Clears the catalog
        /// </summary>
        public static void Clear()
        {
            // Registrations and cached list results are cleared; cached instances and wrappers
            // stay.
            lock (_ItemConverters)
                lock (_Converters)
                {
                    // The locks are taken in the same order as in GetItemConverter, which holds
                    // _ItemConverters and then takes _Converters inside GetConverter; keep that
                    // order in both places.
                    _Converters.Clear();
                    _ItemConverters.Clear();
                }
        }

        /// <summary> 
        /// Registers a convertor with the catalog
        /// </summary>
        /// <typeparam name="TFrom">Type of source property</typeparam>
        /// <typeparam name="TTo">Type of target property</typeparam>
        /// <param name="converter">Convertor to register</param>
        [SuppressMessage(
            "Microsoft.Design",
            "CA1011:ConsiderPassingBaseTypesAsParameters",
            Justification = "It's provided as is to enforce type constraints on the type arguments")]
        public static void Register<TFrom, TTo>(DataConverter<TFrom, TTo> converter)
        {
            // Dictionary.Add throws ArgumentException when the same (TFrom, TTo) pair is already
            // registered, so a pair cannot be replaced without calling Clear first.
            lock (_Converters)
                _Converters.Add(new ConverterKey(typeof(TFrom), typeof(TTo)), new ConverterEntry(converter));
        }

        /// <summary> 
        /// Registers a convertor with the catalog
        /// </summary>
        /// <typeparam name="TFrom">Type of source property</typeparam>
        /// <typeparam name="TTo">Type of target property</typeparam>
        /// <param name="converter">Convertor type to register</param>
        public static void Register<TFrom, TTo>(Type converter)
        {
            // IsSubclassOf requires the type to derive from DataConverter<TFrom, TTo>, so passing
            // that closed type itself or an unrelated type fails here. The type is not
            // instantiated now; GetConverterInstance creates it with Activator.CreateInstance on
            // the first lookup, which needs a parameterless constructor.
            if (!converter.IsSubclassOf(typeof(DataConverter<TFrom, TTo>)))
            {
                // Builds a readable name for the message. The generic definition's Name carries a
                // backtick arity suffix, which is cut off and replaced by the type arguments, so
                // for TFrom = Int32 and TTo = String the message names DataConverter<Int32,
                // String>.
                string converterName = typeof(DataConverter<,>).Name;

                int index = converterName.IndexOf('`');

                if (index != -1)
                    converterName = converterName.Substring(0, index) + "<" + typeof(TFrom).Name + ", " + typeof(TTo).Name + ">";

                throw new ArgumentException(SR.ConverterMustBeAnInstanceOfDataConverter(converter.Name, converterName));
            }

            lock (_Converters)
                _Converters.Add(new ConverterKey(typeof(TFrom), typeof(TTo)), new ConverterEntry(converter));
        }

        /// <summary> 
        /// Gets convertor from catalog
        /// </summary>
        /// <typeparam name="TFrom">Type of source property</typeparam>
        /// <typeparam name="TTo">Type of target property</typeparam>
        public static DataConverter<TFrom, TTo> GetConverter<TFrom, TTo>()
        {
            // A null result, meaning no conversion is needed, passes through as null. The cast
            // succeeds for converters registered for exactly this pair; for a converter found
            // under a base type of TFrom, GetConcreteConverter gives a typed view instead.
            return (DataConverter<TFrom, TTo>)GetConverter(typeof(TFrom), typeof(TTo));
        }

        /// <summary> 
        /// Gets convertor from catalog
        /// </summary>
        /// <param name="fromType">Type of source property</param>
        /// <param name="toType">Type of target property</param>
        public static IDataConverter GetConverter(Type fromType, Type toType)
        {
            // Null means no conversion is needed: the types are identical, or the target already
            // accepts the source, as with String to Object. Callers must treat null differently
            // from a missing converter, which throws below.
            if (fromType == toType || toType.IsAssignableFrom(fromType))
                return null;

            lock (_Converters)
            {
                // Walks the source type's base chain, so a converter registered for a base class
                // also serves derived classes. For Dog deriving from Animal, with only (Animal,
                // String) registered, (Dog, String) misses and (Animal, String) hits. The target
                // type must match exactly, and the source's interfaces are not searched.
                for (Type type = fromType; type != null; type = type.BaseType)
                {
                    ConverterEntry converterEntry;

                    // GetInstance runs while _Converters is locked, which serializes the lazy
                    // creation inside ConverterEntry.
                    if (_Converters.TryGetValue(new ConverterKey(type, toType), out converterEntry))
                        return converterEntry.GetInstance();
                }
            }

            // Reached only when no type in the chain, up to Object, has an entry for toType.
            throw new ArgumentException(SR.ThereIsNoConverterForTypes(fromType.Name, toType.Name));
        }

        /// <summary>
        /// Dictionary key for a (from, to) type pair, with value equality on both types.
        /// </summary>
        private struct ConverterKey
        {
            private readonly Type _from;
            private readonly Type _to;

            public ConverterKey(Type from, Type to)
            {
                _from = from;
                _to = to;
            }

            public static bool operator ==(ConverterKey value1, ConverterKey value2)
            {
                return value1._from == value2._from && value1._to == value2._to;
            }

            public static bool operator !=(ConverterKey value1, ConverterKey value2)
            {
                return !(value1 == value2);
            }

            public override bool Equals(Object obj)
            {
                if (obj != null)
                    return obj is ConverterKey && (ConverterKey)obj == this;

                return false;
            }

            public override int GetHashCode()
            {
                // Adding the two hashes makes (A, B) and (B, A) collide; Equals still tells them
                // apart, so only lookup speed is affected.
                return _from.GetHashCode() + _to.GetHashCode();
            }
        }

        /// <summary>
        /// Key for GetConcreteConverter. The converter is compared by reference through the
        /// interface, so two separate converter instances get separate wrappers even if they behave
        /// alike.
        /// </summary>
        private struct ConcreateConverterKey
        {
            private readonly IDataConverter _converter;
            private readonly Type _from;
            private readonly Type _to;

            public ConcreateConverterKey(IDataConverter converter, Type from, Type to)
            {
                _converter = converter;
                _from = from;
                _to = to;
            }

            public static bool operator ==(ConcreateConverterKey value1, ConcreateConverterKey value2)
            {
                return value1._converter == value2._converter && value1._from == value2._from && value1._to == value2._to;
            }

            public static bool operator !=(ConcreateConverterKey value1, ConcreateConverterKey value2)
            {
                return !(value1 == value2);
            }

            public override bool Equals(Object obj)
            {
                if (obj != null)
                    return obj is ConcreateConverterKey && (ConcreateConverterKey)obj == this;

                return false;
            }

            public override int GetHashCode()
            {
                return _converter.GetHashCode() + _from.GetHashCode() + _to.GetHashCode();
            }
        }

        /// <summary>
        /// Registry value that holds either a ready converter or a converter type; the type is
        /// resolved to an instance on the first GetInstance call and the result is kept.
        /// </summary>
        private class ConverterEntry
        {
            private readonly Type _type;
            private IDataConverter _instance;

            public ConverterEntry(Type type)
            {
                _type = type;
            }

            public ConverterEntry(IDataConverter instance)
            {
                _instance = instance;
            }

            public IDataConverter GetInstance()
            {
                // Type-registered entries go through the shared per-type cache, so two pairs
                // registered with the same converter type get the same instance.
                if (_instance == null)
                    _instance = GetConverterInstance(_type);

                return _instance;
            }
        }

        /// <summary>
        /// Returns the single cached instance of a converter type, creating it on the first
        /// request; the lock makes concurrent first requests receive the same instance. If the
        /// created object does not implement IDataConverter, the cast throws InvalidCastException
        /// and nothing is cached.
        /// </summary>
        public static IDataConverter GetConverterInstance(Type converterType)
        {
            lock (_ConverterInstances)
            {
                IDataConverter instance;

                if (!_ConverterInstances.TryGetValue(converterType, out instance))
                    _ConverterInstances.Add(converterType, instance = (IDataConverter)Activator.CreateInstance(converterType));

                return instance;
            }
        }

        /// <summary>
        /// Gives a typed DataConverter&lt;TFrom, TTo&gt; view of any converter. A converter that
        /// already has that type is returned as is; otherwise one ConverterWrapper per (converter,
        /// TFrom, TTo) is created and then reused.
        /// </summary>
        public static DataConverter<TFrom, TTo> GetConcreteConverter<TFrom, TTo>(IDataConverter converter)
        {
            DataConverter<TFrom, TTo> concreteConverter = converter as DataConverter<TFrom, TTo>;

            if (concreteConverter != null)
                return concreteConverter;

            lock (_ConcreateConverters)
            {
                Object wrapper;

                var key = new ConcreateConverterKey(converter, typeof(TFrom), typeof(TTo));

                if (!_ConcreateConverters.TryGetValue(key, out wrapper))
                    _ConcreateConverters.Add(key, wrapper = new ConverterWrapper<TFrom, TTo>(converter));

                // Only a ConverterWrapper<TFrom, TTo> is stored under a key carrying these type
                // arguments, so this conversion does not yield null.
                return wrapper as DataConverter<TFrom, TTo>;
            }
        }

        /// <summary>
        /// Finds the converter between the element types of two lists, keyed by their runtime
        /// types. For List&lt;Int32&gt; to List&lt;String&gt;, the element pair (Int32, String) is
        /// looked up. Null is returned when the list types are equal, when either type has no
        /// IList&lt;T&gt; interface, or when GetConverter finds that the element types need no
        /// conversion. When GetConverter throws, nothing is cached, so the error recurs on each
        /// call.
        /// </summary>
        internal static IDataConverter GetItemConverter(System.Collections.IEnumerable from, System.Collections.IList to)
        {
            Type fromType = from.GetType();
            Type toType = to.GetType();

            if (fromType == toType)
                return null;

            lock (_ItemConverters)
            {
                ConverterKey key = new ConverterKey(fromType, toType);
                IDataConverter converter;

                if (_ItemConverters.TryGetValue(key, out converter))
                    return converter;

                var fromItemType = GetItemType(fromType);

                if (fromItemType == null)
                {
                    converter = null;
                }
                else
                {
                    var toItemType = GetItemType(toType);

                    if (toItemType == null)
                        converter = null;
                    else
                        converter = GetConverter(fromItemType, toItemType);
                }

                // The null result is stored as well, so later calls for the same pair skip the
                // reflection in GetItemType.
                _ItemConverters.Add(key, converter);
                return converter;
            }
        }

        /// <summary>
        /// Returns the T of the first IList&lt;T&gt; among the type's interfaces, such as Int32 for
        /// List&lt;Int32&gt;; non-generic lists such as ArrayList give null. A type implementing
        /// IList&lt;T&gt; for several T yields whichever one GetInterfaces lists first.
        /// </summary>
        private static Type GetItemType(Type listType)
        {
            foreach (var interfaceType in listType.GetInterfaces())
            {
                if (interfaceType.IsGenericType && interfaceType.GetGenericTypeDefinition() == typeof(IList<>))
                {
                    var argTypes = interfaceType.GetGenericArguments();

                    if (argTypes.Length == 1)
                        return argTypes[0];
                }
            }

            return null;
        }

        /// <summary>
        /// Adapts an untyped converter to DataConverter&lt;TFrom, TTo&gt; by forwarding each call.
        /// Convert and ConvertBack cast the untyped result, so a result of another type throws
        /// InvalidCastException. A null result throws NullReferenceException when the type argument
        /// is a non-nullable value type.
        /// </summary>
        private class ConverterWrapper<TFrom, TTo> : DataConverter<TFrom, TTo>
        {
            private readonly IDataConverter _converter;

            public ConverterWrapper(IDataConverter converter)
            {
                _converter = converter;
            }

            public override TTo Convert(TFrom value, IConvertContext context)
            {
                return (TTo)_converter.Convert(value, context);
            }

            public override TFrom ConvertBack(TTo value, IConvertContext context)
            {
                return (TFrom)_converter.ConvertBack(value, context);
            }

            public override void NotifyConvertBindingApplied(object value, object result, IConvertContext context)
            {
                _converter.NotifyConvertBindingApplied(value, result, context);
            }

            public override void NotifyConvertBackBindingApplied(object value, object result, IConvertContext context)
            {
                _converter.NotifyConvertBackBindingApplied(value, result, context);
            }
        }
    }
}

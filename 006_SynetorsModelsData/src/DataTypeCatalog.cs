namespace Synetors.Models.Data {
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Windows;
    using System.Linq;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Resources;

    /// <summary>
    /// Provides a list of <see cref="DataType" />s.
    /// </summary>
    /// <remarks>
    /// <para class="body">
    /// This class provides methods to obtain all the registered <see cref="DataType" />s.
    /// </para>
    /// </remarks>
    public static class DataTypeCatalog
    {
        #region Members

        private const string SilverlightAssemblySuffix = ".SL";
        private static readonly Dictionary<string, Assembly> _AssemblyCache;
        private static readonly Dictionary<Assembly, string> _AssemblyNameCache;
        private static readonly Dictionary<Type, DataType> _DataTypesByType;
        private static readonly Dictionary<string, DataType> _DataTypesByAssemblyQualifiedName;
        private static readonly Dictionary<TypeKey, DataType> _DataTypesByKey;
        private static readonly Dictionary<XmlNamespaceTypeKeyWithArgs, DataType> _DataTypesByXmlNamespaceKey;
        private static readonly Dictionary<XmlNamespaceTypeKey, Type> _TypesByXmlNamespaceKey;
        private static readonly Dictionary<string, AssemblyNamespaceEntry[]> _XmlNamespaceContentCache;
        private static readonly Dictionary<AssemblyNamespaceKey, string> _XmlNamespaceByAssemblyNamespace;
        private static readonly Dictionary<string, IDataTypeLoader> _Loaders;
        private static readonly MethodInfo _GetNullableInstanceMethod;
        private static string _LastLoaderKey;
        private static IDataTypeLoader _LastLoader;
        private static string _LastXmlNamespace;
        private static AssemblyNamespaceEntry[] _LastXmlNamespaceContent;
        private static string _LastAssemblyName;
        private static Assembly _LastAssembly;
        private static bool _XmlNamespacesLoaded;


        #endregion Members

        #region Construction


        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline", Justification = "This code cannot be translated clearly to the field's initializers.")]
        static DataTypeCatalog()
        {
            _AssemblyCache = new Dictionary<string, Assembly>();
            _AssemblyNameCache = new Dictionary<Assembly, string>();
            _DataTypesByType = new Dictionary<Type, DataType>();
            _DataTypesByAssemblyQualifiedName = new Dictionary<string, DataType>();
            _DataTypesByKey = new Dictionary<TypeKey, DataType>();
            _DataTypesByXmlNamespaceKey = new Dictionary<XmlNamespaceTypeKeyWithArgs, DataType>();
            _TypesByXmlNamespaceKey = new Dictionary<XmlNamespaceTypeKey, Type>();
            _XmlNamespaceContentCache = new Dictionary<string, AssemblyNamespaceEntry[]>();
            _XmlNamespaceByAssemblyNamespace = new Dictionary<AssemblyNamespaceKey, string>();
            _Loaders = new Dictionary<string, IDataTypeLoader>();
            // The generic method is cached here and closed over each nullable's underlying type
            // when needed.
            _GetNullableInstanceMethod = typeof(DataNullableType).GetMethod("GetInstanceFor");
            // Built-in types are registered last, after every dictionary exists, because Register
            // writes to those dictionaries.
            RegisterBuiltInTypes();
        }

        #endregion Construction

        #region Methods

        #region Public Methods

        /// <summary>
        /// Returns all the assemblies registered on this instance.
        /// </summary>
        /// <returns>A query with the assemblies loaded.</returns>
        public static IEnumerable<Assembly> RegisteredAssemblies()
        {
            // A snapshot array is returned, so callers can enumerate it while other threads
            // register assemblies.
            return _AssemblyCache.Values.ToArray();
        }

        /// <summary>
        /// Registers the specified <see cref="Assembly" /> with the specified name or throws an <see cref="InvalidOperationException" />
        /// if it was already added for another assembly.
        /// </summary>
        /// <param name="assemblyName"></param>
        /// <param name="assembly"></param>
        public static void RegisterAssembly(string assemblyName, Assembly assembly)
        {
            Assembly registeredAssembly;
            lock (_AssemblyCache)
            {
                // Registering the same assembly again under the same name does nothing. Only a
                // different assembly under a name that is already taken throws.
                if (_AssemblyCache.TryGetValue(assemblyName, out registeredAssembly))
                {
                    if (!ReferenceEquals(registeredAssembly, assembly))
                    {
                        throw new InvalidOperationException(SR.CantRegisterAssemblyUnderNameTheAssemblyIsAlreadyRegisteredUnderThatName(assembly.FullName, assemblyName, registeredAssembly.FullName));
                    }
                }
                else
                {
                    _AssemblyCache.Add(assemblyName, assembly);
                    // The XML namespace mappings of a newly registered assembly are read right
                    // away. Its types can then be found by XML namespace without waiting for the
                    // deployment-wide scan.
                    LoadXmlNamespacesFromAssembly(assembly);
                }
            }
        }

        /// <summary>
        /// Clears all the type loaders.
        /// </summary>
        public static void ClearLoaders()
        {
            lock (_Loaders)
            {
                _Loaders.Clear();
                _LastLoaderKey = null;
                _LastLoader = null;
            }
        }

        /// <summary>
        /// Registers a type loader to load Xml namespaces that requires a pre-step to load the types.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="loader"></param>
        /// <exception cref="System.ArgumentException">When a loader was already registered for the specified key.</exception>
        public static void RegisterLoader(string key, IDataTypeLoader loader)
        {
            lock (_Loaders)
            {
                if (_Loaders.ContainsKey(key))
                {
                    throw new ArgumentException(SR.DataTypeLoaderAlreadyRegistered(key));
                }
                _Loaders.Add(key, loader);
            }
        }

        /// <summary>
        /// Returns a <see cref="DataType" /> associated to the specified assembly qualified name, when 
        /// a registered <see cref="DataType" /> can't be found and the <paramref  name="allowProxys" /> parameter is 
        /// true, a proxy <see cref="DataType" /> will be created for the specified assembly qualified name.
        /// </summary>
        /// <param name="assemblyQualifiedName">The assembly qualified name of the type.</param>
        /// <returns>A <see cref="DataType" />.</returns>
        public static DataType GetDataType(string assemblyQualifiedName)
        {
            return GetDataType(assemblyQualifiedName, true, true);
        }

        /// <summary>
        /// Returns a <see cref="DataType" /> associated to the specified assembly qualified name, when a registered
        /// <see cref="DataType" /> can't be found and the <paramref name="allowProxys" /> parameter is true, a proxy
        /// <see cref="DataType" /> will be created for the specified assembly qualified name. If the data type can not be found and the
        /// <paramref name="throwExceptionIfNotFound" /> is false, null will be returned.
        /// </summary>
        /// <param name="assemblyQualifiedName">The assembly qualified name of the type.</param>
        /// <param name="allowProxys">Indicates if a proxy data type should be created if the data type is not found..</param>
        /// <param name="throwExceptionIfNotFound"></param>
        /// <returns>A <see cref="DataType" />.</returns>
        public static DataType GetDataType(string assemblyQualifiedName, bool allowProxys, bool throwExceptionIfNotFound)
        {
            lock (_DataTypesByAssemblyQualifiedName)
            {
                DataType dataType;
                if (_DataTypesByAssemblyQualifiedName.TryGetValue(assemblyQualifiedName, out dataType))
                {
                    return dataType;
                }

                // Determines the assembly name and namespace in "namespce.typeName".
                string assemblyName;
                string fullTypeName;
                DataType[] typeArguments = DataType.EmptyTypes;
                int lastIndex = assemblyQualifiedName.IndexOf('<');
                if (lastIndex != -1)
                {
                    fullTypeName = assemblyQualifiedName.Substring(0, lastIndex);
                    // ReadTypeArguments advances lastIndex by reference. The check below relies on
                    // it pointing just past the closing '>' of the argument list.
                    typeArguments = ReadTypeArguments(assemblyQualifiedName, ref lastIndex, throwExceptionIfNotFound);
                    // At this point lastIndex has the index of the character before the assembly name.
                    if ((lastIndex >= (assemblyQualifiedName.Length - 1)) || (assemblyQualifiedName[lastIndex] != ','))
                    {
                        throw new ArgumentException(SR.MissingAssemblyNameInAssemblyQualifiedName(assemblyQualifiedName));
                    }
                    assemblyName = assemblyQualifiedName.Substring(lastIndex + 1);
                }
                else
                {
                    int firstIndex = assemblyQualifiedName.IndexOf(',');
                    if (((firstIndex == -1) || (firstIndex == (assemblyQualifiedName.Length - 1))))
                    {
                        throw new ArgumentException(SR.MissingAssemblyNameInAssemblyQualifiedName(assemblyQualifiedName));
                    }
                    fullTypeName = assemblyQualifiedName.Substring(0, firstIndex);
                    // The assembly part is trimmed so that "N.T, Asm" and "N.T,Asm" resolve the
                    // same assembly. Any text after a second comma, such as version or culture,
                    // stays in the name.
                    assemblyName = assemblyQualifiedName.Substring(firstIndex + 1).Trim();
                }

                // fullTypeName contains the type name with the namespace, for example:
                // System.Collections.Generic.Dictionary<AB.CD.MyType, !0>
                string namespaceName;
                string typeName;
                // The search runs on fullTypeName, which excludes any '<...>' argument list. A '.'
                // inside a type argument therefore never splits the namespace.
                int namespaceNameIndex = fullTypeName.LastIndexOf('.');
                if (namespaceNameIndex != -1)
                {
                    // fullTypeName is a prefix of assemblyQualifiedName, so taking the substring
                    // from either string gives the same namespace text.
                    namespaceName = assemblyQualifiedName.Substring(0, namespaceNameIndex);
                    typeName = fullTypeName.Substring(namespaceNameIndex + 1);
                }
                else
                {
                    namespaceName = string.Empty;
                    typeName = fullTypeName;
                }

                // Calls GetDataType to get the data type for the assembly name, namespace name, type name and type arguments.
                dataType = GetDataType(assemblyName, namespaceName, typeName, typeArguments, allowProxys, throwExceptionIfNotFound);
                if (dataType != null)
                {
                    // Only successful lookups are cached. A miss is retried in full on every call,
                    // so proxy creation or later-loaded assemblies can still satisfy it.
                    _DataTypesByAssemblyQualifiedName.Add(assemblyQualifiedName, dataType);
                }
                return dataType;
            }
        }

        /// <summary>
        /// Gets the <see cref="DataType" /> for the specified assembly, namespace name and type name, when the <see cref="DataType" />
        /// can't be found and the <paramref name="allowProxys" /> parameter is true, a proxy 
        /// <see cref="DataType" /> is created for the specified type name.
        /// </summary>
        /// <param name="assemblyName"></param>
        /// <param name="namespaceName"></param>
        /// <param name="typeName"></param>
        /// <param name="typeArguments"></param>
        /// <returns></returns>
        public static DataType GetDataType(string assemblyName, string namespaceName, string typeName, DataType[] typeArguments)
        {
            return GetDataType(assemblyName, namespaceName, typeName, typeArguments, true, true);
        }

        /// <summary>
        /// Gets the <see cref="DataType" /> for the specified assembly, namespace name and type name, when the <see cref="DataType" />
        /// can't be found and the <paramref name="allowProxys" /> parameter is true, a proxy 
        /// <see cref="DataType" /> is created for the specified type name.
        /// </summary>
        /// <remarks>
        /// If the assembly, namespace name or the type name are not found and the <paramref  name="throwExceptionIfNotFound" />
        /// parameter is true, an exception is thrown, null is returned if the <paramref name="throwExceptionIfNotFound"/> parameters
        /// is false.
        /// </remarks>
        /// <param name="assemblyName"></param>
        /// <param name="namespaceName"></param>
        /// <param name="typeName"></param>
        /// <param name="typeArguments"></param>
        /// <param name="allowProxys"></param>
        /// <param name="throwExceptionIfNotFound"></param>
        /// <returns></returns>
        public static DataType GetDataType(string assemblyName, string namespaceName, string typeName, DataType[] typeArguments, bool allowProxys, bool throwExceptionIfNotFound)
        {
            lock (_DataTypesByKey)
            {
                TypeKey key = new TypeKey(assemblyName, namespaceName, typeName, typeArguments);
                DataType dataType;
                if (_DataTypesByKey.TryGetValue(key, out dataType))
                {
                    return dataType;
                }

                // Obtains the type full name.
                string typeFullName = string.IsNullOrEmpty(namespaceName) ? typeName : namespaceName + "." + typeName;

                // Appends the number of type arguments that has to apear in the type name, for example:
                // Dictionary`2
                if ((typeArguments != null) && (typeArguments.Length > 0))
                {
                    // The CLR names generic definitions with a backtick and the arity. For
                    // example, Dictionary with two arguments becomes "Dictionary`2", which is the
                    // name assembly.GetType needs before MakeGenericType can be applied.
                    typeFullName = typeFullName + "`" + typeArguments.Length;
                }

                Assembly assembly = GetAssembly(assemblyName, throwExceptionIfNotFound);
                if (assembly != null)
                {
                    // With throwExceptionIfNotFound true, a missing type throws here from
                    // reflection rather than falling through to the null return at the end.
                    Type type = assembly.GetType(typeFullName, throwExceptionIfNotFound);
                    if (type != null)
                    {
                        // Makes the generic type if needed.
                        if ((typeArguments != null) && (typeArguments.Length > 0))
                        {
                            // Each argument contributes its InstanceType. An argument DataType
                            // that is null would fail here, so arguments must already be resolved.
                            type = MakeGenericType(type, typeArguments);
                        }
                        dataType = GetDataType(type, allowProxys, throwExceptionIfNotFound);
                        if (dataType != null)
                        {
                            // The key caches the resolved DataType. The same DataType may already
                            // be stored under other keys, such as the ".SL" variants added by
                            // Register.
                            _DataTypesByKey.Add(key, dataType);
                            return dataType;
                        }
                    }
                }

                // Finally when the type was not found, returns null to minimize the memory and performance
                // impact of throwing an exception.
                return null;
            }
        }

        /// <summary>
        /// Returns the <see cref="DataType" /> registered for the specified XmlNamespace and local type name, if the type is not found, and the
        /// allowProxys parameter is true, a proxy is created and added to the type catalog.
        /// </summary>
        /// <param name="xmlNamespace" />
        /// <param name="typeName" />
        /// <param name="allowProxys"></param>
        /// <param name="throwExceptionIfNotFound"></param>
        public static DataType GetDataType(string xmlNamespace, string typeName, bool allowProxys, bool throwExceptionIfNotFound)
        {
            return GetDataType(xmlNamespace, typeName, DataType.EmptyTypes, allowProxys, throwExceptionIfNotFound);
        }

        /// <summary>
        /// Returns the <see cref="DataType" /> registered for the specified XmlNamespace and local type name, if the type is not found, and the
        /// allowProxys parameter is true, a proxy is created and added to the type catalog.
        /// </summary>
        /// <param name="xmlNamespace" />
        /// <param name="typeName" />
        /// <param name="typeArguments" />
        public static DataType GetDataType(string xmlNamespace, string typeName, DataType[] typeArguments)
        {
            return GetDataType(xmlNamespace, typeName, typeArguments, true, true);
        }

        /// <summary>
        /// Returns the <see cref="DataType" /> registered for the specified XmlNamespace and local type name, if the type is not found, and the
        /// allowProxys parameter is true, a proxy is created and added to the type catalog.
        /// </summary>
        /// <param name="xmlNamespace" />
        /// <param name="typeName" />
        /// <param name="typeArguments" />
        /// <param name="allowProxys"></param>
        /// <param name="throwExceptionIfNotFound"></param>
        public static DataType GetDataType(string xmlNamespace, string typeName, DataType[] typeArguments, bool allowProxys, bool throwExceptionIfNotFound)
        {
            lock (_DataTypesByXmlNamespaceKey)
            {
                // Obtains the type from the cache if it was already retrieved.
                XmlNamespaceTypeKeyWithArgs key = new XmlNamespaceTypeKeyWithArgs(xmlNamespace, typeName, typeArguments);
                DataType dataType;
                if (_DataTypesByXmlNamespaceKey.TryGetValue(key, out dataType))
                {
                    return dataType;
                }

                // Goes through the namespaces until finds the type with the specified namespace.
                AssemblyNamespaceEntry[] namespaces = GetXmlNamespaceContent(xmlNamespace);
                if (namespaces == null)
                {
                    if (throwExceptionIfNotFound)
                    {
                        throw new ArgumentException(SR.XmlNamespaceNotDefined(xmlNamespace));
                    }
                    return null;
                }
                for (int i = 0; i < namespaces.Length; i++)
                {
                    AssemblyNamespaceEntry ns = namespaces[i];
                    if (ns.LoaderKey != null)
                    {
                        IDataTypeLoader loader = GetLoader(ns.LoaderKey);
                        // Entries that carry a loader key are resolved by the registered
                        // IDataTypeLoader instead of reflection. GetLoader throws when no loader
                        // is registered under that key, even if throwExceptionIfNotFound is false.
                        dataType = loader.Load(ns.AssemblyName, ns.NamespaceName, typeName, typeArguments);
                    }
                    else
                    {
                        // Each candidate assembly and namespace is probed with throwing turned
                        // off, so the loop can move on to the next entry. The decision to throw is
                        // made once, after every entry has been tried.
                        dataType = GetDataType(ns.AssemblyName, ns.NamespaceName, typeName, typeArguments, allowProxys, false);
                    }
                    // The first entry that yields a type wins. The order of entries for an XML
                    // namespace therefore decides which of two same-named types is returned.
                    if (dataType != null)
                    {
                        break;
                    }
                }

                // Here either the type was not found and throws an exception or added to the cache.
                if (dataType == null)
                {
                    if (throwExceptionIfNotFound)
                    {
                        throw new ArgumentException(SR.DataTypeNotFoundInXmlNamespace(DataType.GetFullNameWithTypeArguments(string.Empty, typeName, typeArguments), xmlNamespace));
                    }
                }
                else
                {
                    _DataTypesByXmlNamespaceKey.Add(key, dataType);
                }

                return dataType;
            }
        }

        /// <summary>
        /// Returns the registered <see cref="DataType" /> for a specific CLR <see cref="System.Type" />, if not found
        /// if the allowProxys parameter is true, a new <see cref="DataProxyType" /> is created and returned.
        /// </summary>
        /// <param name="type">A CLR type.</param>
        /// <returns>A <see cref="DataType" />.</returns>
        public static DataType GetDataType(Type type)
        {
            return GetDataType(type, false);
        }

        /// <summary>
        /// Returns the registered <see cref="DataType" /> for a specific CLR <see cref="System.Type" />, if not found
        /// if the allowProxys parameter is true, a new <see cref="DataProxyType" /> is created and returned.
        /// </summary>
        /// <param name="type">A CLR type.</param>
        /// <param name="allowProxys">Indicates if a proxy data type should be returned if the specified type doesn't have any registered 
        /// <see cref="DataType" />.</param>
        /// <returns>A <see cref="DataType" />.</returns>
        public static DataType GetDataType(Type type, bool allowProxys)
        {
            return GetDataType(type, allowProxys, true);
        }

        /// <summary>
        /// Returns the registered <see cref="DataType" /> for a specific CLR <see cref="System.Type" />, if not found
        /// if the allowProxys parameter is true, a new <see cref="DataProxyType" /> is created and returned.
        /// </summary>
        /// <param name="type">A CLR type.</param>
        /// <param name="allowProxys">Indicates if a proxy data type should be returned if the specified type doesn't have any registered 
        /// <see cref="DataType" />.</param>
        /// <param name="throwExceptionIfNotFound">When true throws an ArgumentException if a DataType can not be found, when the data type 
        /// is not found and this parameter is false, null is returned.</param>
        /// <returns>A <see cref="DataType" />.</returns>
        public static DataType GetDataType(Type type, bool allowProxys, bool throwExceptionIfNotFound)
        {
            lock (_DataTypesByType)
            {
                DataType dataType;
                // A cached proxy is returned only when proxies are allowed. Otherwise the lookup
                // runs again in case a real DataType now exists for the type.
                if (_DataTypesByType.TryGetValue(type, out dataType) &&
                    (allowProxys || !dataType.IsProxy))
                {
                    return dataType;
                }
                // Every interface maps to the single DataObject descriptor, and this result is
                // never cached by type.
                if (type.IsInterface)
                {
                    return DataObject.DataTypeInstance;
                }
                Type dataObjectType = typeof(DataObject);
                // C# static classes compile to types that are both abstract and sealed. That
                // combination is how this method tells them apart.
                bool isStatic = type.IsAbstract && type.IsSealed;

                Type dataTypeType;
                // This call can also fill in dataType directly, as it does for Nullable<T>, and
                // may return null. In that case no field lookup happens and the prefilled value,
                // or the proxy fallback, is used.
                string dataTypeFieldName = GetDataTypeInstanceFieldName(allowProxys, dataObjectType, isStatic, throwExceptionIfNotFound, ref dataType, type, out dataTypeType);
                if (dataTypeFieldName != null)
                {
                    FieldInfo dataTypeField = dataTypeType.GetField(dataTypeFieldName, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                    if (dataTypeField == null)
                    {
                        // A static class without the expected field is not treated as an error.
                        // Null is returned and nothing is cached for it.
                        if (isStatic)
                        {
                            return null;
                        }
                        throw new TypeLoadException(SR.DataTypeDoesntHaveDataTypeInstanceField(dataTypeType.FullName, dataTypeFieldName));
                    }
                    // The field is static, so null is passed as the target instance.
                    dataType = (DataType)dataTypeField.GetValue(null);
                }
                if (dataType == null)
                {
                    if (allowProxys)
                    {
                        // Enums get an enum-specific proxy and every other type gets a general
                        // proxy. Proxies are created only when allowProxys is true; otherwise
                        // dataType stays null and the caller receives null.
                        dataType = (type.IsEnum) ? (DataType)DataProxyEnumType.Create(type) : DataProxyType.Create(type, 0);
                    }
                }
                if (dataType != null)
                {
                    // This is required to ensure that even if the type is registered twice, like for example 'bool' 
                    // can be registered by its represented type and the DataBoolean class, always the same data type
                    // instance is returned, this is important when a single instance is to be shared by different 
                    // contracts, for example DataObject contract.
                    DataType auxDataType;
                    // The cache is checked again because a DataType can reach this point after a
                    // proxy was cached earlier for the same type, or after the nested lookups
                    // above registered one. Keeping the first stored instance makes repeated calls
                    // return the same object.
                    if (_DataTypesByType.TryGetValue(type, out auxDataType))
                    {
                        dataType = auxDataType;
                    }
                    else
                    {
                        _DataTypesByType.Add(type, dataType);
                    }
                }
                return dataType;
            }
        }

        /// <summary>
        /// Returns the type for the specified assembly name, namespace name and type name.
        /// </summary>
        /// <param name="assemblyName"></param>
        /// <param name="namespaceName"></param>
        /// <param name="typeName"></param>
        /// <param name="throwExceptionIfNotFound"></param>
        public static Type GetType(string assemblyName, string namespaceName, string typeName, bool throwExceptionIfNotFound)
        {
            var assembly = GetAssembly(assemblyName);
            string fullTypeName = string.IsNullOrEmpty(namespaceName) ? typeName : (namespaceName + "." + typeName);
            // This overload always throws when the assembly is missing, whatever
            // throwExceptionIfNotFound says. That flag applies only to the type lookup.
            return assembly.GetType(fullTypeName, throwExceptionIfNotFound);
        }

        /// <summary>
        /// Returns the type registered for the specified XmlNamespace and local type name.
        /// </summary>
        /// <param name="xmlNamespace" />
        /// <param name="typeName" />
        /// <param name="throwExceptionIfNotFound"></param>
        public static Type GetType(string xmlNamespace, string typeName, bool throwExceptionIfNotFound)
        {
            lock (_TypesByXmlNamespaceKey)
            {
                // Obtains the type from the cache if it was already retrieved.
                XmlNamespaceTypeKey key = new XmlNamespaceTypeKey(xmlNamespace, typeName);
                Type type;
                if (_TypesByXmlNamespaceKey.TryGetValue(key, out type))
                {
                    return type;
                }

                // Goes through the namespaces until finds the type with the specified namespace.
                AssemblyNamespaceEntry[] namespaces = GetXmlNamespaceContent(xmlNamespace);
                if (namespaces == null)
                {
                    if (throwExceptionIfNotFound)
                    {
                        throw new ArgumentException(SR.XmlNamespaceNotDefined(xmlNamespace));
                    }
                    return null;
                }
                string lastAssemblyName = null;
                Assembly lastAssembly = null;
                for (int i = 0; i < namespaces.Length; i++)
                {
                    AssemblyNamespaceEntry ns = namespaces[i];
                    // Consecutive entries from the same assembly reuse the assembly already
                    // resolved, which avoids repeated lookups.
                    if (lastAssemblyName != ns.AssemblyName)
                    {
                        // An assembly that cannot be found is skipped rather than failing the
                        // whole search.
                        lastAssembly = GetAssembly(ns.AssemblyName, false);
                        lastAssemblyName = ns.AssemblyName;
                    }
                    if (lastAssembly != null)
                    {
                        string fullTypeName = string.IsNullOrEmpty(ns.NamespaceName) ? typeName : ns.NamespaceName + "." + typeName;
                        type = lastAssembly.GetType(fullTypeName, false);
                        if (type != null)
                        {
                            break;
                        }
                    }
                }

                // Here either the type was not found and throws an exception or added to the cache.
                if (type == null)
                {
                    if (throwExceptionIfNotFound)
                    {
                        throw new ArgumentException(SR.TypeNotFoundInXmlNamespace(typeName, xmlNamespace));
                    }
                }
                else
                {
                    _TypesByXmlNamespaceKey.Add(key, type);
                }

                return type;
            }
        }

        /// <summary>
        /// Gets a <see cref="DataType" /> to use it as a proxy for the specified CLR <see cref="Type" />.
        /// </summary>
        /// <exception cref="ArgumentException">When there is a registered <see cref="DataType" /> for the specified <paramref name="type" />
        /// and it is not a proxy.</exception>
        /// <param name="type">The CLR type from where a binding will be created.</param>
        /// <returns>A <see cref="DataType" />.</returns>
        public static DataType GetProxyDataType(Type type)
        {
            var typeDataType = GetDataType(type, true, true);
            // The proxy-allowing lookup always returns a DataType here. A non-proxy result means a
            // real descriptor exists, so no proxy may replace it.
            if (!typeDataType.IsProxy)
            {
                throw new ArgumentException(SR.TypeAlreadyHasADataTypeCannotCreateAProxy(type.FullName));
            }
            return typeDataType;
        }

        /// <summary>
        /// Returns the <see cref="Assembly" /> for the specified assembly name.
        /// </summary>
        /// <exception cref="ArgumentException">When the specified assembly is not found.</exception>
        /// <param name="assemblyName"></param>
        /// <returns>An <see cref="Assembly" />.</returns>
        public static Assembly GetAssembly(string assemblyName)
        {
            return GetAssembly(assemblyName, true);
        }

        /// <summary>
        /// Returns the <see cref="Assembly" /> for the specified assembly name, if the assembly is not found null is returned or an exception
        /// is thrown when the <paramref name="throwExceptionIfNotFound" /> parameter is true.
        /// </summary>
        /// <exception cref="ArgumentException">When the specified assembly is not found and the <paramref name="throwExceptionIfNotFound" />
        /// parameter is true.</exception>
        /// <param name="assemblyName"></param>
        /// <param name="throwExceptionIfNotFound"></param>
        /// <returns>An <see cref="Assembly" />.</returns>
        public static Assembly GetAssembly(string assemblyName, bool throwExceptionIfNotFound)
        {
            lock (_AssemblyCache)
            {
                // Only the most recent assembly name and result are kept here. This avoids a
                // dictionary lookup when consecutive lookups hit the same assembly, which is
                // common while resolving one namespace.
                if (_LastAssemblyName == assemblyName)
                {
                    return _LastAssembly;
                }
                Assembly assembly;
                if (_AssemblyCache.TryGetValue(assemblyName, out assembly))
                {
                    _LastAssemblyName = assemblyName;
                    _LastAssembly = assembly;
                    return assembly;
                }

                // When the assemblies with the types are not preloaded, they are loaded from the
                // deployment parts. Here the loop goes through all the parts and if 
                // there is a match the assembly is loaded.
                Deployment deployment;
                try
                {
                    deployment = Deployment.Current;
                }
                catch (Exception ex)
                {
                    throw new InvalidOperationException(SR.AssemblyCanNotBeLoadedErrorAccessingDeploymentCurrent(assemblyName), ex);
                }
                // Deployment parts can only be read on the UI thread. The event makes the calling
                // thread block until the action has run there, whether it runs inline or through
                // the dispatcher.
                System.Threading.ManualResetEvent waitEvent = new System.Threading.ManualResetEvent(false);

                // This may require a cross-thread call if we are not in the main (UI) thread.
                Action action = delegate
                {
                    assembly = null;
                    string assemblyFile = assemblyName + ".dll";
                    foreach (AssemblyPart part in deployment.Parts)
                    {
                        // Parts are matched by exact source file name, for example "MyLib" matches
                        // only "MyLib.dll". The first match is loaded from the application
                        // resource stream.
                        if (part.Source == assemblyFile)
                        {
                            assembly = part.Assembly ?? LoadPart(part);
                            break;
                        }
                    }
                    waitEvent.Set();
                };

                // Invokes the action if it requires a cross-thread call or if it is in the same thread.
                if (deployment.Dispatcher.CheckAccess())
                {
                    action();
                }
                else
                {
                    deployment.Dispatcher.BeginInvoke(action);
                }
                waitEvent.WaitOne();

                if (assembly == null)
                {
                    // Platform assemblies are not deployment parts, so they are resolved through a
                    // known type from each one.
                    switch (assemblyName)
                    {
                        case "mscorlib":
                            assembly = typeof(DateTime).Assembly;
                            break;
                        case "System.Xml":
                            assembly = typeof(global::System.Xml.XmlReader).Assembly;
                            break;
                        case "System.Core":
                            assembly = typeof(global::System.Action).Assembly;
                            break;
                        case "System.Net":
                            assembly = typeof(global::System.Net.WebClient).Assembly;
                            break;
                        case "System.Windows":
                            assembly = typeof(global::System.Windows.Point).Assembly;
                            break;
                        case "System.Windows.Browser":
                            assembly = typeof(global::System.Windows.Browser.HtmlPage).Assembly;
                            break;
                    }
                }

                // Tries loading the Silverlight assembly, when this occurs the Prism assembly has a suffix 
                // of .SL.
                if (assembly == null)
                {
                    // A name that has no ".SL" suffix is retried once with it. Names that already
                    // end in ".SL" are not retried, which stops the recursion after one level. The
                    // recursive call takes the same lock, which is allowed because C# lock is
                    // re-entrant.
                    if (!assemblyName.EndsWith(SilverlightAssemblySuffix, StringComparison.Ordinal))
                    {
                        assembly = GetAssembly(assemblyName + SilverlightAssemblySuffix, false);
                    }
                    if (assembly == null)
                    {
                        if (throwExceptionIfNotFound)
                        {
                            throw new ArgumentException(SR.AssemblyNotFound(assemblyName));
                        }
                        return null;
                    }
                }
                // Only successful lookups reach here, so the cache never stores null. A miss is
                // searched again from scratch on the next call.
                _AssemblyCache.Add(assemblyName, assembly);
                _LastAssemblyName = assemblyName;
                _LastAssembly = assembly;
                return assembly;
            }
        }

        /// <summary>
        /// Returns the XmlNamespace for the specified assemblyName and namespace name.
        /// </summary>
        /// <param name="assemblyName"></param>
        /// <param name="namespaceName"></param>
        /// <returns></returns>
        public static string GetXmlNamespace(string assemblyName, string namespaceName)
        {
            lock (_XmlNamespaceContentCache)
            lock (_XmlNamespaceByAssemblyNamespace)
            {
                AssemblyNamespaceKey key = new AssemblyNamespaceKey(assemblyName, namespaceName);
                string xmlNamespace;
                if (_XmlNamespaceByAssemblyNamespace.TryGetValue(key, out xmlNamespace))
                {
                    return xmlNamespace;
                }
                // The reverse map is filled by the one-time deployment scan. If that scan has
                // already run, UpdateXmlNamespaceContentCache returns false and the second lookup
                // is skipped.
                if (UpdateXmlNamespaceContentCache() && _XmlNamespaceByAssemblyNamespace.TryGetValue(key, out xmlNamespace))
                {
                    return xmlNamespace;
                }
                return null;
            }
        }

        #endregion Public Methods

        #region Internal Methods

        internal static string GetAssemblyName(System.Reflection.Assembly assembly)
        {
            lock (_AssemblyNameCache)
            {
                string assemblyName;
                if (_AssemblyNameCache.TryGetValue(assembly, out assemblyName))
                {
                    return assemblyName;
                }
                string fullName = assembly.FullName;
                int index = fullName.IndexOf(',');
                if (index != -1)
                {
                    fullName = fullName.Substring(0, index);
                }
                _AssemblyNameCache.Add(assembly, fullName);
                return fullName;
            }
        }

        #endregion Internal Methods

        #region Private Methods

        private static string GetDataTypeInstanceFieldName(bool allowProxys, Type dataObjectType, bool isStatic, bool throwExceptionIfNotFound, ref DataType dataType, Type type, out Type dataTypeType)
        {
            dataTypeType = type;
            // DataObject and its subclasses carry their own descriptor in a static field, so the
            // type itself is where the field is looked up.
            if (type.IsSubclassOf(dataObjectType) || (type == dataObjectType))
            {
                // If the type is a DataPrimitiveType the instance field is called "Instance", otherwise it is
                // called "DataTypeInstance".
                if (type.IsSubclassOf(typeof(DataPrimitiveType)))
                {
                    return "Instance";
                }
                return "DataTypeInstance";
            }
            else
            {
                if (isStatic)
                {
                    // A static class is expected to expose its descriptor on itself as
                    // DataTypeInstance. The caller returns null when that field is missing.
                    return "DataTypeInstance";
                }
                if (type.IsArray)
                {
                    // Arrays are described by the closed DataArray<> of their element type. For
                    // example, int[] reads DataArray<int>.DataTypeInstance.
                    dataTypeType = typeof(DataArray<>).MakeGenericType(type.GetElementType());
                    return "DataTypeInstance";
                }
                // Retrieves a nullable data type if the type is a nullable.
                if (type.IsGenericType && (type.GetGenericTypeDefinition() == typeof(Nullable<>)))
                {
                    dataType = TryGetNullableDataType(type);
                }
                if (dataType == null)
                {
                    string dataTypeName;
                    // Calculates the possible data type based on the typeName.
                    if (string.IsNullOrEmpty(type.Namespace))
                    {
                        // The descriptor class is found by naming convention, for example
                        // "MyNs.Order" becomes "MyNs.OrderDataType", looked up in the same
                        // assembly.
                        dataTypeName = type.Name + "DataType";
                    }
                    else
                    {
                        dataTypeName = type.Namespace + "." + type.Name + "DataType";
                    }
                    // Obtains the type from the same assembly.
                    dataTypeType = type.Assembly.GetType(dataTypeName, false);
                    // For a private nested type with no descriptor of its own, the search retries
                    // with its base type, so the base type's descriptor is used.
                    if (dataTypeType == null && type.IsNestedPrivate)
                    {
                        Type baseType = type.BaseType;
                        return GetDataTypeInstanceFieldName(allowProxys, dataObjectType, isStatic, throwExceptionIfNotFound, ref dataType, baseType, out dataTypeType);
                    }
                    if (dataTypeType == null)
                    {
                        // When no descriptor exists and proxies are not allowed, the method throws
                        // only if asked to. Otherwise it returns null and the caller gets null.
                        if (!allowProxys)
                        {
                            if (throwExceptionIfNotFound)
                            {
                                throw new TypeLoadException(SR.CouldntFindDataTypeForType(type.Name, dataTypeName));
                            }
                        }
                    }
                    else
                    {
                        return "Instance";
                    }
                }
                // Clearing dataTypeType signals the caller that no instance field should be read.
                dataTypeType = null;
                return null;
            }
        }

        private static Type MakeGenericType(Type type, DataType[] typeArguments)
        {
            Type[] types = new Type[typeArguments.Length];
            for (int i = 0; i < typeArguments.Length; i++)
            {
                types[i] = typeArguments[i].InstanceType;
            }
            return type.MakeGenericType(types);
        }

        private static DataType[] ReadTypeArguments(string typeFullName, ref int start, bool throwExceptionIfNotFoundType)
        {
            // The list comes from a shared pool and may still hold items from an earlier use, so
            // it is cleared first. It is copied to an array before being released, because the
            // pool may hand it to someone else afterwards.
            var dataTypes = DataPool.Get<List<DataType>>();
            dataTypes.Clear();
            // On entry start points at the opening '<', so parsing begins one character after it.
            // On return start points just past the matching '>'. The caller then expects a ','
            // there, followed by the assembly name.
            start = start + 1;
            while (start < typeFullName.Length)
            {
                int end = start;
                // The nesting depth lets a ';' or '>' inside a nested argument list be skipped.
                // For example, in "A<B<C>;D>" the '>' after C closes the inner list, not the outer
                // one.
                int innerLevel = 0;
                for (; end < typeFullName.Length; end++)
                {
                    char c = typeFullName[end];
                    // A separator counts only at depth zero. The check runs before the switch, so
                    // the closing '>' of the outer list ends the scan instead of dropping the
                    // depth to -1.
                    if ((c == ';' || c == '>') && innerLevel == 0)
                    {
                        break;
                    }
                    switch (c)
                    {
                        case '<':
                            innerLevel++;
                            break;
                        case '>':
                            innerLevel--;
                            break;
                    }
                }
                // If no separator or closing '>' is found, end equals the length and start is moved
                // there, which ends the loop and leaves the caller to report the missing assembly name.
                if (end < typeFullName.Length)
                {
                    // Each argument is itself an assembly-qualified name, so it is resolved
                    // recursively through the string overload, with proxies allowed. When
                    // throwExceptionIfNotFoundType is false the call may return null, and that
                    // null is added to the list as an argument.
                    dataTypes.Add(GetDataType(typeFullName.Substring(start, end - start), true, throwExceptionIfNotFoundType));
                    // '>' is the last character, ' >' is the first character of the next type.
                    if (typeFullName[end] == '>')
                    {
                        start = end + 1;
                        break;
                    }
                    // Separators are two characters wide. After "; " the next argument starts at
                    // end + 2, so "A, Asm; B, Asm" yields "A, Asm" and then "B, Asm".
                    start = end + 2;
                }
                else
                {
                    start = end;
                }
            }
            DataType[] types = dataTypes.ToArray();
            DataPool.Release(dataTypes);
            return types;
        }

        private static void RegisterBuiltInTypes()
        {
            // Every public static property of DataBuiltInTypes is treated as a built-in descriptor
            // and registered.
            foreach (var property in typeof(DataBuiltInTypes).GetProperties(BindingFlags.GetProperty | BindingFlags.Public | BindingFlags.Static))
            {
                Register((DataType)property.GetValue(null, null));
            }
        }

        private static void Register(DataType dataType)
        {
            var typeKey = new TypeKey(dataType.AssemblyName, dataType.Namespace, dataType.Name, dataType.TypeArguments);
            _DataTypesByKey.Add(typeKey, dataType);
            // This allows to get the data type by Silverlight assemblies.
            if (dataType.AssemblyName.EndsWith(SilverlightAssemblySuffix, StringComparison.OrdinalIgnoreCase))
            {
                // Registers the same type without the SL assembly suffix to be returned by the tolerant GetDataType method.
                var alternateTypeKey = new TypeKey(dataType.AssemblyName.Substring(0, dataType.AssemblyName.Length - SilverlightAssemblySuffix.Length), dataType.Namespace, dataType.Name, dataType.TypeArguments);
                _DataTypesByKey.Add(alternateTypeKey, dataType);
            }
            else
            {
                // Registers the same type with the SL assembly suffix.
                var alternateTypeKey = new TypeKey(dataType.AssemblyName + SilverlightAssemblySuffix, dataType.Namespace, dataType.Name, dataType.TypeArguments);
                _DataTypesByKey.Add(alternateTypeKey, dataType);
            }
            // Add throws on a duplicate key. Two built-in descriptors sharing a key or instance
            // type would make the static constructor fail.
            _DataTypesByType.Add(dataType.InstanceType, dataType);
        }

        private static DataType TryGetNullableDataType(Type type)
        {
            Type[] genericArguments = type.GetGenericArguments();
            if (genericArguments.Length == 1)
            {
                // The underlying type is resolved without proxies and without throwing, so the
                // result may be null. It is still passed to GetInstanceFor.
                DataType dataType = GetDataType(genericArguments[0], false, false);
                var genericMethod = _GetNullableInstanceMethod.MakeGenericMethod(genericArguments[0]);
                object nullableType = genericMethod.Invoke(null, new object[] { dataType });
                // If GetInstanceFor returns something other than a DataType, the result is null
                // and the caller falls back to the naming convention.
                return (nullableType as DataType);
            }
            return null;
        }

        private static IDataTypeLoader GetLoader(string key)
        {
            lock (_Loaders)
            {
                // Some caching is used to avoid looking for the loader every time.
                if (_LastLoaderKey == key)
                {
                    return _LastLoader;
                }

                IDataTypeLoader loader;
                if (_Loaders.TryGetValue(key, out loader))
                {
                    _LastLoaderKey = key;
                    _LastLoader = loader;
                    return loader;
                }
                throw new ArgumentException(SR.DataTypeLoaderNotRegistered(key));
            }
        }

        private static AssemblyNamespaceEntry[] GetXmlNamespaceContent(string xmlNamespace)
        {
            lock (_XmlNamespaceContentCache)
            {
                // Only the most recent XML namespace is remembered here, which speeds up repeated
                // lookups in the same namespace.
                if (_LastXmlNamespace == xmlNamespace)
                {
                    return _LastXmlNamespaceContent;
                }
                AssemblyNamespaceEntry[] entries;
                if (_XmlNamespaceContentCache.TryGetValue(xmlNamespace, out entries))
                {
                    _LastXmlNamespace = xmlNamespace;
                    _LastXmlNamespaceContent = entries;
                    return entries;
                }
                bool updateCacheWorked;
                try
                {
                    // A miss triggers the one-time scan of every deployed assembly. Any failure
                    // during the scan is wrapped together with the namespace that was requested.
                    updateCacheWorked = UpdateXmlNamespaceContentCache();
                }
                catch (Exception ex)
                {
                    throw new InvalidOperationException(SR.XmlNamespaceNotAvailable(xmlNamespace), ex);
                }
                if (updateCacheWorked && _XmlNamespaceContentCache.TryGetValue(xmlNamespace, out entries))
                {
                    _LastXmlNamespace = xmlNamespace;
                    _LastXmlNamespaceContent = entries;
                    return entries;
                }
                return null;
            }
        }

        /// <summary>
        /// Updates the contents of the xml namespace cache, the cache has to be blocked when this method is called.
        /// </summary>
        /// <returns></returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "deployment", Justification = "Need to access the field to check if has access, and if the value is not assigned to a variable a compiler error is reported.")]
        private static bool UpdateXmlNamespaceContentCache()
        {
            lock (_XmlNamespaceContentCache)
            {
                lock (_XmlNamespaceByAssemblyNamespace)
                {
                    // The full scan runs at most once. Later calls return false, so callers skip
                    // the second lookup and report the namespace as undefined.
                    if (_XmlNamespacesLoaded)
                    {
                        return false;
                    }
                    // First tries accessing the current deployment to see if the dispatcher has access.
                    try
                    {
                        // Reading Deployment.Current up front makes access failures surface here
                        // with a clear message, before any work is queued to the dispatcher.
                        var deployment = Deployment.Current;
                    }
                    catch (Exception ex)
                    {
                        throw new InvalidOperationException(SR.ErrorAccessingDeploymentCurrent, ex);
                    }

                    System.Threading.ManualResetEvent waitEvent = new System.Threading.ManualResetEvent(false);

                    // This may require a cross-thread call if we are not in the main (UI) thread.
                    Action action = delegate
                    {
                        // Loads every assembly defined in Deployment.Current.Parts, but the assemblies has to be loaded
                        // maunally calling the Load method of AssemblyPart, because if they are not loaded the 
                        // xml namespaces will not be loaded.
                        // The parts of this host are all the loaded assemblies, the presentation
                        // assembly of Brush among them once it is loaded.
                        foreach (AssemblyPart part in Deployment.Current.Parts)
                        {
                            var assembly = part.Assembly ?? LoadPart(part);
                            LoadXmlNamespacesFromAssembly(assembly);
                        }

                        waitEvent.Set();
                    };

                    // Invokes the action if it requires a cross-thread call or if it is in the same thread.
                    if (Deployment.Current.Dispatcher.CheckAccess())
                    {
                        action();
                    }
                    else
                    {
                        Deployment.Current.Dispatcher.BeginInvoke(action);
                    }

                    waitEvent.WaitOne();

                    // The flag is set only after the wait returns. If the scan throws, it stays
                    // false and the next miss tries the scan again.
                    _XmlNamespacesLoaded = true;
                }
                // Here the cache is filled with all the types already loaded in any assembly.
                // In addition, types in assemblies not already loaded will be loaded later.
                return true;
            }
        }

        /// <summary>
        /// Loads a part that is not loaded yet from the application package. Application and
        /// StreamResourceInfo are PresentationFramework types, which Mono lacks, so they stay in this
        /// method: the parts of this host are all loaded already and never reach it.
        /// </summary>
        private static Assembly LoadPart(AssemblyPart part)
        {
            StreamResourceInfo resource = Application.GetResourceStream(new Uri(part.Source, UriKind.Relative));
            return new AssemblyPart().Load(resource.Stream);
        }

        private static void LoadXmlNamespacesFromAssembly(Assembly assembly)
        {
            string currentXmlNamespace = null;
            List<AssemblyNamespaceEntry> namespaces = null;
            foreach (var attribute in GetXmlnsDefinitions(assembly))
            {
                // Definitions are grouped into runs of the same XML namespace. Each time the
                // namespace changes, the previous run is flushed to the cache and the list is
                // reused for the next one.
                if (!StringComparer.Ordinal.Equals(currentXmlNamespace, attribute.XmlNamespace))
                {
                    if (currentXmlNamespace == null)
                    {
                        namespaces = new List<AssemblyNamespaceEntry>();
                    }
                    else
                    {
                        AddXmlNamespaceContent(currentXmlNamespace, namespaces);
                        // Reuses the list instance.
                        namespaces.Clear();
                    }
                    currentXmlNamespace = attribute.XmlNamespace;
                    // Existing entries for the namespace are kept, and the new ones are added
                    // after them. Lookups through GetDataType and GetType try entries in this
                    // order, so the earlier entries win.
                    if (_XmlNamespaceContentCache.Count > 0 && currentXmlNamespace != null)
                    {
                        AssemblyNamespaceEntry[] entries;
                        if (_XmlNamespaceContentCache.TryGetValue(currentXmlNamespace, out entries))
                        {
                            namespaces.AddRange(entries);
                        }
                    }
                }
                // When this the first namespace, the list will be null.
                if (namespaces != null)
                {
                    AssemblyNamespaceEntry entry = new AssemblyNamespaceEntry(
                        string.IsNullOrEmpty(attribute.AssemblyName) ? GetAssemblyName(assembly) : attribute.AssemblyName,
                        attribute.ClrNamespace,
                        attribute.LoaderKey
                    );
                    // Repeated definitions for the same assembly, namespace and loader key are
                    // stored only once. AssemblyNamespaceEntry relies on the default value-type
                    // equality for this check.
                    if (!namespaces.Contains(entry))
                    {
                        namespaces.Add(entry);
                    }
                }
            }
            // The last run is flushed here because the loop flushes a run only when the namespace
            // changes.
            if (currentXmlNamespace != null)
            {
                AddXmlNamespaceContent(currentXmlNamespace, namespaces);
            }
        }

        private static IEnumerable<XmlnsDefinition> GetXmlnsDefinitions(Assembly assembly)
        {
            // Processes XmlnsDefinitionAttribute attributes.
            var xmlnsDefinitions = assembly.GetCustomAttributes(typeof(XmlnsDefinitionAttribute), false);
            for (int i = 0; i < xmlnsDefinitions.Length; i++)
            {
                yield return new XmlnsDefinition((XmlnsDefinitionAttribute)xmlnsDefinitions[i]);
            }

            // Processes DataXmlnsDefinitionAttribute attributes.
            var dataXmlnsDefinitions = assembly.GetCustomAttributes(typeof(DataXmlnsDefinitionAttribute), false);
            for (int i = 0; i < dataXmlnsDefinitions.Length; i++)
            {
                yield return new XmlnsDefinition((DataXmlnsDefinitionAttribute)dataXmlnsDefinitions[i]);
            }
        }

        private static void AddXmlNamespaceContent(string xmlNamespace, List<AssemblyNamespaceEntry> entries)
        {
            var entriesArray = entries.ToArray();
            // This approach allows to override namespaces, the xmlnses that were defined later in the assembly
            // are processed at first in the GetXmlnsDefinitions method, because the built in are defines earlier
            // they are processed at last, so just the later defined are cached in terms of XmlNamespace.
            if (_XmlNamespaceContentCache.ContainsKey(xmlNamespace))
            {
                _XmlNamespaceContentCache.Remove(xmlNamespace);
            }
            _XmlNamespaceContentCache.Add(xmlNamespace, entriesArray);
            if (_LastXmlNamespace == xmlNamespace)
            {
                _LastXmlNamespaceContent = entriesArray;
            }
            for (int i = 0; i < entriesArray.Length; i++)
            {
                AssemblyNamespaceEntry entry = entriesArray[i];
                AssemblyNamespaceKey key = new AssemblyNamespaceKey(entry.AssemblyName, entry.NamespaceName);
                // The first XML namespace recorded for an assembly and namespace pair is kept.
                // Later mappings do not change what GetXmlNamespace returns.
                if (!_XmlNamespaceByAssemblyNamespace.ContainsKey(key))
                {
                    _XmlNamespaceByAssemblyNamespace.Add(key, xmlNamespace);
                }
            }
        }

        #endregion Private Methods

        #endregion Methods

        #region Inner Classes

        /// <summary>
        /// This type unifies the standard and the data-specific xmlns attributes. LoaderKey is set
        /// only by the data-specific attribute and stays null for the standard one.
        /// </summary>
        private class XmlnsDefinition
        {
            public XmlnsDefinition(XmlnsDefinitionAttribute attribute)
            {
                AssemblyName = attribute.AssemblyName;
                ClrNamespace = attribute.ClrNamespace;
                XmlNamespace = attribute.XmlNamespace;
            }

            public XmlnsDefinition(DataXmlnsDefinitionAttribute attribute)
            {
                AssemblyName = attribute.AssemblyName;
                ClrNamespace = attribute.ClrNamespace;
                XmlNamespace = attribute.XmlNamespace;
                LoaderKey = attribute.LoaderKey;
            }

            public string AssemblyName { get; private set; }

            public string ClrNamespace { get; private set; }

            public string XmlNamespace { get; private set; }

            public string LoaderKey { get; private set; }
        }

        /// <summary>
        /// An unique key to store dta stypes in a hashtable.
        /// </summary>
        private struct TypeKey : IEquatable<TypeKey>
        {
            #region Members

            private readonly string _assemblyName;
            private readonly string _namespaceName;
            private readonly DataType[] _typeArguments;
            private readonly string _typeName;


            #endregion Members

            #region Construction

            public TypeKey(string assemblyName, string namespaceName, string typeName, DataType[] typeArguments)
            {
                _assemblyName = assemblyName;
                _namespaceName = namespaceName;
                _typeName = typeName;
                _typeArguments = typeArguments;
            }

            #endregion Construction

            #region Methods

            #region Public Methods

            public bool Equals(TypeKey other)
            {
                if (_typeName == other._typeName &&
                    _namespaceName == other._namespaceName &&
                    _assemblyName == other._assemblyName)
                {
                    // Reference equality covers the common case where both keys share the same
                    // array, such as DataType.EmptyTypes. Otherwise the arguments are compared
                    // element by element by reference, so two keys match only when they hold the
                    // very same DataType instances in the same order.
                    if (_typeArguments == other._typeArguments)
                    {
                        return true;
                    }
                    else if (_typeArguments == null || other._typeArguments == null)
                    {
                        return (_typeArguments ?? other._typeArguments).Length == 0;
                    }
                    else if (_typeArguments.Length == other._typeArguments.Length)
                    {
                        for (int i = 0; i < _typeArguments.Length; i++)
                        {
                            if (!ReferenceEquals(_typeArguments[i], other._typeArguments[i]))
                            {
                                return false;
                            }
                        }
                        return true;
                    }
                }
                return false;
            }

            public override int GetHashCode()
            {
                // Only the type name feeds the hash, so keys that differ by assembly, namespace or
                // type arguments share a bucket and are told apart by Equals. This stays
                // consistent with Equals because equal keys always have equal type names.
                return _typeName.GetHashCode();
            }

            #endregion Public Methods

            #endregion Methods
        }

        /// <summary>
        /// An unique key to store types defined in Xml namespaces in an internal cache.
        /// </summary>
        private struct XmlNamespaceTypeKey : IEquatable<XmlNamespaceTypeKey>
        {
            #region Members

            private readonly string _typeName;
            private readonly string _xmlNamespace;


            #endregion Members

            #region Construction

            public XmlNamespaceTypeKey(string xmlNamespace, string typeName)
            {
                _xmlNamespace = xmlNamespace;
                _typeName = typeName;
            }

            #endregion Construction

            #region Methods

            #region Public Methods

            public override int GetHashCode()
            {
                // The hash uses only the type name. Equals also compares the XML namespace, so
                // equal keys always hash alike.
                return _typeName.GetHashCode();
            }

            public bool Equals(XmlNamespaceTypeKey other)
            {
                return (_typeName == other._typeName) && (_xmlNamespace == other._xmlNamespace);
            }

            public override bool Equals(object obj)
            {
                if (obj is XmlNamespaceTypeKey)
                {
                    XmlNamespaceTypeKey other = (XmlNamespaceTypeKey)obj;
                    return Equals(other);
                }
                return false;
            }

            #endregion Public Methods

            #endregion Methods
        }

        /// <summary>
        /// An unique key to store types with type arguments defined in Xml namespaces in an internal cache.
        /// </summary>
        private struct XmlNamespaceTypeKeyWithArgs : IEquatable<XmlNamespaceTypeKeyWithArgs>
        {
            #region Members

            private readonly DataType[] _typeArguments;
            private readonly string _typeName;
            private readonly string _xmlNamespace;


            #endregion Members

            #region Construction

            public XmlNamespaceTypeKeyWithArgs(string xmlNamespace, string typeName, DataType[] typeArguments)
            {
                _xmlNamespace = xmlNamespace;
                _typeName = typeName;
                _typeArguments = typeArguments;
            }

            #endregion Construction

            #region Methods

            #region Public Methods

            public bool Equals(XmlNamespaceTypeKeyWithArgs other)
            {
                if (_typeName == other._typeName && _xmlNamespace == other._xmlNamespace)
                {
                    if (_typeArguments == other._typeArguments)
                    {
                        return true;
                    }
                    else
                    {
                        // A null argument array on either key counts as equal to an empty one.
                        // This lets the overload that passes null share cache entries with callers
                        // that pass no arguments.
                        if (other._typeArguments == null)
                        {
                            return _typeArguments.Length == 0;
                        }
                        if (_typeArguments == null)
                        {
                            return other._typeArguments.Length == 0;
                        }
                        if (_typeArguments.Length == other._typeArguments.Length)
                        {
                            for (int i = 0; i < _typeArguments.Length; i++)
                            {
                                if (!ReferenceEquals(_typeArguments[i], other._typeArguments[i]))
                                {
                                    return false;
                                }
                            }
                            return true;
                        }
                    }
                }
                return false;
            }

            public override bool Equals(object obj)
            {
                if (obj is XmlNamespaceTypeKeyWithArgs)
                {
                    XmlNamespaceTypeKeyWithArgs other = (XmlNamespaceTypeKeyWithArgs)obj;
                    return Equals(other);
                }
                return false;
            }

            public override int GetHashCode()
            {
                // The hash uses only the type name, which keeps it consistent with Equals. Type
                // arguments and namespace are left to Equals.
                return _typeName.GetHashCode();
            }


            #endregion Public Methods

            #endregion Methods
        }

        /// <summary>
        /// An key to store xml namespaces.
        /// </summary>
        private struct AssemblyNamespaceKey : IEquatable<AssemblyNamespaceKey>
        {
            #region Members

            private readonly string _assemblyName;
            private readonly string _namespaceName;


            #endregion Members

            #region Construction

            public AssemblyNamespaceKey(string assemblyName, string namespaceName)
            {
                _assemblyName = assemblyName;
                _namespaceName = namespaceName;
            }

            #endregion Construction

            #region Methods

            #region Public Methods

            public bool Equals(AssemblyNamespaceKey other)
            {
                return _assemblyName == other._assemblyName && _namespaceName == other._namespaceName;
            }

            public override int GetHashCode()
            {
                // The hash uses only the namespace name, and Equals also checks the assembly name.
                // Equal keys therefore always hash alike.
                return _namespaceName.GetHashCode();
            }
            #endregion Public Methods

            #endregion Methods
        }

        /// <summary>
        /// This struct has no Equals override, so List.Contains compares all three fields by value.
        /// </summary>
        private struct AssemblyNamespaceEntry
        {
            #region Members

            private readonly string _assemblyName;
            private readonly string _namespaceName;
            private readonly string _loaderKey;


            #endregion Members

            #region Construction

            public AssemblyNamespaceEntry(string assemblyName, string namespaceName, string loaderKey)
            {
                _assemblyName = assemblyName;
                _namespaceName = namespaceName;
                _loaderKey = loaderKey;
            }

            #endregion Construction

            #region Properties

            #region Public Properties

            public string AssemblyName
            {
                get { return _assemblyName; }
            }

            public string NamespaceName
            {
                get { return _namespaceName; }
            }

            public string LoaderKey
            {
                get { return _loaderKey; }
            }

            #endregion Public Properties

            #endregion Properties
        }

        #endregion Inner Classes
    }
}

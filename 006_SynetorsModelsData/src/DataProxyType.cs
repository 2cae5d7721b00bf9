namespace Synetors.Models.Data
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Reflection;
    using System.Windows;

    /// <summary>Represents the data type of proxy types.</summary>
    /// <remarks><para>From the runtime and design-time usage perspective, there is no difference between <see cref="DataType"/>
    /// and <see cref="DataProxyType"/> classes, the only difference is internal in that proxy types are built at runtime
    /// through the use of reflection. Objects that are proxied should be annotated as proxy types with the 
    /// <see cref="Synetors.Models.Data.DataProxyAttribute"/> attribute and can be manually built and registered with the 
    /// <see cref="DataTypeCatalog"/>.</para></remarks>
    /// <example title="Using Proxy Types">
    /// <para>The following code demonstrates this class' functionality:</para>
    /// <code language="cs">
    /// // This class will be annotated as a proxy type
    /// public class ExampleObject
    /// {
    ///     public string Name { get; set; }
    /// }
    ///
    /// // Get the DataProxyType of a type
    /// DataProxyType exampleObjectType = DataTypeCatalog.GetDataType(typeof(ExampleObject), true) as DataProxyType;
    ///
    /// // This is the actual type
    /// Type exampleObjectRealType = exampleObjectType.InstanceType;
    /// 
    /// // You can also use the CreateProxy method to create a proxy object
    /// IDataProxy proxy = exampleObjectType.CreateProxy();
    /// 
    /// // Add an extra property to the data type
    /// dataType.AddMember(new DataPropertyTextBox("Name"));
    /// </code>
    /// </example>
    public class DataProxyType : DataType
    {
        #region Fields

        /// <summary>
        /// Slots filled through SetGeneratedProperties before members load. LoadInstanceProperties
        /// uses them instead of reflected properties with the same name, then drops the array.
        /// </summary>
        private DataProperty[] _generatedProperties;
        private readonly Type _targetType;
        private readonly Func<DataProxyType, object, IDataProxy> _createInstanceFromValueFunc;		

        #endregion Fields

        #region Constructors

        /// <summary>Creates a new proxy type based on the CLR type asociated with it.</summary>
        /// <param name="targetType">The CLR type of the type being wrapped.</param>
        /// <param name="instanceType">The CLR type of the proxy type, typically a closed generic type.</param>
        /// <param name="createInstanceFunc">The delegate function that will be invoked when a new instance of the type is created.</param>
        /// <param name="createInstanceFromValueFunc">The delegate function that will be invoked when a new instance of the type needs to be created from a value.</param>
        /// <param name="generatedPropertyCount">The number of dependency properties to create for the type.</param>
        /// <exception cref="ArgumentException">If <paramref name="targetType"/> is <see cref="DataObject"/>.</exception>
        protected internal DataProxyType(Type targetType, Type instanceType, Func<DataType, object> createInstanceFunc, Func<DataProxyType, object, IDataProxy> createInstanceFromValueFunc, int generatedPropertyCount)
            : base(targetType.Namespace, targetType.Name, DataTypeKind.CompositeType, instanceType, targetType.BaseType, null, createInstanceFunc, DataProxyType.LoadMembers, null)
        {
            // A DataObject already takes part in the model directly, so putting a proxy type over
            // one is refused.
            if (targetType.IsSubclassOf(typeof(DataObject)) || targetType == typeof(DataObject))
                throw new ArgumentException(SR.ProxyCannotBeDefinedOverADataObject(targetType.FullName, typeof(DataObject).Name));

            this._targetType = targetType;
            // A count of zero gives an empty array, so every property comes from reflection.
            this._generatedProperties = new DataProperty[generatedPropertyCount];
            _createInstanceFromValueFunc = createInstanceFromValueFunc;
        }

        #endregion //Constructors
        #region Properties

        #region Public static properties

        /// <summary>
        /// Gets a value indicating whether this instance is proxy.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is proxy; otherwise, <c>false</c>.
        /// </value>
        public override bool IsProxy
        {
            get { return true; }
        }

        #endregion //Public static properties
        #region Public instance properties

        /// <summary>Gets the property indicating whether the proxy type is a value type instead of a reference type.</summary>
        /// <remarks><para>If the property type is a value type (such as an int), a proxy cannot intercept the
        /// set or gets on the property through a virtual method because you are not really passing in an
        /// instance of a type but an actual value of type int. int cannot be derived, or overriden, so no
        /// proxy can be applied.</para>
        /// <para>The proxies must be deriving from the proxy type, and therefore need to be reference types
        /// in order to intercept at the member level. However in many cases, it is necessary to extend
        /// an existing type which may be a value type. In that case we need to create a proxy that wraps
        /// the value type instead of deriving from it and providing the same member interface. For example
        /// if you wish to wrap the int type with both actual int properties and a proxy, you must create
        /// an intermediary <see cref="DataObjectProxy{T}"/> object that wraps the int instance.</para>
        /// <para>This property returns whether the proxy type represents a value type or reference type.</para>
        /// </remarks>
        public bool IsProxyValueType
        {
            // Decided by the wrapped type, not by the proxy's instance type.
            get { return this._targetType.IsValueType; }
        }

        /// <summary>Gets the CLR type of the object being proxied.</summary>
        /// <remarks><para>This property returns the CLR type of the object whose behavior is being intercepted by
        /// the current proxy type. It should not be confused with <see cref="DataType.InstanceType"/> which returns
        /// the CLR type of the proxy type, instead of the type being proxied. Both types are mapped by the 
        /// <see cref="DataProxyMapper"/> class.</para></remarks>
        public Type TargetType
        {
            get { return this._targetType; }
        }
        #endregion //Public instance properties
        #endregion //Properties
        #region Methods

        #region Public static methods

        /// <summary>
        /// Creates a <see cref="DataProxyType"/> type based on the specified type and properties.
        /// </summary>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="generatedPropertyCount">The generated property count.</param>
        /// <returns></returns>
        public static DataProxyType Create(Type targetType, int generatedPropertyCount)
        {
            DataObjectProxyTypeBuilder builder;
            // IList targets get a collection type whose proxies are DataProxyCollection<T>; every
            // other target gets a plain DataObjectProxy<T>.
            if (typeof(IList).IsAssignableFrom(targetType))
                builder = (DataObjectProxyTypeBuilder)Activator.CreateInstance(typeof(DataObjectProxyCollectionTypeBuilder<>).MakeGenericType(targetType));
            else
                builder = (DataObjectProxyTypeBuilder)Activator.CreateInstance(typeof(DataObjectProxyTypeBuilder<>).MakeGenericType(targetType));
            // The generic builders close over the target type, so the factory delegates can call
            // constructors taking T without further reflection.
            return builder.Build(generatedPropertyCount);
        }

        private abstract class DataObjectProxyTypeBuilder
        {
            public abstract DataProxyType Build(int generatedPropertyCount);
        }

        private class DataObjectProxyTypeBuilder<T> : DataObjectProxyTypeBuilder
        {
            public override DataProxyType Build(int generatedPropertyCount)
            {
                // Creating a fresh instance needs a public parameterless constructor on T;
                // wrapping an existing value marks the proxy as not new.
                return new DataProxyType(typeof(T), typeof(DataObjectProxy<T>),
                    (t) => new DataObjectProxy<T>((DataProxyType)t, (T)Activator.CreateInstance(typeof(T)), true),
                    (t, v) => new DataObjectProxy<T>((DataProxyType)t, (T)v, false),
                    generatedPropertyCount);
            }
        }

        private class DataObjectProxyCollectionTypeBuilder<T>: DataObjectProxyTypeBuilder where T: IList
        {
            public override DataProxyType Build(int generatedPropertyCount)
            {
                return new DataProxyCollectionType(typeof(T), typeof(DataProxyCollection<T>), CreateCollectionInstance<T>, CreateCollectionInstanceFromValue<T>, generatedPropertyCount);
            }
        }

        private static object CreateCollectionInstance<T>(DataType type) where T: IList
        {
            return new DataProxyCollection<T>((T)Activator.CreateInstance(typeof(T)), (DataProxyType)type, true);
        }

        private static IDataProxy CreateCollectionInstanceFromValue<T>(DataProxyType type, object value) where T: IList
        {
            return new DataProxyCollection<T>((T)value, type, false);
        }

        /// <summary>
        /// Creates a <see cref="DataProxyType"/> based on the specified type and properties.
        /// </summary>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="instanceType">Type of the instance.</param>
        /// <param name="createInstanceFunc">The create instance method.</param>
        /// <param name="createProxyInstanceWithValueFunc"></param>
        /// <param name="generatedPropertyCount">The generated property count.</param>
        /// <returns></returns>
        public static DataProxyType Create(Type targetType, Type instanceType, Func<DataType, object> createInstanceFunc, Func<DataProxyType, object, IDataProxy> createProxyInstanceWithValueFunc, int generatedPropertyCount)
        {
            // Enums are refused here and described by DataProxyEnumType instead.
            if (targetType.IsEnum)
                throw new ArgumentException(SR.ProxyEnumCannotBeCreateHere(targetType.FullName));
            // Only types listing IList among their interfaces become collection types; the
            // instance type passed in is not checked.
            if (IsCollectionType(targetType))
                return new DataProxyCollectionType(targetType, instanceType, createInstanceFunc, createProxyInstanceWithValueFunc, generatedPropertyCount);
            return new DataProxyType(targetType, instanceType, createInstanceFunc, createProxyInstanceWithValueFunc, generatedPropertyCount);
        }

        #endregion Public static methods

        #region Public instance methods

        internal IDataProxy CreateProxy(object value)
        {
            // Builds a proxy around an existing value through the delegate the type was created
            // with.
            return this._createInstanceFromValueFunc(this, value);
        }

        internal void SetGeneratedProperties(int index, DataProperty property)
        {
            // An index outside the count given at construction throws; after members load the
            // array is null and this throws NullReferenceException.
            this._generatedProperties[index] = property;
        }

        #endregion Public instance methods

        #region Private static methods

        private static bool IsCollectionType(Type type)
        {
            Type[] interfaces = type.GetInterfaces();
            Type iListType = typeof(IList);
            for (int i = 0; i < interfaces.Length; i++)
            {
                if (interfaces[i] == iListType)
                    return true;
            }
            return false;
        }

        private static void LoadExtensionProperties(DataType type, DataCollection<DataMember> collection)
        {
			// Create type-safe properties for extension properties
			DataProxyType castType = (DataProxyType)type;
            Type targetType = castType._targetType;
            // Public static DependencyProperty fields named with the suffix Property are the
            // attached-property style extensions, such as NameProperty paired with GetName and
            // SetName.
            FieldInfo[] proxyPropertyFields = targetType.GetFields(BindingFlags.GetField | BindingFlags.Public | BindingFlags.Static);
            if (proxyPropertyFields.Length > 0)
            {
                Type proxyExtensionPropertyType = typeof(DataProxyExtensionProperty<,>);
                MethodInfo[] methods = null;

                for (int i = 0; i < proxyPropertyFields.Length; i++)
                {
                    FieldInfo proxyPropertyField = proxyPropertyFields[i];
                    string proxyPropertyFieldName = proxyPropertyField.Name;

                    if (proxyPropertyField.FieldType == typeof(DependencyProperty) &&
                        proxyPropertyFieldName.EndsWith("Property", StringComparison.Ordinal))
                    {
                        // The static methods are read once, and only if at least one matching
                        // field exists.
                        if (methods == null)
                            methods = targetType.GetMethods(BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Static);

                        string propertyName = proxyPropertyField.Name.Substring(0, proxyPropertyFieldName.Length - "Property".Length);

                        MethodInfo getMethod = null;
                        string getMethodName = "Get" + propertyName;
                        // The getter must take exactly one parameter, the target; without it the
                        // field is skipped.
                        for (int x = 0; x < methods.Length; x++)
                        {
                            MethodInfo method = methods[x];
                            if (method.Name == getMethodName &&
                                method.GetParameters().Length == 1)
                            {
                                getMethod = method;
                                break;
                            }
                        }

                        if (getMethod != null)
                        {
                            MethodInfo setMethod = null;
                            string setMethodName = "Set" + propertyName;
                            // The setter is optional and may stay null, in which case the
                            // extension property gets no setter.
                            for (int x = 0; x < methods.Length; x++)
                            {
                                MethodInfo method = methods[x];
                                if (method.Name == setMethodName &&
                                    method.GetParameters().Length == 2)
                                {
                                    setMethod = method;
                                    break;
                                }
                            }

                            DependencyProperty dependencyProperty = (DependencyProperty)proxyPropertyField.GetValue(null);
                            DataType dataType = DataTypeCatalog.GetDataType(getMethod.ReturnType, true);
                            // The property type is closed over the proxy's instance type and the
                            // getter's return type.
                            Type propertyType = proxyExtensionPropertyType.MakeGenericType(castType.InstanceType, getMethod.ReturnType);
                            IDataProxyExtensionProperty property = (IDataProxyExtensionProperty)Activator.CreateInstance(propertyType);
                            property.Initialize(type, propertyName, dependencyProperty, getMethod, setMethod, dataType);
                            collection.Add(property as DataProperty);
                        }
                    }
                }
            }
        }

        private static void LoadInstanceProperties(DataType type, DataCollection<DataMember> collection)
        {
            // Create type-safe properties for instance properties
            DataProxyType castType = (DataProxyType)type;
            Type targetType = castType._targetType;
            PropertyInfo[] propertyInfos = targetType.GetProperties(BindingFlags.GetProperty | BindingFlags.Public | BindingFlags.Instance);
            if (propertyInfos.Length > 0)
            {
                // Value-type targets need a different property implementation because they are
                // wrapped rather than derived from.
                Type proxyPropertyType = targetType.IsValueType ? typeof(DataProxyPropertyValueType<,>) : typeof(DataProxyPropertyReferenceType<,>);
                for (int i = 0; i < propertyInfos.Length; i++)
                {
                    PropertyInfo propertyInfo = propertyInfos[i];
                    DataProperty generatedProperty = null;

                    if (castType._generatedProperties != null)
                    {
                        for (int x = 0; x < castType._generatedProperties.Length; x++)
                        {
                            // Every slot must be filled by this point; an unset slot throws
                            // NullReferenceException on Name.
                            if (castType._generatedProperties[x].Name == propertyInfo.Name)
                            {
                                generatedProperty = castType._generatedProperties[x];
                                break;
                            }
                        }
                    }


                    if (generatedProperty == null)
                    {
                        Type propertyType = proxyPropertyType.MakeGenericType(new Type[] { targetType, propertyInfo.PropertyType });
                        IDataProxyMemberProperty property = (IDataProxyMemberProperty)Activator.CreateInstance(propertyType);
                        DataType dataType = DataTypeCatalog.GetDataType(propertyInfo.PropertyType, true);
                        property.Initialize(type, propertyInfo, dataType);
                        generatedProperty = property as DataProperty;
                    }

                    collection.Add(generatedProperty);
                }
            }

            // Cleared after use, so members are loaded from the generated slots only the first
            // time.
            castType._generatedProperties = null;
        }

        private static void LoadMembers(DataType type, DataCollection<DataMember> collection)
        {
            // Instance properties are added before extension properties, fixing the member order.
            DataProxyType.LoadInstanceProperties(type, collection);
            DataProxyType.LoadExtensionProperties(type, collection);
        }        
        
        #endregion Private static methods

        #endregion // Methods

    }
}

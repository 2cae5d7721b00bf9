using System;
using System.Collections.Generic;
using Synetors.Models.Data.Serialization;
using System.CodeDom.Compiler;
using System.Collections;
using System.Text;
using System.Threading;

namespace Synetors.Models.Data
{
    /// <summary>
    /// Describes a specific data type.
    /// </summary>
    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
    public partial class DataType : DataObject
    {
        #region Private Fields

        private readonly Type _instanceBaseType;
        private readonly Type _instanceType;
        private readonly Type[] _instanceTypeArguments;
        private string _assemblyName;
        private string _assemblyQualifiedName;
        private Func<DataType, object> _createInstanceFunc;
        private Action<DataType, DataCollection<DataMember>> _loadMembersAction;
        private DataSerializer _serializer;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DataType"/> class.
        /// </summary>
        /// <param name="ns">Namespace of the type. It can be an empty string.</param>
        /// <param name="name">Name of the type</param>
        /// <param name="kind">Kind of the type: public, private or internal.</param>
        /// <param name="instanceType">The type of the objects that are created for this type.
        /// Some special wrappers of .NET types can provides the type of the object that wraps. The wrapped type is used for run-time and serialization.</param>
        public DataType(string ns, string name, DataTypeKind kind, Type instanceType)
            : this(ns, name, kind, instanceType,
            typeof(DataObject), null,
            null, null, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataType"/> class without a serializer.
        /// </summary>
        public DataType(string ns, string name, DataTypeKind kind, Type instanceType, Type baseType, Type[] typeArguments,
            Func<DataType, object> createInstanceFunc, Action<DataType, DataCollection<DataMember>> loadMembersAction)
            : this(ns, name, kind, instanceType, baseType, typeArguments, createInstanceFunc, loadMembersAction, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataType"/> class.
        /// </summary>
        /// <param name="ns">Namespace of the type.</param>
        /// <param name="name">Name of the type.</param>
        /// <param name="kind">Kind of the type: public, private or internal.</param>
        /// <param name="instanceType">The type of the objects that are created for this type.
        /// Some special wrappers of .NET types can provides the type of the object that wraps. The wrapped type is used for run-time and serialization.</param>
        /// <param name="baseType">The base type.</param>
        /// <param name="typeArguments">Type parameters for generic types.</param>
        /// <param name="createInstanceFunc">A function to create a new instance of <see cref="DataObject"/>.</param>
        /// <param name="loadMembersAction">An action to load the members for the first time they are accessed.</param>
        /// <param name="serializer"> An instance of DataSerializer used to serialize and deserialize instances of this type.</param>
        public DataType(string ns, string name, DataTypeKind kind, Type instanceType, Type baseType, Type[] typeArguments,
            Func<DataType, object> createInstanceFunc, Action<DataType, DataCollection<DataMember>> loadMembersAction,
            DataSerializer serializer)
        {
            this.InternalInitialize(ns, name, createInstanceFunc, loadMembersAction, serializer);
            this._kind = kind;

            _instanceBaseType = baseType;
            _instanceTypeArguments = typeArguments;
            _instanceType = instanceType;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the name of the assembly that contains the type.
        /// </summary>
        public string AssemblyName
        {
            get
            {
                // type is immutable so we don't need to worry about race-conditions related to
                // multiple threads trying to prefetch this value
                if (this._assemblyName == null)
                    this.BuildAssemblyName(); // (immutable)
                return this._assemblyName;
            }
        }

        /// <summary>
        /// Gets the assembly qualified name of the type.
        /// </summary>
        public string AssemblyQualifiedName
        {
            get
            {
                // type is immutable so we don't need to worry about race-conditions related to
                // multiple threads trying to prefetch this value
                if (this._assemblyQualifiedName == null)
                    this.BuildAssemblyQualifiedName(); // (immutable)
                return this._assemblyQualifiedName;
            }
        }

        /// <summary>
        /// Gets the base type, if any, otherwise returns null.
        /// </summary>
        public DataType BaseType
        {
            get
            {
                if (this._baseType == null)
                    // because the instance base type may be generic, in which case we can't reliably use reflection to build a type from it, 
                    // we need to use the InstanceType as an intermediate.
                    if (this._instanceBaseType != null)
                        Interlocked.CompareExchange<DataType>(ref this._baseType, DataTypeCatalog.GetDataType(_instanceBaseType, true), null);
                return _baseType;
            }
            set
            {
                // there currently is no race-condition issue here since the values are effectively immutable
                if (_baseType != value)
                    DataObjectImpl.SetValue<DataType>(this, BaseTypeProperty, value, null, ref _baseType);
            }
        }

        /// <summary>
        /// Gets the default value when the property is not registered in an object.
        /// </summary>
        public virtual object DefaultValueObject
        {
            get { return null; }
        }

        /// <summary>
        /// Gets the full name of the type including the namespace and any type arguments.
        /// </summary>
        public string FullName
        {
            get
            {
                if (this.TypeArguments != null && this.TypeArguments.Length > 0)
                {
                    return GetFullNameWithTypeArguments(Namespace, Name, TypeArguments);
                }

                if (!string.IsNullOrEmpty(Namespace))
                {
                    return Namespace + "." + Name;
                }

                return Name;
            }
        }

        /// <summary>
        /// Gets the CLR type that is used to instantiate objects that have this type.
        /// </summary>
        public Type InstanceType
        {
            get { return _instanceType; }
        }

        /// <summary>
        /// Gets a value indicating whether the type represents an abstract type.
        /// </summary>
        public bool IsAbstract
        {
            get { return InstanceType.IsAbstract; }
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="DataType"/> represents an array.
        /// </summary>
        public virtual bool IsArray
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether the type represents a collection.
        /// </summary>
        public virtual bool IsCollection
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="DataType"/> represents primitive type.
        /// </summary>
        public bool IsPrimitiveType
        {
            get { return this.Kind == DataTypeKind.PrimitiveType; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance of <see cref="DataType"/> represents an enumeration.
        /// </summary>
        public bool IsEnumType
        {
            get { return this.Kind == DataTypeKind.Enum; }
        }

        /// <summary>
        /// Gets a value indicating whether the current type is a proxy of data of other types.
        /// </summary>
        public virtual bool IsProxy
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a dataSerializer that is capable of serializing instances of this type.
        /// </summary>
        public DataSerializer Serializer
        {
            get
            {
                return this._serializer;
            }

            internal set // (immutable)
            { this._serializer = value; }
        }

        /// <summary>
        /// Gets the type arguments for generic types.
        /// </summary>
        public DataType[] TypeArguments
        {
            get
            {
                if (this._typeArguments == null)
                    // because the type arguments may be generic, in which case we can't reliably use reflection to build a type from it, 
                    // we need to use the InstanceType as an intermediate.
                    if (this._instanceTypeArguments != null)
                    {
                        DataType[] dataTypes = new DataType[this._instanceTypeArguments.Length];
                        for (int i = 0; i < this._instanceTypeArguments.Length; i++)
                            dataTypes[i] = DataTypeCatalog.GetDataType(this._instanceTypeArguments[i], true);

                        Interlocked.CompareExchange<DataType[]>(ref this._typeArguments, dataTypes, null);
                    }
                    else
                    {
                        _typeArguments = EmptyTypes;
                    }

                return this._typeArguments;
            }
            set
            {
                // there currently is no race-condition issue here since the values are effectively immutable
                if (this._typeArguments != value)
                    DataObjectImpl.SetValue<DataType[]>(this, TypeArgumentsProperty, value, null, ref this._typeArguments);
            }
        }

        /// <summary>
        /// Gets for array or collection types the type of the items.
        /// </summary>
        public virtual DataType ItemType
        {
            get
            {
                throw new NotSupportedException(SR.CannotGetItemType);
            }
        }

        internal bool HasMetadata { get { return this._metadata != null && this._metadata.Count > 0; } }

        /// <summary>
        /// Gets a value indicating whether the Members collection has already been loaded. Returns false otherwise.
        /// </summary>
        protected bool MembersLoaded
        {
            get
            {
                return this._members != null;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Creates a new instance of the CLR type <see cref="InstanceType"/>.
        /// </summary>
        /// <returns>New instance object of the underlying CLR type <see cref="InstanceType"/>.</returns>
        public object CreateInstance()
        {
            return _createInstanceFunc(this);
        }

        /// <summary>
        /// Returns the specific members of the type by name.
        /// </summary>
        /// <typeparam name="T">Type of the member to obtain.</typeparam>
        /// <param name="includeBaseTypes">If true, it includes the members of the base types.</param>
        /// <returns>A collection of members.</returns>
        public IEnumerable<T> GetMembers<T>(bool includeBaseTypes = true) where T : DataMember
        {
            for (DataType type = this; type != null; type = type.BaseType)
            {
                var members = type.Members;
                for (int i = 0; i < members.Count; i++)
                {
                    var member = members[i] as T;
                    if (member != null)
                        yield return member;
                }

                if (!includeBaseTypes)
                    break;
            }
        }

        /// <summary>
        /// Returns all the extension properties of the type.
        /// </summary>
        /// <param name="includeBaseTypes">True to include types from the base types.</param>
        public IEnumerable<DataProperty> GetExtensionProperties(bool includeBaseTypes = true)
        {
            foreach (var property in GetMembers<DataProperty>(includeBaseTypes))
            {
                if (property.IsExtension)
                    yield return property;
            }
        }

        /// <summary>
        /// Gets an extension property by name.
        /// </summary>
        /// <param name="name">Name of the property to obtain.</param>
        /// <param name="includeBaseProperties">True to include members of the base types when searching the property.</param>
        /// <param name="throwExceptionIfNotFound">True to throw an exception if the property is not found.</param>
        public DataProperty GetExtensionProperty(string name, bool includeBaseProperties, bool throwExceptionIfNotFound)
        {
            for (DataType t = this; t != null; t = t.BaseType)
            {
                var members = t.Members;

                for (int i = 0; i < members.Count; i++)
                {
                    var p = members[i] as DataProperty;
                    if (p != null && p.IsExtension && p.Name == name)
                        return p;
                }

                if (!includeBaseProperties)
                    break;
            }

            if (throwExceptionIfNotFound)
                throw new ArgumentException(SR.ExtensionPropertyNotDefined(name, FullName));

            return null;
        }

        /// <summary>
        /// Returns the metadata of the data type.
        /// </summary>
        public IEnumerable<DataObject> GetMetadata()
        {
            if (_metadata == null)
            {
                return DataObject.EmptyDataObjects;
            }

            return _metadata;
        }

        /// <summary>
        /// Returns the metadata of the type by metadata type.
        /// </summary>
        /// <typeparam name="T">Type of the metadata.</typeparam>
        /// <returns>Object that represents the metadata or null if not found.</returns>
        public T GetMetadata<T>() where T : DataObject
        {
            if (_metadata != null)
            {
                var metadata = _metadata.Find<T>();
                if (metadata != null)
                    return metadata;
            }

            if (BaseType != null)
                return BaseType.GetMetadata<T>();

            return null;
        }

        /// <summary>
        /// Returns all the properties of the type.
        /// </summary>
        /// <param name="includeBaseTypes">True to include members of the base types.</param>
        public IEnumerable<DataProperty> GetProperties(bool includeBaseTypes = true)
        {
            foreach (var property in GetMembers<DataProperty>(includeBaseTypes))
            {
                if (!property.IsExtension)
                    yield return property;
            }
        }

        /// <summary>
        /// Gets a property by name.
        /// </summary>
        /// <param name="name">Name of the property.</param>
        /// <returns><see cref="DataProperty"/> object that represents the property or null if not found.</returns>
        /// <remarks>This is just a shortand of <see cref="GetProperty(string,bool,bool)"/>.</remarks>
        public DataProperty GetProperty(string name)
        {
            return GetProperty(name, true, true);
        }


        /// <summary>
        /// Gets a property by name.
        /// </summary>
        /// <param name="name">Name of the property to obtain.</param>
        /// <param name="includeBaseProperties">True to search by properties also in base types.</param>
        /// <param name="throwExceptionIfNotFound"><see cref="ArgumentException"/> will raised if no property is found with given name.</param>
        /// <returns><see cref="DataProperty"/> object that represents the property or null if not found
        /// and not exception is thrown.</returns>
        public DataProperty GetProperty(string name, bool includeBaseProperties, bool throwExceptionIfNotFound)
        {
            for (DataType t = this; t != null; t = t.BaseType)
            {
                var members = t.Members;
                for (int i = 0; i < members.Count; i++)
                {
                    var m = t.Members[i];
                    if (m.Name == name)
                    {
                        var p = m as DataProperty;
                        if (p != null && !p.IsExtension && p.Name == name)
                            return p;

                        var e = m as DataEvent;
                        if (e != null)
                            return e.CommandProperty;
                    }
                }

                if (!includeBaseProperties)
                    break;
            }

            if (throwExceptionIfNotFound)
                throw new ArgumentException(SR.PropertyNotDefined(name, FullName));

            return null;
        }

        /// <summary>
        /// Gets an action by name.
        /// </summary>
        /// <param name="name">Name of the action.</param>
        /// <returns>Event or null if the action is not found.</returns>
        public DataAction GetAction(string name)
        {
            return GetAction(name, true, true);
        }

        /// <summary>
        /// Gets an action by name.
        /// </summary>
        /// <param name="name">Name of the action to obtain.</param>
        /// <param name="includeBaseEvents">True to search also by actions in base types.</param>
        /// <param name="throwExceptionIfNotFound">Exception will raised if no action is found with given name.</param>
        /// <returns><see cref="DataAction"/> object that represents the action or null if not found and no exception thrown.</returns>
        public DataAction GetAction(string name, bool includeBaseEvents, bool throwExceptionIfNotFound)
        {
            for (DataType t = this; t != null; )
            {
                var members = t.Members;
                for (int i = 0; i < members.Count; i++)
                {
                    var a = t.Members[i] as DataAction;
                    if (a != null && a.Name == name)
                        return a;
                }

                if (includeBaseEvents)
                    t = t.BaseType;
                else
                    break;
            }

            if (throwExceptionIfNotFound)
                throw new ArgumentException(SR.ActionNotDefined(name, FullName));

            return null;
        }

        /// <summary>
        /// Returns if this data type contains an event with given name.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool HasEvent(string name)
        {
            return GetEvent(name, true, false) != null;
        }

        /// <summary>
        /// Gets an event by name.
        /// </summary>
        /// <param name="name">Name of the event to obtain.</param>
        /// <returns>Event or null if the event is not found.</returns>
        public DataEvent GetEvent(string name)
        {
            return GetEvent(name, true, true);
        }

        /// <summary>
        /// Gets an event by name.
        /// </summary>
        /// <param name="name">Name of the event to obtain.</param>
        /// <param name="includeBaseEvents">True to search also by events in base types.</param>
        /// <param name="throwExceptionIfNotFound">Exception will raised if no event is found with given name.</param>
        /// <returns><see cref="DataEvent"/> object that represents the event or null if not found and no exception thrown.</returns>
        public DataEvent GetEvent(string name, bool includeBaseEvents, bool throwExceptionIfNotFound)
        {
            for (DataType t = this; t != null; )
            {
                var members = t.Members;
                for (int i = 0; i < members.Count; i++)
                {
                    var e = t.Members[i] as DataEvent;
                    if (e != null && e.Name == name)
                        return e;
                }

                if (includeBaseEvents)
                    t = t.BaseType;
                else
                    break;
            }

            if (throwExceptionIfNotFound)
                throw new ArgumentException(SR.EventNotDefined(name, FullName));

            return null;
        }

        /// <summary>
        /// Returns true if the current type or any of its base types is assignable from given type.
        /// </summary>
        public bool IsAssignableFrom(DataType type)
        {
            return type == this || IsBaseTypeOf(type);
        }

        /// <summary>
        /// Returns true if the current type is a base type of the specified type.
        /// </summary>
        /// <param name="dataType">Type that is subtype of the current type.</param>
        public bool IsBaseTypeOf(DataType dataType)
        {
            for (DataType type = dataType.BaseType; type != null; type = type.BaseType)
            {
                if (type == this)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true if the current type is a subtype of the specified type.
        /// </summary>
        /// <param name="dataType">Type who is base type of the current one.</param>
        public bool IsSubTypeOf(DataType dataType)
        {
            return dataType.IsBaseTypeOf(this);
        }

        /// <summary>
        /// Returns the comparer that is suitable for this data type.
        /// </summary>
        public virtual IComparer GetComparer()
        {
            throw new InvalidOperationException(SR.DataTypeIsNotComparable(FullName));
        }

        /// <summary>
        /// Returns the name of the type.
        /// </summary>
        public override string ToString()
        {
            return "DataType: " + Name;
        }



        #endregion

        #region Internal and Protected Methods

        internal static string GetFullNameWithTypeArguments(string ns, string name, DataType[] typeArguments)
        {
            StringBuilder stringBuilder = DataPool.Get<StringBuilder>();
            stringBuilder.Length = 0;
            AppendFullNameWithTypeArguments(stringBuilder, ns, name, typeArguments, null);
            string result = stringBuilder.ToString();
            stringBuilder.Length = 0;
            DataPool.Release<StringBuilder>(stringBuilder);
            return result;
        }

        internal void InternalInitialize(string ns, string name, Func<DataType, object> createInstanceFunc,
            Action<DataType, DataCollection<DataMember>> loadMembersAction, DataSerializer serializer)
        {
            _namespace = ns;
            _name = name;
            _createInstanceFunc = createInstanceFunc;
            _loadMembersAction = loadMembersAction;
            _serializer = serializer;
        }

        internal void AddMetadata(DataType type, DataObject metadata)
        {
            if (this._metadata == null)
            {
                this._metadata = new DataCollection<DataObject>(this, MetadataProperty);
                DataObjectImpl.NotifyCollectionCreated(this, MetadataProperty, this._metadata);
            }
            this._metadata.Add(metadata);
        }

        private static void AppendFullNameWithTypeArguments(StringBuilder stringBuilder, string ns, string name,
            DataType[] typeArguments, string assemblyName)
        {
            if (!string.IsNullOrEmpty(ns))
            {
                stringBuilder.Append(ns);
                stringBuilder.Append('.');
            }

            stringBuilder.Append(name);

            if (typeArguments != null && typeArguments.Length > 0)
            {
                stringBuilder.Append('<');

                for (int i = 0; i < typeArguments.Length; i++)
                {
                    if (i != 0)
                        stringBuilder.Append(';');

                    DataType arg = typeArguments[i];
                    AppendFullNameWithTypeArguments(stringBuilder, arg.Namespace, arg.Name, arg.TypeArguments,
                        assemblyName != null ? arg.AssemblyName : null);
                }

                stringBuilder.Append('>');
            }

            if (assemblyName != null)
            {
                stringBuilder.Append(',');
                stringBuilder.Append(assemblyName);
            }
        }

        private void BuildAssemblyName()
        {
            if (this is DataPrimitiveType) // PrimitiveTypes are special in that they can represent more than one kind of data
            {
                _assemblyName = DataTypeCatalog.GetAssemblyName(this.GetType().Assembly);
            }
            else if (IsProxy && this._instanceType.IsGenericType &&
                this._instanceType.GetGenericTypeDefinition() == typeof(DataObjectProxy<>))
            {
                // proxy object - we need to get the assembly name of the object it is a proxy for
                _assemblyName = DataTypeCatalog.GetAssemblyName(((DataProxyType)this).TargetType.Assembly);
            }
            else
            {
                _assemblyName = DataTypeCatalog.GetAssemblyName(InstanceType.Assembly);
            }
        }

        private void BuildAssemblyQualifiedName()
        {
            StringBuilder stringBuilder = DataPool.Get<StringBuilder>();
            stringBuilder.Length = 0;
            AppendFullNameWithTypeArguments(stringBuilder, this.Namespace, this.Name, this.TypeArguments, this.AssemblyName);
            _assemblyQualifiedName = stringBuilder.ToString();
            stringBuilder.Length = 0;
            DataPool.Release<StringBuilder>(stringBuilder);
        }

        private void OnMembersCollectionCreated(DataCollection<DataMember> collection)
        {
            if (_loadMembersAction != null)
                _loadMembersAction(this, collection);
        }

        private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
        {
            collection.Capacity = 8; // known beforehand
            collection.Add(NamespaceProperty);
            collection.Add(NameProperty);
            collection.Add(KindProperty);
            collection.Add(BaseTypeProperty);
            collection.Add(TypeArgumentsProperty);
            collection.Add(ImplementsProperty);
            collection.Add(MembersProperty);
            collection.Add(MetadataProperty);
        }

        #endregion
    }
}

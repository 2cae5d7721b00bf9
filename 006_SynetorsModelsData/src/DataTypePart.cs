/*
 * Gives DataType its data-object side: a static descriptor describing DataType itself, one
 * property descriptor per stored field, and accessors that route changes through DataObjectImpl.
 * Scalar setters skip the call when the value is unchanged. Collection properties are created
 * lazily on first read and announced once through NotifyCollectionCreated. GetValue and SetValue
 * map a descriptor to its accessor by switching on the name length and then comparing by
 * reference. WriteValues serializes the fields and skips collections that were never created.
 */
using System;
using System.CodeDom.Compiler;
using Synetors.Models.Data.Serialization;

namespace Synetors.Models.Data
{
    public partial class DataType
    {
        /// <summary>
        /// An empty array of <see cref="DataType"/>.
        /// </summary>
        public static readonly DataType[] EmptyTypes = new DataType[0];

        #region Static Fields

        /// <summary>
        /// Every property descriptor below is created against this instance, so it must be
        /// initialized before them. The descriptor's members come from LoadTypeMembers, which adds
        /// all eight descriptors in order when Members is first read.
        /// </summary>
        public static readonly DataType DataTypeInstance = new DataType(@"Synetors.Models.Data", "DataType", DataTypeKind.CompositeType, typeof(DataType), typeof(DataObject), null, DataObjectImpl.ThrowCreateInstanceNotSupported, LoadTypeMembers, new DataTypeSerializer());
        /// <summary>
        /// Namespace and Name default to empty strings rather than null.
        /// </summary>
        public static readonly DataProperty NamespaceProperty = DataProperty.Create(DataTypeInstance, "Namespace", typeof(string), string.Empty, DataPropertyFlags.None);
        public static readonly DataProperty NameProperty = DataProperty.Create(DataTypeInstance, "Name", typeof(string), string.Empty, DataPropertyFlags.None);
        /// <summary>
        /// The default here is 0, not a DataTypeKind value, because enum values are held as ints.
        /// The property type, DataTypeKindDataType, is found from the CLR enum when first read:
        /// enum types are data objects, so building one here would start a static-init cycle.
        /// </summary>
        public static readonly DataProperty KindProperty = DataProperty.Create(DataTypeInstance, "Kind", typeof(DataTypeKind), 0, DataPropertyFlags.None);
        public static readonly DataProperty BaseTypeProperty = DataProperty.Create(DataTypeInstance, "BaseType", typeof(DataType), null, DataPropertyFlags.None);
        public static readonly DataProperty TypeArgumentsProperty = DataProperty.Create(DataTypeInstance, "TypeArguments", typeof(DataType[]), null, DataPropertyFlags.None);
        public static readonly DataProperty ImplementsProperty = DataProperty.Create(DataTypeInstance, "Implements", typeof(DataCollection<DataType>), null, DataPropertyFlags.None);
        public static readonly DataProperty MembersProperty = DataProperty.Create(DataTypeInstance, "Members", typeof(DataCollection<DataMember>), null, DataPropertyFlags.None);
        public static readonly DataProperty MetadataProperty = DataProperty.Create(DataTypeInstance, "Metadata", typeof(DataCollection<DataObject>), null, DataPropertyFlags.None);
        #endregion
        #region Fields

        private string _namespace;
        private string _name;
        private DataTypeKind _kind;
        /// <summary>
        /// Filled lazily by the BaseType and TypeArguments getters from the CLR types given to the
        /// constructor, unless a setter assigns them first.
        /// </summary>
        private DataType _baseType;
        private DataType[] _typeArguments;
        private DataCollection<DataType> _implements;
        private DataCollection<DataMember> _members;
        /// <summary>
        /// Stays null until metadata is added or the Metadata property is read; HasMetadata and
        /// GetMetadata treat null as no metadata.
        /// </summary>
        private DataCollection<DataObject> _metadata;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the namespace of the type.
        /// </summary>
        public string Namespace
        {
            get { return this._namespace; }
            set
            {
                // The equality check keeps validation and SetValue from running when the value is
                // unchanged.
                if (this._namespace != value)
                {
                    DataObjectImpl.ValidateStringValue(value, "Namespace");
                    DataObjectImpl.SetValue<string>(this, NamespaceProperty, value, null, ref this._namespace);
                }
            }
        }

        /// <summary>
        /// Gets the name of the type.
        /// </summary>
        public string Name
        {
            get { return this._name; }
            set
            {
                if (this._name != value)
                {
                    DataObjectImpl.ValidateStringValue(value, "Name");
                    DataObjectImpl.SetValue<string>(this, NameProperty, value, null, ref this._name);
                }
            }
        }

        /// <summary>
        /// Gets the kind of the type.
        /// </summary>
        public DataTypeKind Kind
        {
            get { return this._kind; }
            set
            {
                if (this._kind != value)
                {
                    DataObjectImpl.SetValue<DataTypeKind>(this, KindProperty, value, null, ref this._kind);
                }
            }
        }

        /// <summary>
        /// Gets the interfaces implemented of this data type.
        /// </summary>
        public DataCollection<DataType> Implements
        {
            get
            {
                // Created on first read and announced once. WriteValues skips it while it is still
                // null, so an Implements collection that was never read is not written.
                if (this._implements == null)
                {
                    this._implements = new DataCollection<DataType>(this, ImplementsProperty);
                    DataObjectImpl.NotifyCollectionCreated(this, ImplementsProperty, this._implements);
                }
                return this._implements;
            }
        }

        /// <summary>
        /// Gets the members of this <see cref="DataType"/>.
        /// </summary>
        public DataCollection<DataMember> Members
        {
            get
            {
                // Only Members is built under a lock on this instance, so concurrent first reads
                // run the member-loading action once and all see the same collection.
                lock (this)
                {
                    if (this._members == null)
                    {
                        // The collection is stored before the load action runs. An action that
                        // reads Members again on the same thread re-enters the lock and gets this
                        // collection rather than building another.
                        this._members = new DataCollection<DataMember>(this, MembersProperty);
                        OnMembersCollectionCreated(this._members);
                        DataObjectImpl.NotifyCollectionCreated(this, MembersProperty, this._members);
                    }

                    return this._members;
                }
            }
        }

        /// <summary>
        /// Gets the metadata associated with this data type.
        /// </summary>
        internal DataCollection<DataObject> Metadata
        {
            get
            {
                // This is the same lazy creation as AddMetadata, so whichever path runs first
                // leaves the single collection in _metadata.
                if (this._metadata == null)
                {
                    this._metadata = new DataCollection<DataObject>(this, MetadataProperty);
                    DataObjectImpl.NotifyCollectionCreated(this, MetadataProperty, this._metadata);
                }
                return this._metadata;
            }
        }
        #endregion

        #region new DataObject Members

        /// <summary>
        /// Gets the type of this data object.
        /// </summary>
        public override DataType GetDataType()
        {
            // Returns the DataType descriptor for any instance whose class does not override this
            // method.
            return DataTypeInstance;
        }

        #endregion
        #region Protected Methods

        protected override void WriteValues(IDataPropertyWriter writer)
        {
            writer.WriteString(NamespaceProperty, this._namespace);
            writer.WriteString(NameProperty, this._name);
            // Kind is written as its int value, together with the Flags setting of the Kind enum's
            // descriptor.
            writer.WriteEnum(KindProperty, (int)this._kind, DataTypeKindDataType.Instance.Flags);
            // BaseType and TypeArguments are written from the fields, not the getters, so values
            // never resolved lazily are written as null.
            writer.WriteDataObject(BaseTypeProperty, this._baseType);
            writer.WriteObject(TypeArgumentsProperty, this._typeArguments);
            if (this._implements != null)
                writer.WriteDataObject(ImplementsProperty, this._implements);
            if (this._members != null)
                writer.WriteDataObject(MembersProperty, this._members);
            if (this._metadata != null)
                writer.WriteDataObject(MetadataProperty, this._metadata);
            // Base-class values are written after this type's own values.
            base.WriteValues(writer);
        }

        protected override object GetValue(DataProperty prop, bool createDefaultInstance)
        {
            // Switching on name length first narrows each lookup to at most two reference checks.
            // For example, "BaseType" and "Metadata" both have length 8, so both are tested in
            // case 8.
            switch (prop.Name.Length)
            {
                case 4:
                    if (object.ReferenceEquals(prop, NameProperty))
                        return this.Name;
                    if (object.ReferenceEquals(prop, KindProperty))
                        return this.Kind;
                    break;
                case 7:
                    // Reading through the getter triggers lazy loading, and createDefaultInstance
                    // is not consulted for the collections.
                    if (object.ReferenceEquals(prop, MembersProperty))
                        return this.Members;
                    break;
                case 8:
                    if (object.ReferenceEquals(prop, BaseTypeProperty))
                        return this.BaseType;
                    if (object.ReferenceEquals(prop, MetadataProperty))
                        return this.Metadata;
                    break;
                case 9:
                    if (object.ReferenceEquals(prop, NamespaceProperty))
                        return this.Namespace;
                    break;
                case 10:
                    if (object.ReferenceEquals(prop, ImplementsProperty))
                        return this.Implements;
                    break;
                case 13:
                    if (object.ReferenceEquals(prop, TypeArgumentsProperty))
                        return this.TypeArguments;
                    break;
            }
            // Any property not matched here falls through to the base class, including one whose
            // name length matches but which is a different instance.
            return base.GetValue(prop, createDefaultInstance);
        }

        /// <summary>
        /// Scalar properties are cast and set through their public setters, so the no-change check
        /// applies. Matching Members, Metadata or Implements throws, because those collections
        /// cannot be replaced.
        /// </summary>
        protected override void SetValue(DataProperty prop, object value)
        {
            switch (prop.Name.Length)
            {
                case 4:
                    if (object.ReferenceEquals(prop, NameProperty))
                    {
                        this.Name = (string)value;
                        return;
                    }
                    if (object.ReferenceEquals(prop, KindProperty))
                    {
                        this.Kind = (DataTypeKind)value;
                        return;
                    }
                    break;
                case 7:
                    if (object.ReferenceEquals(prop, MembersProperty))
                        DataObjectImpl.ThrowCannotSetCollectionProperty("Members");
                    break;
                case 8:
                    if (object.ReferenceEquals(prop, BaseTypeProperty))
                    {
                        // Assigning the field here also stops the BaseType getter's lazy lookup,
                        // which runs only while _baseType is null.
                        this.BaseType = (DataType)value;
                        return;
                    }
                    if (object.ReferenceEquals(prop, MetadataProperty))
                        DataObjectImpl.ThrowCannotSetCollectionProperty("Metadata");
                    break;
                case 9:
                    if (object.ReferenceEquals(prop, NamespaceProperty))
                    {
                        this.Namespace = (string)value;
                        return;
                    }
                    break;
                case 10:
                    if (object.ReferenceEquals(prop, ImplementsProperty))
                        DataObjectImpl.ThrowCannotSetCollectionProperty("Implements");
                    break;
                case 13:
                    if (object.ReferenceEquals(prop, TypeArgumentsProperty))
                    {
                        // As with BaseType, a non-null assignment means the getter no longer
                        // derives TypeArguments from the constructor's CLR type arguments.
                        this.TypeArguments = (DataType[])value;
                        return;
                    }
                    break;
            }
            base.SetValue(prop, value);
        }

        #endregion
        #region Private Methods

        /// <summary>
        /// Resets Namespace and Name to empty through their setters, so each change is validated
        /// and goes through SetValue like any other edit.
        /// </summary>
        private void Initialize()
        {
            this.Namespace = string.Empty;
            this.Name = string.Empty;
        }

        #endregion
    }
}

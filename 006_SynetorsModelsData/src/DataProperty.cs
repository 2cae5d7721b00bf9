using System;
using System.Diagnostics.CodeAnalysis;
using Synetors.Models.Data.Serialization;
using System.ComponentModel;
using System.CodeDom.Compiler;
using System.Threading;

namespace Synetors.Models.Data
{
	/// <summary>
	/// Represents a property defined at runtime.
	/// </summary>
	[GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
	public class DataProperty : DataMember
	{
		#region Private members

		#region Type

		private DataType _type;

		#endregion Type

		#region DefaultValue

		private object _defaultValue;

		#endregion DefaultValue

		#region Flags

		private DataPropertyFlags _flags;

		#endregion Flags

		private readonly int _globalIndex = Global.GetNextIndex();
		private readonly Type _instanceType;

		#endregion Private members

		#region Public members

		#region ctor
		
		/// <summary>
		/// Initializes a new instance of the <see cref="DataProperty"/> class.
		/// </summary>
		public DataProperty()
		{
			this.Initialize();
		}

		#endregion // ctor

		#region ILoadDataType Members

		private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
		{
			collection.Capacity = 3;
			collection.Add(TypeProperty);
			collection.Add(DefaultValueProperty);
			collection.Add(FlagsProperty);
		}

		#endregion

		#region GetDataType

		/// <summary>
		/// Gets <see cref="DataType"/> of the class instance.
		/// </summary>
		/// <returns><see cref="DataType"/> of a concrete class instance.</returns>
		public override DataType GetDataType()
		{
			return DataTypeInstance;
		}

		#endregion 

		#region WriteValues

		/// <summary>
		/// Writes property values using the specified <see cref="IDataPropertyWriter"/> instance.
		/// </summary>
		/// <param name="writer">Writer object.</param>
		protected override void WriteValues(IDataPropertyWriter writer)
		{
			writer.WriteDataObject(TypeProperty, this._type);
			writer.WriteObject(DefaultValueProperty, this._defaultValue);
			writer.WriteEnum(FlagsProperty, (int)this._flags, DataPropertyFlagsDataType.Instance.Flags);
			base.WriteValues(writer);
		}

		#endregion // WriteValues

		#region InitializeProperties

		#endregion InitializeProperties

		#region GetValue

		/// <summary>
        /// Gets the value of the specified property. This method is used internally 
		/// from the <see cref="DataObjectProperty.GetValue(DataObject)"/> and  
		/// <see cref="DataObjectProperty.GetValueAsString(DataObject)"/> methods, and it is 
		/// designed with sler properties in mind.
		/// </summary>
		/// <param name="prop">Property to get the value for.</param>
		/// <param name="createDefaultInstance">Indicates if the object should create a new object
		/// with the default value or just return null if the value hasn't been set yet.</param>
		/// <returns>Value of the property.</returns>
		protected override object GetValue(DataProperty prop, Boolean createDefaultInstance)
		{
			switch (prop.Name.Length)
			{
				case 4:
					if (prop == TypeProperty)
					{
						return this.Type;
					}
					break;
				case 5:
					if (prop == FlagsProperty)
					{
						return this.Flags;
					}
					break;
				case 12:
					if (prop == DefaultValueProperty)
					{
						return this.DefaultValue;
					}
					break;
			}
			return base.GetValue(prop, createDefaultInstance);
		}

		#endregion // GetValue

		#region SetValue

		/// <summary>
		/// Sets the value of the property. This method is used internally 
		/// by the <see cref="DataObject.SetValueAsString(DataProperty, String)"/> method,
		/// and it is designed for sler properties.
		/// </summary>
		/// <param name="prop">Property to set the value for.</param>
		/// <param name="value">Property value.</param>
		protected override void SetValue(DataProperty prop, object value)
		{
			switch (prop.Name.Length)
			{
				case 4:
					if (prop == TypeProperty)
					{
						this.Type = (DataType)value;
						return;
					}
					break;
				case 5:
					if (prop == FlagsProperty)
					{
						this.Flags = (DataPropertyFlags)value;
						return;
					}
					break;
				case 12:
					if (prop == DefaultValueProperty)
					{
						this.DefaultValue = value;
						return;
					}
					break;
			}
			base.SetValue(prop, value);
		}

		#endregion SetValue

		#endregion Public members

		#region Private methods

		private void Initialize()
		{
			this.Flags = DataPropertyFlags.None;
		}

		#endregion Private methods

		#region Public properties

		#region DefaultValue

		/// <summary>
		/// Gets or sets the default value.
		/// </summary>
		public object DefaultValue
		{
			get
			{
				return this._defaultValue;
			}
			set
			{
				if (this._defaultValue != value)
				{
					DataObjectImpl.SetObjectValue(this, DefaultValueProperty, value, null, ref this._defaultValue);
				}
			}
		}

		#endregion DefaultValue

		#region Flags

		/// <summary>
		/// Gets or sets the flags.
		/// </summary>
		public DataPropertyFlags Flags
		{
			get
			{
				return this._flags;
			}
			set
			{
				if (this._flags != value)
				{
					DataObjectImpl.SetValue(this, FlagsProperty, value, null, ref this._flags);
				}
			}
		}

		#endregion Flags

		#endregion Public properties

		#region Synetors members

		#region ctor

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		/// <param name="ownerDataType">Data type that contains this member.</param>
		/// <param name="name">Member name.</param>
		/// <param name="instanceType">Instance type.</param>
		/// <param name="dataType">Data type instance.</param>
		/// <param name="defaultValue">Default value. Pass <see cref="DataProperty.UnknownDefaultValue"/>
		/// if the <paramref name="defaultValue"/> is calculated or not know and the default value should
		/// be determined by the type.</param>
		/// <param name="flags">Flags.</param>
		protected DataProperty(DataType ownerDataType, String name, Type instanceType, DataType dataType, object defaultValue, DataPropertyFlags flags)
		{
			this._instanceType = instanceType;
			this.Initialize(ownerDataType, name, dataType, defaultValue, flags);
		}

		#endregion // ctor

		#region IsXXX

		/// <summary>
		/// Gets a value indicating whether the property calculated.
		/// </summary>
		public Boolean IsCalculated
		{
			get
			{
				return (this.Flags & (DataPropertyFlags.Calculated | DataPropertyFlags.Parent | DataPropertyFlags.ParentProperty)) != 0;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the property is read write calculated.
		/// </summary>
		public Boolean IsReadWriteCalculated
		{
			get
			{
				return (this.Flags & DataPropertyFlags.ReadWriteCalculated) != 0;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the property is clonable.
		/// </summary>
		public Boolean IsCloneable
		{
			get
			{
				return !this.IsCalculated && (this.Flags & DataPropertyFlags.NotCloneable) == 0;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the property is extension property.
		/// </summary>
		public Boolean IsExtension
		{
			get
			{
				return (this.Flags & DataPropertyFlags.Extension) != 0;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the property is parent.
		/// </summary>
		public Boolean IsParent
		{
			get
			{
				return (this.Flags & DataPropertyFlags.Parent) != 0;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the property is parent.
		/// </summary>
		public Boolean IsParentProperty
		{
			get
			{
				return (this.Flags & DataPropertyFlags.ParentProperty) != 0;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the property is persistent.
		/// </summary>
		public Boolean IsPersistent
		{
			get
			{
				return !this.IsCalculated && (this.Flags & DataPropertyFlags.NotPersistent) == 0;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the property is set parent.
		/// </summary>
		public Boolean IsSetParent
		{
			get
			{
				return !this.IsCalculated && (this.Flags & DataPropertyFlags.NotSetParent) == 0;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the property is undoable.
		/// </summary>
		public Boolean IsUndoable
		{
			get
			{
				return !this.IsCalculated && (this.Flags & DataPropertyFlags.NotUndoable) == 0;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the property is event command property,
		/// i.e. its value if <see cref="DataEventCommand"/>.
		/// </summary>
		public Boolean IsEventCommand
		{
			get
			{
				return (this.Flags & DataPropertyFlags.EventCommand) != 0;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the property is hidden.
		/// </summary>
		public Boolean IsHidden
		{
			get
			{
				return (this.Flags & DataPropertyFlags.Hidden) != 0;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the property has custom default value.
		/// </summary>
		public Boolean HasCustomDefault
		{
			get
			{
				return (this.Flags & DataPropertyFlags.CustomDefault) != 0;
			}
		}

		#endregion IsXXX

		#region DataType

		/// <summary>
		/// Gets the data type of the property value instance.
		/// </summary>
		public DataType Type
        {
            get
            {
				if (this._type == null)
				{
					Interlocked.CompareExchange(ref this._type, DataTypeCatalog.GetDataType(this._instanceType), null);
				}

				return this._type;
            }
            set
            {
				if (this._type != value)
				{
					DataObjectImpl.SetValue(this, TypeProperty, value, null, ref this._type);
				}
            }
        }

		#endregion DataType

		#region MemberType

		/// <summary>
		/// Override. Gets property type.
		/// </summary>
		public override DataMemberType MemberType
		{
			get
			{
				return DataMemberType.Property;
			}
		}

		#endregion MemberType

		#region GlobalIndex

		internal Int32 GlobalIndex
		{
			get
			{
				return this._globalIndex;
			}
		}

		#endregion GlobalIndex

		#region Module

		#region Create

		#region Cached instance with only the base properties

		/// <summary>
		/// See class <see cref="DataProperty"/> for more information.
		/// Instance property.
		/// </summary>
		public static readonly DataType DataTypeInstance = new DataType(
												/* type namespace   */ "Synetors.Models.Data",
												/* type name        */ "DataProperty",
												/* type kind        */ DataTypeKind.CompositeType,
												/* instance type    */ typeof(DataProperty),
												/* base type        */ typeof(DataMember),
												/* abstract types   */ null,
												/* instance factory */ (DataType t) => new DataProperty(),
												/* load members     */ LoadTypeMembers);

		#endregion

		#region Predefined members

		/// <summary>
		/// property.
		/// </summary>
        public static readonly DataProperty TypeProperty = DataProperty.Create(DataTypeInstance,
			/* property name            */ "Type",
			/* property type            */ typeof(DataType),
			/* default value            */ (DataType)null,
			/* flags                    */ DataPropertyFlags.None);

		/// <summary>
		/// property.
		/// </summary>
        public static readonly DataProperty DefaultValueProperty = DataProperty.Create(DataTypeInstance,
			/* property name            */ "DefaultValue",
			/* property type            */ typeof(Object),
			/* default value            */ (Object)null,
			/* flags                    */ DataPropertyFlags.None);

		/// <summary>
		/// property.
		/// </summary>
        public static readonly DataProperty FlagsProperty = DataProperty.Create(DataTypeInstance,
			/* property name            */ "Flags",
			/* property type            */ typeof(DataPropertyFlags),
			/* default value            */ DataPropertyFlags.None,
			/* flags                    */ DataPropertyFlags.None);


		#endregion Predefined members

		#region Global

		private static class Global
		{
			private static int _LastIndex;

			public static int GetNextIndex()
			{
				return Interlocked.Add(ref Global._LastIndex, 3);
			}
		}

		#endregion Global

		#endregion Create

		/// <summary>
		/// Represents the default value of the property. If the default value is not known, this value must be specified
		/// for the defaultValue parameter when creating the property.
		/// </summary>
		public static readonly Object UnknownDefaultValue = new Object();

		#region Create

		/// <summary>
		/// Creates a regular (non-extension) property.
		/// </summary>
		/// <param name="ownerDataType">Data type that contains this member.</param>
		/// <param name="name">Property name.</param>
		/// <param name="instanceType">Type of instance.</param>
		/// <param name="defaultValue">Default value. Pass <see cref="DataProperty.UnknownDefaultValue"/>
		/// if the <paramref name="defaultValue"/> is calculated or not know and the defualt value should
		/// be determined by the type.</param>
		/// <param name="flags">Property flags.</param>
		/// <returns>A new, initialized instance.</returns>
		public static DataProperty Create(
			DataType ownerDataType,
			String name,
			Type instanceType,
			object defaultValue,
			DataPropertyFlags flags)
		{
			return new DataProperty(
				ownerDataType,
				name,
				instanceType,
				null,
				defaultValue,
				flags);
		}

		/// <summary>
		/// Creates a regular (non-extension) property.
		/// </summary>
		/// <param name="ownerDataType">Data type that contains this member.</param>
		/// <param name="name">Property name.</param>
		/// <param name="dataType">Instance date type.</param>
		/// <param name="defaultValue">Default value. Pass <see cref="DataProperty.UnknownDefaultValue"/>
		/// if the <paramref name="defaultValue"/> is calculated or not know and the defualt value should
		/// be determined by the type.</param>
		/// <param name="flags">Property flags.</param>
		/// <returns>A new, initialized instance.</returns>
		public static DataProperty Create(
			DataType ownerDataType,
			String name,
			DataType dataType,
			object defaultValue,
			DataPropertyFlags flags)
		{
			return new DataProperty(
				ownerDataType,
				name,
				dataType.InstanceType,
				dataType,
				defaultValue,
				flags);
		}

		/// <summary>
		/// Creates a regular property without flags.
		/// </summary>
		public static DataProperty Create(DataType ownerDataType, String name, Type instanceType, object defaultValue)
		{
			return Create(ownerDataType, name, instanceType, defaultValue, DataPropertyFlags.None);
		}

		/// <summary>
		/// Creates a regular property of a data type without flags.
		/// </summary>
		public static DataProperty Create(DataType ownerDataType, String name, DataType dataType, object defaultValue)
		{
			return Create(ownerDataType, name, dataType, defaultValue, DataPropertyFlags.None);
		}

		/// <summary>
		/// Creates an extension property.
		/// </summary>
		/// <param name="ownerDataType">Data type that contains this member.</param>
		/// <param name="name">Property name.</param>
		/// <param name="instanceType">Type of instance.</param>
		/// <param name="defaultValue">Default value. Pass <see cref="DataProperty.UnknownDefaultValue"/>
		/// if the <paramref name="defaultValue"/> is calculated or not know and the defualt value should
		/// be determined by the type.</param>
		/// <param name="flags">Property flags.</param>
		/// <param name="validate">Extension properties only. A delegate that will be used to validate the new value during <see cref="SetValue(DataObject, object)"/>.</param>
		/// <returns>A new, initialized instance.</returns>
		public static DataProperty Create<TValue>(
			DataType ownerDataType,
			String name,
			Type instanceType,
			object defaultValue,
			DataPropertyFlags flags,
			Action<DataObject, TValue> validate)
		{
			if (validate != null)
			{
				return new DataPropertyValidateExtension<TValue>(
					ownerDataType,
					name,
					instanceType,
					null,
					defaultValue,
					flags,
					validate);
			}

			return Create(
				ownerDataType,
				name,
				instanceType,
				defaultValue,
				flags);
		}

		/// <summary>
		/// Creates an extension property.
		/// </summary>
		/// <param name="ownerDataType">Data type that contains this member.</param>
		/// <param name="name">Property name.</param>
		/// <param name="dataType">Instance data type.</param>
		/// <param name="defaultValue">Default value. Pass <see cref="DataProperty.UnknownDefaultValue"/>
		/// if the <paramref name="defaultValue"/> is calculated or not know and the defualt value should
		/// be determined by the type.</param>
		/// <param name="flags">Property flags.</param>
		/// <param name="validate">Extension properties only. A delegate that will be used to validate the new value during <see cref="SetValue(DataObject, object)"/>.</param>
		/// <returns>A new, initialized instance.</returns>
		public static DataProperty Create<TValue>(
			DataType ownerDataType,
			String name,
			DataType dataType,
			object defaultValue,
			DataPropertyFlags flags,
			Action<DataObject, TValue> validate)
		{
			if (validate != null)
			{
				return new DataPropertyValidateExtension<TValue>(
					ownerDataType,
					name,
					dataType.InstanceType,
					dataType,
					defaultValue,
					flags,
					validate);
			}

			return Create(
				ownerDataType,
				name,
				dataType,
				defaultValue,
				flags);
		}

		#endregion Create

		#endregion Module

		#region GetValue

		/// <summary>
		/// Gets the value, with newly created defalt instance.
		/// </summary>
		/// <param name="obj">Object that contains this property value.</param>
		/// <returns>Value. Never null.</returns>
		public object GetValue(DataObject obj)
		{
			return this.GetValue(obj, true);
		}

		/// <summary>
		/// Gets the value.
		/// </summary>
		/// <param name="obj">Object that contains this property value.</param>
		/// <param name="createDefaultInstance">If true, a newly created default instance will be returned.
		/// Otherwise, the <b>null</b> may be returned.</param>
		/// <returns>Value, may be null.</returns>
		/// <remarks>This method should not e used from outside of the Models DataObject class. Instead, use
		/// <see cref="DataObject.GetValue(DataProperty)"/> or <see cref="DataObject.GetValue(DataProperty, bool)"/>.</remarks>
		public object GetValue(DataObject obj, Boolean createDefaultInstance)
		{
			return obj.InvokeGetValue(this, createDefaultInstance);
		}

		#endregion GetValue

		#region GetValueAsString

		/// <summary>
		/// Gets property value, with newly created default value, serialized as a string.
		/// </summary>
		/// <param name="obj">Object that contains this property value.</param>
		/// <returns>String of a property value.</returns>
		public string GetValueAsString(DataObject obj)
		{
			return GetValueAsString(obj, true);
		}

		/// <summary>
		/// Gets property value serialized as a string.
		/// </summary>
		/// <param name="obj">Object that contains this property value.</param>
		/// <param name="createDefaultInstance">If true, a newly created default instance will be returned.
		/// Otherwise, the <b>null</b> may be returned.</param>
		/// <returns>String of a property value.</returns>
		public string GetValueAsString(DataObject obj, Boolean createDefaultInstance)
		{
			if (this.Type.Serializer == null)
			{
				throw new ArgumentException(SR.PropertyNotSerializableCannotGetItAsString(this.Name, this.Type.Name));
			}

			return this.Type.Serializer.ObjectToString(this.Type, this.GetValue(obj, createDefaultInstance));
		}

		#endregion GetValueAsString

		#region SetDefaultValue

		/// <summary>
		/// Sets the value to default value.
		/// </summary>
		/// <param name="obj">Object that contains this property value.</param>
		public void SetDefaultValue(DataObject obj)
		{
			obj.InvokeSetValue(this, this.DefaultValue);
		}

		#endregion SetDefaultValue

		#region SetValue

		/// <summary>
		/// Sets the value.
		/// </summary>
		/// <param name="obj">Object that contains this property value.</param>
		/// <param name="value">New value to be set.</param>
		/// <remarks>This method should not be used from outside of the Models DataObject class. Instead, use
		/// <see cref="DataObject.SetValue(DataProperty, object)"/> method.</remarks>
		public void SetValue(DataObject obj, object value)
		{
			obj.InvokeSetValue(this, value);
		}

		#endregion SetValue

		#region SetValueFromString

		/// <summary>
		/// Sets the property value from a string.
		/// </summary>
		/// <param name="obj">Object that contains this property value.</param>
		/// <param name="value">Serialized value to be set.</param>
		public void SetValueFromString(DataObject obj, string value)
		{
			if (this.Type.Serializer == null)
			{
				throw new ArgumentException(SR.PropertyNotSerializableCannotBeSetFromString(this.Name, this.Type.Name));
			}

			this.SetValue(obj, this.Type.Serializer.ObjectFromString(this.Type, value));
		}

		#endregion SetValueFromString

		#region HasDefaultValue

		/// <summary>
		/// see <see cref="DataObject.InvokeHasDefaultValue(DataProperty)"/>.
		/// </summary>
		/// <param name="obj">Object that contains this property value.</param>
		/// <returns>
		/// True, if the value is equal to its default value. False otherwise.
		/// </returns>
		public bool HasDefaultValue(DataObject obj)
		{
			return obj.InvokeHasDefaultValue(this);
		}

		#endregion HasDefaultValue

		#region Reset

		/// <summary>
		/// Resets the property value.
		/// </summary>
		/// <param name="obj">Object that contains this property value.</param>
		public void Reset(DataObject obj)
		{
			obj.InvokeReset(this);
		}

		#endregion

		#region ToString

		/// <summary>
		/// Yeah. Overridden. String value.
		/// </summary>
		/// <returns>Member name.</returns>
		public override string ToString()
		{
			return this.Name;
		}

		#endregion ToString


		#region Internal methods

		#region Initialize

		internal void Initialize(DataType ownerDataType, String name, DataType type, object defaultValue, DataPropertyFlags flags)
		{
			if (name == null)
			{
				throw new ArgumentNullException("name");
			}

			this.InitializeMember(ownerDataType, name);
			this._type = type;
			this._flags = flags;
			this._defaultValue = defaultValue;
		}

		#endregion Initialize

		#region Invoke...

		internal void InvokeValidate(DataObject obj, object value)
		{
			OnValidate(obj, value);
		}

		#endregion Invoke...
		#endregion Internal methods


		#region Protected methods

		#region OnValidate

		/// <summary>
		/// Called during a call to <see cref="DataObject.SetValue(DataProperty, object)"/>. Base implementation does nothing.
		/// Extension properties can override this method to validate the new value.
		/// </summary>
		/// <param name="obj">Values to validate.</param>
		/// <param name="value">New value.</param>
		protected virtual void OnValidate(DataObject obj, object value)
		{
		}

		#endregion OnValidate

		#region DataPropertyValidateExtension<TValue> class

		private class DataPropertyValidateExtension<TValue> : DataProperty
		{
			private readonly Action<DataObject, TValue> _validate;

			public DataPropertyValidateExtension(
				DataType ownerDataType,
				string name,
				Type instanceType,
				DataType dataType,
				object defaultValue,
				DataPropertyFlags flags,
				Action<DataObject, TValue> validate)
				: base(ownerDataType, name, instanceType, dataType, defaultValue, flags)
			{
				if (this.IsExtension == false)
				{
					throw new ArgumentException(SR.ValidateMethodIsOnlyUsedForExtensionProperties);
				}

				this._validate = validate;
			}

			protected override void OnValidate(DataObject obj, object value)
			{
				this._validate(obj, (TValue)value);
				base.OnValidate(obj, value);
			}
		}

		#endregion DataPropertyValidateExtension<TValue> class

		#endregion Protected methods

		#endregion Synetors members
	}
}

using System;
using System.Collections.Generic;
using Synetors.Models.Data.Serialization;

namespace Synetors.Models.Data
{
	/// <summary>
	/// Describes the behavior (action or event) of a data object.
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
	public abstract class DataMember : DataObject
	{
		#region Private Fields

		private DataType _ownerDataType;
		private string _name;
		private DataCollection<DataObject> _metadata;

		#endregion // Private Fields

		/// <summary>
		/// Gets the type of member.
		/// </summary>
		public abstract DataMemberType MemberType
		{
			get;
		}

		#region Constructor

		/// <summary>
		/// Called by the constructors of inherited classes to initialize a new instance of <see cref="DataMember"/>.
		/// </summary>
		/// <param name="ownerDataType">Initial value for the <see cref="OwnerDataType"/> property.</param>
		/// <param name="name">Initial value for the <see cref="Name"/> property.</param>
		protected DataMember(DataType ownerDataType, string name)
		{
			this.InitializeMember(ownerDataType, name);
		}

		#endregion // Constructor

		internal bool HasMetadata
		{
			get { return _metadata != null && _metadata.Count > 0; }
		}

		/// <summary>
		/// Gets metadata objects that are attached to this <see cref="DataMember"/>, e.g. attributes.
		/// </summary>
		public IEnumerable<DataObject> GetMetadata()
		{
			if (_metadata == null)
				return EmptyDataObjects;
			return _metadata;
		}

		/// <summary>
		/// Gets the metadata objects of the specified type that are attached to this <see cref="DataMember"/>.
		/// </summary>
		/// <typeparam name="T">Type of the metadata object.</typeparam>
		public T GetMetadata<T>() where T : DataObject
		{
			if (_metadata == null)
				return null;
			return _metadata.Find<T>();
		}

		#region InitializeMember

		internal void InitializeMember(DataType ownerDataType, string name)
		{
			_ownerDataType = ownerDataType;
			_name = name;
		}

		#endregion // InitializeMember

		#region Type definition

		#region Public Constructor

		/// <summary>
		/// Called when a new instance of <see cref="DataMember"/> is created.
		/// </summary>
		public DataMember()
		{
			this.Initialize();
		}

		#endregion Public Constructor

		#region LoadTypeMembers
		private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
		{
			collection.Capacity = 3;
			collection.Add(OwnerDataTypeProperty);
			collection.Add(NameProperty);
			collection.Add(MetadataProperty);
		}
		#endregion LoadTypeMembers

		#region GetDataType

		/// <summary>
		/// Returns the <see cref="DataType"/> of the current instance.
		/// </summary>
		/// <returns>A <see cref="DataType"/> that returns metadata about the current instance.</returns>
		public override DataType GetDataType()
		{
			return DataMember.DataTypeInstance;
		}

		#endregion // GetDataType

		#region WriteValues

		/// <summary>
		/// Called when this instance is being serialized to store individual doperty values.
		/// </summary>
		/// <param name="writer">Interface that allows values to be persisted.</param>
		protected override void WriteValues(IDataPropertyWriter writer)
		{
			writer.WriteDataObject(OwnerDataTypeProperty, _ownerDataType);
			writer.WriteString(NameProperty, _name);
			if (_metadata != null)
				writer.WriteDataObject(MetadataProperty, _metadata);
			base.WriteValues(writer);
		}

		#endregion // WriteValues

		#region GetValue

		/// <summary>
		/// Gets the value of the specified property.
		/// </summary>
		/// <param name="prop">Property whose value is being returned.</param>
		/// <param name="createDefaultInstance">Indicates if an instance of the property value should be created if it does not already exist.</param>
		/// <returns>An object representing the current value of the specified property.</returns>
		protected override object GetValue(DataProperty prop, bool createDefaultInstance)
		{
			// optimized comparision looking at individual properties instead of going through each single one
			switch (prop.Name.Length)
			{
				case 4:
					{
						if (prop == NameProperty)
						{
							return this.Name;
						}
						break;
					}
				case 8:
					{
						if (prop == MetadataProperty)
						{
							return this.Metadata;
						}
						break;
					}
				case 13:
					{
						if (prop == OwnerDataTypeProperty)
						{
							return this.OwnerDataType;
						}
						break;
					}
			}

			return base.GetValue(prop, createDefaultInstance);
		}

		#endregion // GetValue

		#region SetValue

		/// <summary>
		/// Sets the value of the specified property.
		/// </summary>
		/// <param name="prop">Property whose value is being set.</param>
		/// <param name="value">New value of the property.</param>
		protected override void SetValue(DataProperty prop, object value)
		{
			// optimized comparision looking at individual properties instead of going through each single one
			switch (prop.Name.Length)
			{
				case 4:
					{
						if (prop == NameProperty)
						{
							this.Name = (string)value;
							return;
						}
						break;
					}
				case 8:
					{
						if (prop == MetadataProperty)
						{
							DataObjectImpl.ThrowCannotSetCollectionProperty("Metadata");
						}
						break;
					}
				case 13:
					{
						if (prop == OwnerDataTypeProperty)
						{
							this.OwnerDataType = (DataType)value;
							return;
						}
						break;
					}
			}

			base.SetValue(prop, value);
		}

		#endregion // SetValue

		#endregion Type definition

		#region Initialize
		private void Initialize()
		{
			this.Name = string.Empty;
		}
		#endregion // Initialize

		#region Properties
		#region DataTypeInstance
		/// <summary>
		/// Identifies the <see cref="DataType"/> member.
		/// </summary>
		public new static readonly DataType DataTypeInstance = new DataType(
			"Synetors.Models.Data",
			"DataMember",
			DataTypeKind.CompositeType,
			typeof(DataMember),
			typeof(DataObject),
			null,
			DataObjectImpl.ThrowCreateInstanceNotSupported,
			LoadTypeMembers,
			null);
		#endregion // DataTypeInstance

		#region OwnerDataType
		/// <summary>
		/// Contains information about the <see cref="OwnerDataType"/> property.
		/// </summary>
		public static readonly DataProperty OwnerDataTypeProperty = DataProperty.Create(
			DataTypeInstance,
			"OwnerDataType",
			typeof(DataType),
			null,
			DataPropertyFlags.None);

		/// <summary>
		/// Gets or sets the value to which the OwnerDataType property is set for the current instance.
		/// </summary>		
		public DataType OwnerDataType
		{
			get
			{
				return _ownerDataType;
			}
			set
			{
				if(_ownerDataType!=value)
				{
					DataObjectImpl.SetDataObjectValue<DataType>(this, OwnerDataTypeProperty, value, null, ref _ownerDataType);
				}
			}
		}
		#endregion // OwnerDataType

		#region Name
		/// <summary>
		/// Contains information about the <see cref="Name"/> property.
		/// </summary>
		public static readonly DataProperty NameProperty = DataProperty.Create(
			DataTypeInstance,
			"Name",
			typeof(string),
			string.Empty,
			DataPropertyFlags.None);

		/// <summary>
		/// Gets or sets the value to which the Name property is set for the current instance.
		/// </summary>		
		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				if( _name != value )
				{
					DataObjectImpl.ValidateStringValue(value, "Name");
					DataObjectImpl.SetValue<string>(this, NameProperty, value, null, ref _name);
				}
			}
		}
		#endregion // Name

		#region Metadata
		/// <summary>
		/// Contains information about the <see cref="Metadata"/> property.
		/// </summary>
		public static readonly DataProperty MetadataProperty = DataProperty.Create(
			DataTypeInstance,
			"Metadata",
			typeof(DataCollection<DataObject>),
			null,
			DataPropertyFlags.None);

		internal DataCollection<DataObject> Metadata
		{
			get
			{
				if (_metadata == null)
				{
					_metadata = new DataCollection<DataObject>(this, MetadataProperty);
					DataObjectImpl.NotifyCollectionCreated(this, MetadataProperty, _metadata);
				}
				return _metadata;
			}
		}
		#endregion // Metadata
		#endregion // Properties
	}
}

using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Synetors.Models.Data.Serialization;
using System.ComponentModel;
using System.CodeDom.Compiler;
using Synetors.Models.Data;

namespace Synetors.Models.Data.Serialization
{
	/// <summary>
	/// Stores informatino about the serialized data object
	/// </summary>
	[GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
	public class RootModelMetadata : DataObject
	{
		#region Private members

		#region Version

		private String _version;

		#endregion Version

		#region Name

		private String _name;

		#endregion Name

		#endregion Private members

		#region Public members

		#region ctor
		
		/// <summary>
		/// Initializes a new instance of the <see cref="RootModelMetadata"/> class.
		/// </summary>
		public RootModelMetadata()
		{
			this.Initialize();
		}

		#endregion // ctor

		#region ILoadDataType Members

		private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
		{
			collection.Capacity = 2;
			collection.Add(VersionProperty);
			collection.Add(NameProperty);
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
			writer.WriteString(VersionProperty, this._version);
			writer.WriteString(NameProperty, this._name);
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
					if (prop == NameProperty)
					{
						return this.Name;
					}
					break;
				case 7:
					if (prop == VersionProperty)
					{
						return this.Version;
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
					if (prop == NameProperty)
					{
						this.Name = (String)value;
						return;
					}
					break;
				case 7:
					if (prop == VersionProperty)
					{
						this.Version = (String)value;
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
			this.Version = String.Empty;
			this.Name = String.Empty;
		}

		#endregion Private methods

		#region Public properties

		#region Version

		/// <summary>
		/// Gets or sets the version.
		/// </summary>
		public String Version
		{
			get
			{
				return this._version;
			}
			set
			{
				if (this._version != value)
				{
					DataObjectImpl.ValidateStringValue(value, "Version");
					DataObjectImpl.SetValue(this, VersionProperty, value, null, ref this._version);
				}
			}
		}

		#endregion Version

		#region Name

		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		public String Name
		{
			get
			{
				return this._name;
			}
			set
			{
				if (this._name != value)
				{
					DataObjectImpl.ValidateStringValue(value, "Name");
					DataObjectImpl.SetValue(this, NameProperty, value, null, ref this._name);
				}
			}
		}

		#endregion Name

		#endregion Public properties

		#region Synetors members

		#region Module

		#region Create

		#region Cached instance with only the base properties

		/// <summary>
		/// See class <see cref="RootModelMetadata"/> for more information.
		/// </summary>
		public static readonly DataType DataTypeInstance = new DataType(
												/* type namespace   */ "Synetors.Models.Data.Serialization",
												/* type name        */ "RootModelMetadata",
												/* type kind        */ DataTypeKind.CompositeType,
												/* instance type    */ typeof(RootModelMetadata),
												/* base type        */ typeof(DataObject),
												/* abstract types   */ null,
												/* instance factory */ (DataType t) => new RootModelMetadata(),
												/* load members     */ LoadTypeMembers);

		#endregion

		#region Predefined members

		/// <summary>
		/// property.
		/// </summary>
        public static readonly DataProperty VersionProperty = DataProperty.Create(DataTypeInstance,
			/* property name            */ "Version",
			/* property type            */ typeof(String),
			/* default value            */ String.Empty,
			/* flags                    */ DataPropertyFlags.None);

		/// <summary>
		/// property.
		/// </summary>
        public static readonly DataProperty NameProperty = DataProperty.Create(DataTypeInstance,
			/* property name            */ "Name",
			/* property type            */ typeof(String),
			/* default value            */ String.Empty,
			/* flags                    */ DataPropertyFlags.None);


		#endregion Predefined members

		#endregion Create


		#endregion Module

		#endregion Synetors members
	}
}

using System.Windows;
using Synetors.Models.Data.Bindings;
using Synetors.Models.Data.Bindings.Evaluation;
using Synetors.Models.Data.Serialization;
using Synetors.Models.Data;
using DataObject = Synetors.Models.Data.DataObject;

namespace Synetors.Reports
{
	/// <summary>
	/// Contains classes that represent the metadata and instance types for its
	/// respective data type.
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Synetors.Models.Data.Language", "1.0.0.0")]
	internal partial class ValidParameterValues : DataObject
	{
		/// <summary>
		/// Provides access to the type information for instances of this type.
		/// </summary>
		public readonly static DataType DataTypeInstance = new DataType( "Synetors.Reports", "ValidParameterValues", DataTypeKind.DataObject, typeof( ValidParameterValues ), typeof( DataObject ), null, ( t ) => { return new ValidParameterValues(); }, LoadTypeMembers, null );

		#region DataMembers
		/// <summary>
		/// Provides access to the metadata for the ParameterValues data property.
		/// </summary>
		public static readonly DataProperty ParameterValuesProperty = DataProperty.Create( DataTypeInstance, "ParameterValues", typeof( DataCollection<ValidParameterValue> ), null, DataPropertyFlags.None );

		/// <summary>
		/// Provides access to the metadata for the DataSourceReference data property.
		/// </summary>
		public static readonly DataProperty DataSourceReferenceProperty = DataProperty.Create( DataTypeInstance, "DataSourceReference", typeof( ParameterDataSourceReference ), null, DataPropertyFlags.None );
		#endregion DataMembers

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the ValidParameterValues class.
		/// </summary>
		public ValidParameterValues()
		{
		}

		#endregion Constructors

		#region DataProperty instance loading method
		private static void LoadTypeMembers( DataType type, DataCollection<DataMember> collection )
		{
			// Set capacity to avoid resizing the collection when adding items.
			//
			collection.Capacity = 2;

			collection.Add( ParameterValuesProperty );
			collection.Add( DataSourceReferenceProperty );
		}

		#endregion DataProperty instance loading method
		#region DataProperty read-only implementations
		/// <summary>
		/// Gets the type associated with the current instance.
		/// </summary>
		public override DataType GetDataType()
		{
			return DataTypeInstance;
		}
		#endregion DataProperty read-only implementations
		#region Serialization
		/// <summary>
		/// Writes property values to the specified writer.
		/// </summary>
		protected override void WriteValues( IDataPropertyWriter writer )
		{
			if ( this._parameterValues != null )
				writer.WriteDataObject( ValidParameterValues.ParameterValuesProperty, this._parameterValues );
			writer.WriteDataObject( ValidParameterValues.DataSourceReferenceProperty, this._dataSourceReference );
			base.WriteValues( writer );
		}

		#region Generic DataProperty Access
		/// <summary>
		/// Gets the value of the given property. If the property is read-write and <paramref name="createDefaultInstance"/> is true 
		/// then this method may create default instances of collections or data objects.
		/// </summary>
		/// <param name="prop">Property whose value is being requested.</param>
		/// <param name="createDefaultInstance">Indicates if this method should create default instances for read-write collections or data objects.</param>
		/// <returns>Value of the property.</returns>
		protected override object GetValue( DataProperty prop, bool createDefaultInstance )
		{
			switch ( prop.Name.Length )
			{
				case 15:
				{
					if ( prop == ParameterValuesProperty )
						return this.ParameterValues;
					break;
				}
				case 19:
				{
					if ( prop == DataSourceReferenceProperty )
						return this.DataSourceReference;
					break;
				}
			}
			return base.GetValue( prop, createDefaultInstance );
		}

		/// <summary>
		/// Sets the value of the specified property.
		/// </summary>
		/// <param name="prop">Property whose value is to be set.</param>
		/// <param name="value">Value to assign to the property. This value must be of a type compaitble with the current property.</param>
		protected override void SetValue( DataProperty prop, object value )
		{
			switch ( prop.Name.Length )
			{
				case 15:
				{
					if ( prop == ParameterValuesProperty )
						DataObjectImpl.ThrowCannotSetCollectionProperty( "ParameterValues" );
					break;
				}
				case 19:
				{
					if ( prop == DataSourceReferenceProperty )
					{
						this.DataSourceReference = (ParameterDataSourceReference)value;
						return;
					}
					break;
				}
			}
			base.SetValue( prop, value );
		}

		#endregion Generic DataProperty Access
		#endregion Serialization

		/// <summary>
		/// Gets the value of the associated property.
		/// </summary>
		public DataCollection<ValidParameterValue> ParameterValues
		{
			get
			{
				if ( _parameterValues == null )
				{
					this._parameterValues = new DataCollection<ValidParameterValue>(this, ValidParameterValues.ParameterValuesProperty);
					DataObjectImpl.NotifyCollectionCreated(this, ValidParameterValues.ParameterValuesProperty, this._parameterValues);
				}
				return this._parameterValues;
			}
		}

		/// <summary>
		/// Gets the data property accessor for the DataSourceReference from its instance.
		/// </summary>
		public ParameterDataSourceReference DataSourceReference
		{
			get
			{
				return this._dataSourceReference;
			}
			set
			{
				if ( this._dataSourceReference != value )
					DataObjectImpl.SetDataObjectValue( this, ValidParameterValues.DataSourceReferenceProperty, value, null, ref this._dataSourceReference );
			}
		}

		private DataCollection<ValidParameterValue> _parameterValues;
		private ParameterDataSourceReference _dataSourceReference;
	}
}

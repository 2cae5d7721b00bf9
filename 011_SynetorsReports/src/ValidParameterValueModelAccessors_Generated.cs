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
	internal partial class ValidParameterValue : DataObject
	{
		/// <summary>
		/// Provides access to the type information for instances of this type.
		/// </summary>
		public readonly static DataType DataTypeInstance = new DataType( "Synetors.Reports", "ValidParameterValue", DataTypeKind.DataObject, typeof( ValidParameterValue ), typeof( DataObject ), null, ( t ) => { return new ValidParameterValue(); }, LoadTypeMembers, null );

		#region DataMembers
		/// <summary>
		/// Provides access to the metadata for the Label data property.
		/// </summary>
		public static readonly DataProperty LabelProperty = DataProperty.Create( DataTypeInstance, "Label", typeof( string ), string.Empty, DataPropertyFlags.None );

		/// <summary>
		/// Provides access to the metadata for the Value data property.
		/// </summary>
		public static readonly DataProperty ValueProperty = DataProperty.Create( DataTypeInstance, "Value", UntypedValueDataType.Instance, new UntypedValue(), DataPropertyFlags.None );
		#endregion DataMembers

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the ValidParameterValue class.
		/// </summary>
		public ValidParameterValue()
		{
			this.Initialize();
		}

		#endregion Constructors

		#region DataProperty instance loading method
		private static void LoadTypeMembers( DataType type, DataCollection<DataMember> collection )
		{
			// Set capacity to avoid resizing the collection when adding items.
			//
			collection.Capacity = 2;

			collection.Add( LabelProperty );
			collection.Add( ValueProperty );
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
			writer.WriteString( ValidParameterValue.LabelProperty, this._label );
			writer.WriteObject( ValidParameterValue.ValueProperty, this._value );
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
				case 5:
				{
					if ( prop == LabelProperty )
						return this.Label;
					else if ( prop == ValueProperty )
						return this.Value;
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
				case 5:
				{
					if ( prop == LabelProperty )
					{
						this.Label = (string)value;
						return;
					}
					else if ( prop == ValueProperty )
					{
						this.Value = (UntypedValue)value;
						return;
					}
					break;
				}
			}
			base.SetValue( prop, value );
		}

		#endregion Generic DataProperty Access
		#endregion Serialization

		#region Implementation of initialize method allows constructor chaining

		private void Initialize()
		{
			this.Label = string.Empty;
		}

		#endregion Implementation of initialize method which allows constructors to be chained

		/// <summary>
		/// Gets or sets the value of the associated property.
		/// </summary>
		/// <remarks>
		/// <para class="body">The associated property must not be read-only.</para>
		/// </remarks>
		/// <seealso cref="LabelProperty"/>
		public string Label
		{
			get
			{
				return this._label;
			}
			set
			{
				if ( this._label != value )
				{
					// Verify the maximum length of the string (if specified).
					//
					DataObjectImpl.ValidateStringValue( value, "Label" );

					// This call sets the property value and also raises the PropertyChanged event.
					//
					DataObjectImpl.SetValue( this, LabelProperty, value, null, ref this._label );
				}
			}
		}

		/// <summary>
		/// Gets or sets the value of the associated property.
		/// </summary>
		/// <remarks>
		/// <para class="body">The associated property must not be read-only.</para>
		/// </remarks>
		/// <seealso cref="ValueProperty"/>
		public UntypedValue Value
		{
			get
			{
				return this._value;
			}
			set
			{
				if ( this._value != value )
				{

					// This call sets the property value and also raises the PropertyChanged event.
					//
					DataObjectImpl.SetValue( this, ValueProperty, value, null, ref this._value );
				}
			}
		}

		private string _label;
		private UntypedValue _value;
	}
}

using System;
using System.CodeDom.Compiler;
using Synetors.Models.Data.Serialization;
using Synetors.Models.Data.Bindings;

namespace Synetors.Models.Data
{
	[GeneratedCodeAttribute("Synetors.Models.Data.Language", "1.0.0.0")]
	public class DataBindings : DataMember
	{
		#region Constructors

		public DataBindings( DataType ownerDataType, string name, Type sourceType, Type targetType, Func<DataBindingGroup> getBindings )
			: base( ownerDataType, name )
		{
			this.Initialize(ownerDataType, name, sourceType, targetType, getBindings);
		}

		public DataBindings()
		{
		}
		#endregion //Constructors

		#region Base class overrides

		#region MemberType

		public override DataMemberType MemberType
		{
			get { return DataMemberType.Bindings; }
		}

		#endregion //MemberType

		#endregion //Base class overrides

		#region Properties
		private Func<DataBindingGroup> _getBindings;
		#region Public Properties
		#region Bindings
		/// <summary>
		/// Gets the binding group for this member.
		/// </summary>
		public DataBindingGroup GetBindings()
		{
		    return this._getBindings();
		}
		#endregion // Bindings
		#endregion // Public Properties
		#endregion //Properties

		#region Methods

        #region Internal

		#region Initialize

		private Type _sourceType;
		private Type _targetType;

		/// <summary>
		/// Initializes the member.
		/// </summary>
		/// <param name="ownerDataType">The type in which the member is declared.</param>
		/// <param name="name">The name of the composite data type member.</param>
		/// <param name="sourceType">The source type of the bindings.</param>
		/// <param name="targetType">The target type of the bindings.</param>
		/// <param name="getBindings">Returns the binding group of this member.</param>
		private void Initialize(DataType ownerDataType, string name, Type sourceType, Type targetType, Func<DataBindingGroup> getBindings)
		{
			// Call the base initialization
			this.InitializeMember(ownerDataType, name );
			this._sourceType = sourceType;
			this._targetType = targetType;
			this._getBindings = getBindings;
		}

		#endregion // Initialize 

		#endregion //Internal

		#endregion //Methods

		#region DataType

		/// <summary>
		/// Adds the members of the data type to the collection.
		/// </summary>
		private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
		{
			collection.Capacity = 2;
			collection.Add(DataBindings.SourceTypeProperty);
			collection.Add(DataBindings.TargetTypeProperty);
		}

		/// <summary>
		/// Returns the DataType
		/// </summary>
		/// <returns></returns>
		public override DataType GetDataType()
		{
			return DataBindings.DataTypeInstance;
		}
		#endregion // DataType

		/// <summary>
		/// Returns the instance of the data type.
		/// </summary>
		public static readonly DataType DataTypeInstance = new DataType( "Synetors.Models.Data", "DataBindings", DataTypeKind.CompositeType, typeof(DataBindings), typeof(DataMember), null, t => new DataBindings(), LoadTypeMembers, null );
		
		#region SourceTypeProperty

		/// <summary>
		/// Provides identity information for the <see cref="SourceType"/> property.
		/// </summary>
		public static readonly DataProperty SourceTypeProperty = DataProperty.Create(
			DataBindings.DataTypeInstance,
			"SourceType",
			typeof(System.Type),
			null,
			DataPropertyFlags.None
		);

		#endregion // SourceTypeProperty

		#region SourceType

		/// <summary>
		/// Gets/sets the source Type of the bindings.
		/// </summary>
		public System.Type SourceType
		{
			get { return this._sourceType; }
			set 
			{
				if ( this._sourceType != value)
				{
					DataObjectImpl.SetValue( this, 
						DataBindings.SourceTypeProperty, 
						value,
						null,
						ref this._sourceType );
				}
			}
		}
		#endregion // SourceType

		#region TargetTypeProperty

		/// <summary>
		/// Provides identity information for the <see cref="TargetType"/> property.
		/// </summary>
		public static readonly DataProperty TargetTypeProperty = DataProperty.Create(
			DataBindings.DataTypeInstance,
			"TargetType",
			typeof(System.Type),
			null,
			DataPropertyFlags.None
		);

		#endregion // TargetTypeProperty

		#region TargetType

		/// <summary>
		/// Gets/sets the target Type of the bindings.
		/// </summary>
		public System.Type TargetType
		{
			get { return this._targetType; }
			set 
			{
				if ( this._targetType != value)
				{
					DataObjectImpl.SetValue( this, 
						DataBindings.TargetTypeProperty, 
						value,
						null,
						ref this._targetType );
				}
			}
		}
		#endregion // TargetType

		#region Serialization

		/// <summary>
		/// Used to serialize all properties for this data model.
		/// </summary>
		/// <param name="writer">Writer object</param>
		protected override void WriteValues( IDataPropertyWriter writer )
		{
			writer.WriteObject( DataBindings.SourceTypeProperty, 
				this._sourceType );
			writer.WriteObject( DataBindings.TargetTypeProperty, 
				this._targetType );
			base.WriteValues( writer );
		}
		#endregion // Serialization

		#region PropertyGetValue

		/// <summary>
		/// See <see cref="Synetors.Models.Data.DataObject.GetValue"/>
		/// </summary>
		/// <param name="prop">Identifies the property to get</param>
		/// <param name="createDefaultInstance">Determines whether the default value will be returned or lazily initiailized.</param>
		/// <returns>The current value.</returns>
		protected override object GetValue(DataProperty prop, bool createDefaultInstance)
		{
			switch ( prop.Name.Length )
			{
				case 10:
					if ( prop == DataBindings.SourceTypeProperty )
						return this.SourceType;
					else if ( prop == DataBindings.TargetTypeProperty )
						return this.TargetType;
					break;
			}
			
			return base.GetValue( prop, createDefaultInstance );
		}
		#endregion // PropertyGetValue

		#region PropertySetValue

		/// <summary>
		/// See <see cref="Synetors.Models.Data.DataObject.SetValue"/>
		/// </summary>
		/// <param name="prop">Identifies the property to set</param>
		/// <param name="value">New value to set.</param>
		protected override void SetValue(DataProperty prop, object value)
		{
			switch ( prop.Name.Length )
			{
				case 10:
					if ( prop == DataBindings.SourceTypeProperty )
					{
						this.SourceType = (System.Type)value;
						return;
					}
					else if ( prop == DataBindings.TargetTypeProperty )
					{
						this.TargetType = (System.Type)value;
						return;
					}
					break;
			}
			
			base.SetValue( prop, value );
		}
		#endregion // PropertySetValue

	}


}

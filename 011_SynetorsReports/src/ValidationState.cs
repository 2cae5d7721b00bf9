using System.Linq;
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
	internal partial class ValidationState : DataObject
	{
		/// <summary>
		/// Provides access to the type information for instances of this type.
		/// </summary>
		public readonly static DataType DataTypeInstance = new DataType( "Synetors.Reports", "ValidationState", DataTypeKind.DataObject, typeof( ValidationState ), typeof( DataObject ), null, ( t ) => { return new ValidationState(); }, LoadTypeMembers, null );

		#region DataMembers
		/// <summary>
		/// Provides access to the metadata for the Items data property.
		/// </summary>
		public static readonly DataProperty ItemsProperty = DataProperty.Create( DataTypeInstance, "Items", typeof( DataCollection<ValidationItem> ), null, DataPropertyFlags.None );

		/// <summary>
		/// Provides access to the metadata for the State data property.
		/// </summary>
		public static readonly DataProperty StateProperty = DataProperty.Create( DataTypeInstance, "State", ValidationErrorSeverityDataType.Instance, 0, (DataPropertyFlags)14 );
		#endregion DataMembers

		#region Delegates
#region StateChanged
		/// <summary>
		/// Represents a method used to handle a <see cref="ValidationState.StateChanged"/> event.
		/// </summary>
		/// <param name="sender">The object raising the event.</param>
		/// <param name="args">The event arguments for the event.</param>
		public delegate void StateChanged( object sender, StateChangedEventArgs args );
		#endregion StateChanged

		#endregion Delegates

		#region Events
#region StateChanged
		/// <summary>
		/// Occurs when the validation state changes.
		/// </summary>
		public event StateChanged OnStateChange;
		#endregion StateChanged
		#endregion Events

		#region Event Invocation
		#region StateChanged
		/// <summary>
		/// Invokes the delegates registered for the OnStateChange event.
		/// </summary>
		public void RaiseStateChange()
		{
			if ( OnStateChange != null )
				 OnStateChange( this, new StateChangedEventArgs { NewState = State } );
		}

		#endregion StateChanged
		#endregion Event Invocation

		#region PropertyExpressions
		/// <summary>
		/// Calculator method for the State data property.
		/// </summary>
		/// <param name="items">DataCollection object containing ValidationError/Warning items</param>
		public ValidationErrorSeverity CalculateState( DataCollection<ValidationItem> items )
		{
			if ( items.Any( ( i ) => i.Severity == ValidationErrorSeverity.Error ) )
				return ValidationErrorSeverity.Error;
			else if ( items.Any( ( i ) => i.Severity == ValidationErrorSeverity.Warning ) )
				return ValidationErrorSeverity.Warning;
			else
				return ValidationErrorSeverity.Valid;
		}

		#endregion PropertyExpressions

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the ValidationState class.
		/// </summary>
		public ValidationState()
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

			collection.Add( ItemsProperty );
			collection.Add( StateProperty );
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
			if ( _items != null )
				writer.WriteDataObject( ValidationState.ItemsProperty, _items );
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
					if ( prop == ItemsProperty )
						return this.Items;
					else if ( prop == StateProperty )
						return this.State;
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
					if ( prop == ItemsProperty )
						DataObjectImpl.ThrowCannotSetCollectionProperty( "Items" );
					if ( prop == StateProperty )
						DataObjectImpl.ThrowCannotSetCalculatedProperty( "State" );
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
			// Loop over all fields in the type and initialize all that are requried (e.g.
			// create default collection instances, initialize bindable classes, etc.).
			//
			this._state = new DataPropertyExpression<ValidationState, ValidationErrorSeverity>( this, ValidationState.StateProperty, ( o, e ) => { return o.CalculateState(e.RegisterDependency( o, "Items").Items);});
		}

		#endregion Implementation of initialize method which allows constructors to be chained

		/// <summary>
		/// Gets the value of the associated property.
		/// </summary>
		public DataCollection<ValidationItem> Items
		{
			get
			{
				if ( _items == null )
				{
					this._items = new DataCollection<ValidationItem>(this, ValidationState.ItemsProperty);
					DataObjectImpl.NotifyCollectionCreated(this, ValidationState.ItemsProperty, this._items);
				}
				return this._items;
			}
		}

		/// <summary>
		/// Gets the value of the associated property.
		/// </summary>
		public ValidationErrorSeverity State
		{
			get
			{
				return _state.Evaluate();
			}
		}

		private DataPropertyExpression<ValidationState, ValidationErrorSeverity> _state;
		private DataCollection<ValidationItem> _items;
	}
}

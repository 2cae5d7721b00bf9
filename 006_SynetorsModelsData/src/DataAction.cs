using System;
using System.Linq;

namespace Synetors.Models.Data
{
	/// <summary>
	/// An action is a member of a <see cref="DataType"/> that represents an action.
	/// </summary>
	public class DataAction : DataMember
	{
		#region Private/Internal Members

		private readonly Action<DataObject, object[]> _invoke;

		/// <summary>
		/// May be null; only paired actions name the event they are meant to raise.
		/// </summary>
		private readonly DataEvent _associatedEvent;

		/// <summary>
		/// Parameter types are kept as passed and returned by Parameters without a copy.
		/// </summary>
		private readonly Type[] _parameters;

		#endregion // Private/Internal Members


		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="DataAction"/> class.
		/// </summary>
		/// <param name="ownerDataType">The owner data type.</param>
		/// <param name="name">The name of the action.</param>
		/// <param name="parameters">The parameter types used by the action.</param>
		/// <param name="invoke">The delegate that is invoked by actions of this type.</param>
		public DataAction(DataType ownerDataType, string name, Type[] parameters, Action<DataObject, object[]> invoke)
			: this(ownerDataType, name, parameters, invoke, null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DataAction"/> class.
		/// </summary>
		/// <param name="ownerDataType">The owner data type.</param>
		/// <param name="name">The name of the action.</param>
		/// <param name="parameters">The parameter types used by the action.</param>
		/// <param name="invoke">The delegate that is invoked by actions of this type.</param>
		/// <param name="associatedEvent">The event that is associated by this action. Required for pairs of events/actions e.g. CollectionChanged.</param>
		public DataAction(DataType ownerDataType, string name, Type[] parameters, Action<DataObject, object[]> invoke, DataEvent associatedEvent)
			: base(ownerDataType, name)
		{
			_invoke = invoke;

			_associatedEvent = associatedEvent;

			_parameters = parameters;
		}

		#endregion // Constructor


		#region Base class overrides

		/// <summary>
		/// Gets the type of member.
		/// </summary>
		/// <value>
		/// A value from the <see cref="DataMemberType"/> enumeration.
		/// </value>
		public override DataMemberType MemberType
		{
			get { return DataMemberType.Action; }
		}

		#endregion // Base class overrides


		#region Properties

		/// <summary>
		/// Gets the associated event (if any) that this action is intended to cause to be raised.
		/// </summary>
		public DataEvent AssociatedEvent
		{
			get { return _associatedEvent; }
		}

		/// <summary>
		/// Gets the parameter types used by the action.
		/// </summary>
		public Type[] Parameters
		{
			get { return _parameters; }
		}

		#endregion // Properties


		#region Methods

		/// <summary>
		/// Invokes the action on the specified object.
		/// </summary>
		/// <param name="obj">An instance of this <see cref="DataObject"/> that is the target of this action.</param>
		/// <param name="args">The individual optional parameters for a custom action.</param>
		public void Invoke(DataObject obj, params object[] args)
		{
			// Invocation goes through DataObjectImpl, which receives this action and the arguments
			// together with the delegate.
			DataObjectImpl.InvokeWithArgumentArray(obj, this, _invoke, args);
		}
		#endregion // Methods

	}
}

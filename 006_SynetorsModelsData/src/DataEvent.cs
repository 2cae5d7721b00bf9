using System;
using System.Threading;

namespace Synetors.Models.Data
{
	/// <summary>
	/// An event is a member of a <see cref="DataType"/> that data objects of that type raise.
	/// Handlers and commands attached to it are kept per object by the event manager.
	/// </summary>
	public class DataEvent : DataMember
	{
		#region Private Members

		/// <summary>
		/// Made on first use, so creating an event inside a static initializer does not reach the
		/// DataProperty and DataEventCommand types.
		/// </summary>
		private DataEventCommandProperty _commandProperty;

		#endregion // Private Members

		#region Constructor

		private DataEvent(DataType ownerDataType, string name)
			: base(ownerDataType, name)
		{
		}

		#endregion // Constructor

		#region Base class overrides

		/// <summary>
		/// Gets the type of member.
		/// </summary>
		public override DataMemberType MemberType
		{
			get { return DataMemberType.Event; }
		}

		#endregion // Base class overrides

		#region Properties

		/// <summary>
		/// Gets the property through which a <see cref="DataEventCommand"/> is attached to this event.
		/// </summary>
		public DataEventCommandProperty CommandProperty
		{
			get
			{
				if (_commandProperty == null)
					Interlocked.CompareExchange(ref _commandProperty, DataEventCommandProperty.Create(this), null);

				return _commandProperty;
			}
		}

		#endregion // Properties

		#region Methods

		/// <summary>
		/// Creates an event whose handlers receive arguments of type <typeparamref name="TArgs"/>.
		/// </summary>
		/// <param name="ownerDataType">The type that declares the event.</param>
		/// <param name="name">The name of the event.</param>
		public static DataEvent Create<TArgs>(DataType ownerDataType, string name) where TArgs : EventArgs
		{
			return new DataEvent(ownerDataType, name);
		}

		/// <summary>
		/// Returns whether a handler or a command is attached to this event on the specified object.
		/// </summary>
		public bool HasHandler(DataObject obj)
		{
			return DataEventManager.HasHandler(obj, this);
		}

		#endregion // Methods
	}
}

using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;

namespace Synetors.Models.Data
{
	#region DataEventCommandProperty

	/// <summary>
	/// Represents a <see cref="DataEvent"/> <see cref="DataProperty"/> implementation 
	/// based on the event command pattern.
	/// </summary>
	public class DataEventCommandProperty : DataProperty
	{
		#region Private members

		private readonly DataEvent _evnt;

		#endregion Private members

		#region ctor

		/// <summary>
		/// Private so that instances are made only through Create, which always ties the property
		/// to an existing event.
		/// </summary>
		private DataEventCommandProperty(DataEvent evnt)
		{
			this._evnt = evnt;
			// The property takes its owner type and name from the event, has no default value, and
			// its value type is always DataEventCommand. The EventCommand flag makes
			// IsEventCommand true.
			this.Initialize(evnt.OwnerDataType, evnt.Name, DataEventCommand.DataTypeInstance, null, DataPropertyFlags.EventCommand);
		}

		#endregion // ctor

		#region Public members

		#region Event

		/// <summary>
		/// Gets <see cref="DataEvent"/> associated with the property value.
		/// </summary>
		public DataEvent Event
		{
			get
			{
				return this._evnt;
			}
		}

		#endregion Event

		#endregion Public members

		#region Module

		#region Create

		/// <summary>
		/// Creates a new instance.
		/// </summary>
		/// <param name="evnt">Event to mirror in the property value.</param>
		/// <returns>A new instance.</returns>
		public static DataEventCommandProperty Create(DataEvent evnt)
		{
			return new DataEventCommandProperty(evnt);
		}

		#endregion Create

		#endregion Module
	}
	#endregion DataEventCommandProperty
}

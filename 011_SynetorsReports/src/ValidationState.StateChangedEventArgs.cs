using System;
using Synetors.Models.Data;
using Synetors.Models.Data.Bindings;
using Synetors.Models.Data.Serialization;

namespace Synetors.Reports
{
	/// <summary>
	/// Represents the StateChanged event arguments.
	/// </summary>
	internal class StateChangedEventArgs : System.EventArgs
	{
		/// <summary>
		/// Gets or sets the new state value
		/// </summary>
		public ValidationErrorSeverity NewState { get; set; }
	}

	internal partial class ValidationState : DataObject
	{
	}
}

/*
 * Event data for a canceled export, carrying the target stream and any exception; both are
 * assigned inside the assembly after construction.
 */
using System;
using System.IO;

namespace Synetors.Reports
{
	public sealed class ExportCanceledEventArgs : EventArgs
	{
		#region Methods

		internal ExportCanceledEventArgs() : base() { }

		#endregion // Methods

		#region Properties

		public Stream Stream { get; internal set; }

		public Exception Error { get; internal set; }

		#endregion // Properties
	}
}

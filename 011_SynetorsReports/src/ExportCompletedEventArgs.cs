/*
 * Event data for a finished export giving the stream and format string; Error is internal, so
 * subscribers outside the assembly cannot read it.
 */
#region Using directives

using System;
using System.IO;

#endregion // Using directives

namespace Synetors.Reports
{
	public sealed class ExportCompletedEventArgs : EventArgs
	{
		#region Methods

		internal ExportCompletedEventArgs() : base() { }

		#endregion // Methods

		#region Properties

		public Stream Stream { get; internal set; }

		public String Format { get; internal set; }

		internal Exception Error { get; set; }

		#endregion // Properties
	}
}

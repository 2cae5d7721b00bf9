/*
 * Event data for a reported exception; IsFatal is set only inside the assembly, while a handler
 * can set Handled to mark the error as dealt with.
 */
#region Using directives

using System;

#endregion // Using directives

namespace Synetors.Reports
{
	public sealed class ErrorEventArgs : EventArgs
	{
		internal ErrorEventArgs(Exception exception)
		{
			this.Error = exception;
		}

		public Exception Error
		{
			get;
			private set;
		}

		public bool IsFatal
		{
			get;
			internal set;
		}

		public bool Handled
		{
			get;
			set;
		}
	}
}

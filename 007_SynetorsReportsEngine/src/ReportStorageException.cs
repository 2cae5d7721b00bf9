#region Using

using System;

#endregion Using

namespace Synetors.Reports.Engine
{
	/// <summary>
	/// Exception for report storage failures. It derives from InternalEngineException, so handlers
	/// for that type also catch this one.
	/// </summary>
	public class ReportStorageException : InternalEngineException
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ReportStorageException"/> class.
		/// </summary>
		public ReportStorageException( )
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ReportStorageException"/> class.
		/// </summary>
		/// <param name="message">The message.</param>
		public ReportStorageException( string message )
			: base( message )
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ReportStorageException"/> class.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <param name="exception">The exception.</param>
		public ReportStorageException( string message, Exception exception )
			: base( message, exception )
		{
		}
	}
}

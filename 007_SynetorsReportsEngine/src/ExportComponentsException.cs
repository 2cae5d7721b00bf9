using System;

namespace Synetors.Reports.Engine
{
	/// <summary>
	/// Represents the exception thrown, when something fails when obtaining all the components from the report documents.
	/// </summary>
	public class ExportComponentsException : Exception
	{
		/// <summary>
		/// Constructor creating the exception
		/// </summary>
		public ExportComponentsException() { }
		/// <summary>
		/// Constructor creating the exception with a specific message
		/// </summary>
		/// <param name="message">The message for the exception.</param>
		public ExportComponentsException( string message ) : base( message ) { }
		/// <summary>
		/// Constructor creating the exception providing a specific message and an inner exception.
		/// </summary>
		/// <param name="message">The message for the exception.</param>
		/// <param name="exception">Inner exception sent to the base contructor.</param>
		public ExportComponentsException( string message, Exception exception ) : base( message, exception ) { }
	}
}

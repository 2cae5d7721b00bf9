/*
 * Error for records that cannot be created for a named data source; DataEngineError guards and
 * stores the name, and Message puts it into SR text.
 */
namespace Synetors.Reports
{
	#region Using Directives

	using System;
	using System.Runtime.Serialization;
	
	#endregion // Using Directives

	[DataContract]
	public class CannotCreateRecordsEngineError : DataEngineError
	{
		/// <summary>
		/// Only this overload defaults the severity to Fatal; the exception overload needs it
		/// passed.
		/// </summary>
		public CannotCreateRecordsEngineError( string dataSourceName, ErrorSeverity errorSeverity = ErrorSeverity.Fatal )
			: base( dataSourceName, errorSeverity ) { }

		public CannotCreateRecordsEngineError( string dataSourceName, Exception exception, ErrorSeverity errorSeverity )
			: base( dataSourceName, exception, errorSeverity ) { }

		#region Base class overrides

		#region Public / Overrides

		#region Message

		public override string Message
		{
			get
			{
				return SR.CannotCreateRecordsErrorMsg( this.DataSourceName );
			}
		}

		#endregion // Message

		#endregion // Public / Overrides

		#endregion // Base class overrides
	}
}

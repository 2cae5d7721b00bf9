/*
 * Error for a data source that cannot be found by name; DataEngineError keeps the name, Message
 * shows it through SR text, and the inherited ToString repeats it after the message.
 */
namespace Synetors.Reports
{
	#region Using Directives

	using System;
	using System.Runtime.Serialization;
	
	#endregion // Using Directives

	[DataContract]
	public class DataSourceNotFoundEngineError : DataEngineError
	{
		/// <summary>
		/// Defaults to Fatal when only the name is given.
		/// </summary>
		public DataSourceNotFoundEngineError( string dataSourceName, ErrorSeverity errorSeverity = ErrorSeverity.Fatal )
			: base( dataSourceName, errorSeverity ) { }

		public DataSourceNotFoundEngineError( string dataSourceName, Exception exception, ErrorSeverity errorSeverity )
			: base( dataSourceName, exception, errorSeverity ) { }

		#region Base class overrides

		#region Public / Overrides

		#region Message

		public override string Message
		{
			get
			{
				return SR.DataSourceNotFoundErrorMsg( this.DataSourceName );
			}
		}

		#endregion // Message

		#endregion // Public / Overrides

		#endregion // Base class overrides
	}
}

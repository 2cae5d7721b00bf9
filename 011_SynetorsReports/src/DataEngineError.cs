/*
 * Base for errors about a named data source. Both constructors guard and store the name, Message
 * formats it into SR text, and ToString appends it again after the message. Subclasses override
 * Message but inherit ToString.
 */
namespace Synetors.Reports
{
	#region Using Directives

	using System;
	using System.Runtime.Serialization;

	#endregion // Using Directives

	[DataContract]
	public class DataEngineError : EngineError
	{
		public DataEngineError( string dataSourceName, ErrorSeverity errorSeverity )
			: base( errorSeverity )
		{
			DataContract.NotNull( dataSourceName, "dataSourceName" );

			this.DataSourceName = dataSourceName;
		}

		/// <summary>
		/// Here the exception overload defaults to Fatal, while the plain one needs a severity.
		/// </summary>
		public DataEngineError( string dataSourceName, Exception exception, ErrorSeverity errorSeverity = ErrorSeverity.Fatal )
			: base( exception, errorSeverity )
		{
			DataContract.NotNull( dataSourceName, "dataSourceName" );

			this.DataSourceName = dataSourceName;
		}

		#region Properties

		#region Public

		[DataMember( Name = "DataSourceName" )]
		public string DataSourceName { get; set; }

		#endregion // Public

		#endregion // Properties

		#region Base class overrides

		#region public
		/// <summary>
		/// For a source named Orders this gives the message followed by " - Orders".
		/// </summary>
		public override string ToString()
		{
			return this.Message + " - " + this.DataSourceName;
		}
		#endregion // public

		#region Public / Overrides

		#region Message

		public override string Message
		{
			get
			{
				return SR.DataErrorMsg( this.DataSourceName );
			}
		}

		#endregion // Message

		#endregion // Public / Overrides

		#endregion // Base class overrides
	}
}

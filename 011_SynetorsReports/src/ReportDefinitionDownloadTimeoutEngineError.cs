/*
 * Error for a report definition whose download timed out; it sets the inherited ReportUri after a
 * guard and formats it into SR text, replacing the base class's generic message.
 */
namespace Synetors.Reports
{
	#region Using Directives

	using System;
	using System.Runtime.Serialization;
	#endregion // Using Directives

	[DataContract]
	public class ReportDefinitionDownloadTimeoutEngineError : ReportDefinitionEngineError
	{
		#region Constructors

		/// <summary>
		/// Defaults to Fatal when no exception is given.
		/// </summary>
		public ReportDefinitionDownloadTimeoutEngineError( Uri reportUri, ErrorSeverity errorSeverity = ErrorSeverity.Fatal )
			: base( errorSeverity )
		{
			DataContract.NotNull( reportUri, "reportUri" );

			this.ReportUri = reportUri;
		}

		public ReportDefinitionDownloadTimeoutEngineError( Uri reportUri, Exception exception, ErrorSeverity errorSeverity )
			: base( exception, errorSeverity )
		{
			DataContract.NotNull( reportUri, "reportUri" );

			this.ReportUri = reportUri;
		}
		#endregion // Constructors

		#region Base class overrides

		#region Public / Overrides

		#region Message

		public override string Message
		{
			get
			{
				return SR.TimeoutDownloadingReportErrorMsg( this.ReportUri );
			}
		}

		#endregion // Message

		#endregion // Public / Overrides

		#endregion // Base class overrides
	}
}

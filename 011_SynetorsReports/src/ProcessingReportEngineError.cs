/*
 * Error for a failed report processing step; wrapping an exception without a severity makes it
 * Fatal, and Message is constant SR text.
 */
namespace Synetors.Reports
{
	#region Using Directives

	using System;
	using System.Runtime.Serialization;
	
	#endregion // Using Directives

	[DataContract]
	public class ProcessingReportEngineError : EngineError
	{
		public ProcessingReportEngineError( ErrorSeverity errorSeverity )
			: base( errorSeverity ) { }
		public ProcessingReportEngineError( Exception exception, ErrorSeverity errorSeverity = ErrorSeverity.Fatal )
			: base( exception, errorSeverity ) { }

		public override string Message
		{
			get
			{
				return SR.ProcessingReportErrorMsg;
			}
		}
	}
}

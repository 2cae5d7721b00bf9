/*
 * Error for a cancelled execution with no report item or data source attached; both constructors
 * forward the severity, and Message always returns the same SR text.
 */
namespace Synetors.Reports
{
	#region Using Directives

	using System;
	using System.Runtime.Serialization;
	
	#endregion // Using Directives

	[DataContract]
	public class CancelExecutionEngineError : EngineError
	{
		public CancelExecutionEngineError( ErrorSeverity errorSeverity )
			: base( errorSeverity ) { }
		public CancelExecutionEngineError( Exception exception, ErrorSeverity errorSeverity )
			: base( exception, errorSeverity ) { }

		public override string Message
		{
			get
			{
				return SR.CancelExecutionErrorMsg;
			}
		}
	}
}

/*
 * Error for a failed fragments request; neither constructor defaults the severity, and Message is
 * fixed SR text with no per-instance detail.
 */
namespace Synetors.Reports
{
	#region Using Directives

	using System;
	using System.Runtime.Serialization;
	
	#endregion // Using Directives

	[DataContract]
	public class GetFragmentsEngineError : EngineError
	{
		public GetFragmentsEngineError( ErrorSeverity errorSeverity )
			: base( errorSeverity ) { }
		public GetFragmentsEngineError( Exception exception, ErrorSeverity errorSeverity )
			: base( exception, errorSeverity ) { }

		public override string Message
		{
			get
			{
				return SR.GetFragmentsErrorMsg;
			}
		}
	}
}

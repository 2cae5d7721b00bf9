/*
 * Error for a failed page range request; only the exception overload defaults to Fatal, and
 * Message is fixed SR text.
 */
namespace Synetors.Reports
{
	#region Using Directives

	using System;
	using System.Runtime.Serialization;
	
	#endregion // Using Directives

	[DataContract]
	public class GetPageRangeEngineError : EngineError
	{
		public GetPageRangeEngineError( ErrorSeverity errorSeverity )
			: base( errorSeverity ) { }
		public GetPageRangeEngineError( Exception exception, ErrorSeverity errorSeverity = ErrorSeverity.Fatal )
			: base( exception, errorSeverity ) { }

		public override string Message
		{
			get
			{
				return SR.GetPageRangeErrorMsg;
			}
		}
	}
}

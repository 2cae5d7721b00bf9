/*
 * Error for a failed page count request; apart from a severity and an optional exception it holds
 * no data, and Message is constant SR text.
 */
namespace Synetors.Reports
{
	#region Using Directives

	using System;
	using System.Runtime.Serialization;
	
	#endregion // Using Directives

	[DataContract]
	public class GetPageCountEngineError : EngineError
	{
		public GetPageCountEngineError( ErrorSeverity errorSeverity )
			: base( errorSeverity ) { }
		public GetPageCountEngineError( Exception exception, ErrorSeverity errorSeverity )
			: base( exception, errorSeverity ) { }

		public override string Message
		{
			get
			{
				return SR.GetPageCountErrorMsg;
			}
		}
	}
}

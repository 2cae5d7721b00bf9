/*
 * Error for a failed page request; Message is constant SR text, so the specifics show only through
 * Detail when an exception was passed.
 */
namespace Synetors.Reports
{
	#region Using Directives

	using System;
	using System.Runtime.Serialization;
	
	#endregion // Using Directives

	[DataContract]
	public class GetPageEngineError : EngineError
	{
		public GetPageEngineError( ErrorSeverity errorSeverity )
			: base( errorSeverity ) { }
		public GetPageEngineError( Exception exception, ErrorSeverity errorSeverity )
			: base( exception, errorSeverity ) { }

		public override string Message
		{
			get
			{
				return SR.GetPageErrorMsg;
			}
		}
	}
}

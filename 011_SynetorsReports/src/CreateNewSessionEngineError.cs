/*
 * Error for a failed session creation; it carries only a severity and an optional exception, and
 * Message is the same SR text for every instance.
 */
namespace Synetors.Reports
{
	#region Using Directives

	using System;
	using System.Runtime.Serialization;
	
	#endregion // Using Directives

	[DataContract]
	public class CreateNewSessionEngineError : EngineError
	{
		public CreateNewSessionEngineError( ErrorSeverity errorSeverity )
			: base( errorSeverity ) { }
		public CreateNewSessionEngineError( Exception exception, ErrorSeverity errorSeverity )
			: base( exception, errorSeverity ) { }

		public override string Message
		{
			get
			{
				return SR.CreateNewSessionErrorMsg;
			}
		}
	}
}

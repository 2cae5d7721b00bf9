/*
 * Error for a failed page write; neither constructor defaults the severity, and Message is fixed
 * SR text.
 */
namespace Synetors.Reports
{
	#region Using Directives

	using System;
	using System.Runtime.Serialization;
	
	#endregion // Using Directives

	[DataContract]
	public class WritePageEngineError : EngineError
	{
		public WritePageEngineError( ErrorSeverity errorSeverity )
			: base( errorSeverity ) { }
		public WritePageEngineError( Exception exception, ErrorSeverity errorSeverity )
			: base( exception, errorSeverity ) { }

		public override string Message
		{
			get
			{
				return SR.WritePageErrorMsg;
			}
		}
	}
}

/*
 * Error for a failed page read; it carries only a severity and an optional exception, and Message
 * is fixed SR text.
 */
namespace Synetors.Reports
{
	#region Using Directives

	using System;
	using System.Runtime.Serialization;
	
	#endregion // Using Directives

	[DataContract]
	public class ReadPageEngineError : EngineError
	{
		public ReadPageEngineError( ErrorSeverity errorSeverity )
			: base( errorSeverity ) { }
		public ReadPageEngineError( Exception exception, ErrorSeverity errorSeverity )
			: base( exception, errorSeverity ) { }

		public override string Message
		{
			get
			{
				return SR.ReadPageErrorMsg;
			}
		}
	}
}

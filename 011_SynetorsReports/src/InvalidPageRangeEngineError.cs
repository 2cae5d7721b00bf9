/*
 * Error for a rejected page range; here the overload without an exception is the one that defaults
 * to Fatal, and Message is fixed SR text.
 */
namespace Synetors.Reports
{
	#region Using Directives

	using System;
	using System.Runtime.Serialization;
	
	#endregion // Using Directives

	[DataContract]
	public class InvalidPageRangeEngineError : EngineError
	{
		public InvalidPageRangeEngineError( ErrorSeverity errorSeverity = ErrorSeverity.Fatal )
			: base( errorSeverity ) { }
		public InvalidPageRangeEngineError( Exception exception, ErrorSeverity errorSeverity )
			: base( exception, errorSeverity ) { }

		public override string Message
		{
			get
			{
				return SR.InvalidPageRangeErrorMsg;
			}
		}
	}
}

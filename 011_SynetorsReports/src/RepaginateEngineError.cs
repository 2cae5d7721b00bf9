/*
 * Error for a failed repagination; the exception overload defaults to Fatal, and every instance
 * returns the same SR message.
 */
namespace Synetors.Reports
{
	#region Using Directives

	using System;
	using System.Runtime.Serialization;
	
	#endregion // Using Directives

	[DataContract]
	public class RepaginateEngineError : EngineError
	{
		public RepaginateEngineError( ErrorSeverity errorSeverity )
			: base( errorSeverity ) { }
		public RepaginateEngineError( Exception exception, ErrorSeverity errorSeverity = ErrorSeverity.Fatal )
			: base( exception, errorSeverity ) { }

		public override string Message
		{
			get
			{
				return SR.RepaginateErrorMsg;
			}
		}
	}
}

/*
 * Error for an invalid session; it adds no data beyond EngineError, and every instance reports the
 * same SR message.
 */
namespace Synetors.Reports
{
	#region Using Directives

	using System;
	using System.Runtime.Serialization;
	#endregion // Using Directives

	[DataContract]
	public class InvalidSessionEngineError : EngineError
	{
		public InvalidSessionEngineError( ErrorSeverity errorSeverity )
			: base( errorSeverity ) { }
		public InvalidSessionEngineError( Exception exception, ErrorSeverity errorSeverity )
			: base( exception, errorSeverity ) { }

		public override string Message
		{
			get
			{
				return SR.InvalidSessionErrorMsg;
			}
		}
	}
}

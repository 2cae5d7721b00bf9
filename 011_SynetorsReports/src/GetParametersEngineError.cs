/*
 * Error for a failed parameters request with fixed SR text; passing an exception without a
 * severity makes it Fatal.
 */
namespace Synetors.Reports
{
	#region Using Directives

	using System;
	using System.Runtime.Serialization;
	
	#endregion // Using Directives

	[DataContract]
	public class GetParametersEngineError : EngineError
	{
		public GetParametersEngineError( ErrorSeverity errorSeverity )
			: base( errorSeverity ) { }
		public GetParametersEngineError( Exception exception, ErrorSeverity errorSeverity = ErrorSeverity.Fatal )
			: base( exception, errorSeverity ) { }

		public override string Message
		{
			get
			{
				return SR.GetParametersErrorMsg;
			}
		}
	}
}

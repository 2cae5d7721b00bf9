/*
 * General validation error carrying only a severity and an optional exception; Message returns the
 * same SR text whichever constructor was used.
 */
namespace Synetors.Reports
{
	#region Using Directives

	using System;
	using System.Runtime.Serialization;
	
	#endregion // Using Directives

	[DataContract]
	public class GeneralValidationEngineError : EngineError
	{
		public GeneralValidationEngineError( ErrorSeverity errorSeverity )
			: base( errorSeverity ) { }
		public GeneralValidationEngineError( Exception exception, ErrorSeverity errorSeverity )
			: base( exception, errorSeverity ) { }

		public override string Message
		{
			get
			{
				return SR.GeneralValidationErrorMsg;
			}
		}
	}
}

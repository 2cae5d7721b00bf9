/*
 * Error for a runtime data source failure, holding only a severity and an optional exception;
 * Message always returns the same SR text.
 */
namespace Synetors.Reports
{
	#region Using Directives

	using System;
	using System.Runtime.Serialization;
	
	#endregion // Using Directives

	[DataContract]
	public class RuntimeDataSourceEngineError : EngineError
	{
		public RuntimeDataSourceEngineError( ErrorSeverity errorSeverity )
			: base( errorSeverity ) { }
		public RuntimeDataSourceEngineError( Exception exception, ErrorSeverity errorSeverity )
			: base( exception, errorSeverity ) { }

		public override string Message
		{
			get
			{
				return SR.RuntimeDataSourceErrorMsg;
			}
		}
	}
}

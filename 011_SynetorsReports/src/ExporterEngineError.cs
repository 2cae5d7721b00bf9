/*
 * Exporter failure error with fixed SR text; the exception overload defaults the severity to
 * Fatal, and the plain overload requires it.
 */
namespace Synetors.Reports
{
	#region Using Directives

	using System;
	using System.Runtime.Serialization;
	
	#endregion // Using Directives

	[DataContract]
	public class ExporterEngineError : EngineError
	{
		public ExporterEngineError( ErrorSeverity errorSeverity )
			: base( errorSeverity ) { }
		public ExporterEngineError( Exception exception, ErrorSeverity errorSeverity = ErrorSeverity.Fatal )
			: base( exception, errorSeverity ) { }

		public override string Message
		{
			get
			{
				return SR.ExporterErrorMsg;
			}
		}
	}
}

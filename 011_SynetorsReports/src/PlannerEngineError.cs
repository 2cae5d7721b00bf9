/*
 * Planner failure error with constant SR text; the exception overload defaults to Fatal, and the
 * plain one needs a severity.
 */
namespace Synetors.Reports
{
	#region Using Directives

	using System;
	using System.Runtime.Serialization;
	
	#endregion // Using Directives

	[DataContract]
	public class PlannerEngineError : EngineError
	{
		public PlannerEngineError( ErrorSeverity errorSeverity )
			: base( errorSeverity ) { }
		public PlannerEngineError( Exception exception, ErrorSeverity errorSeverity = ErrorSeverity.Fatal )
			: base( exception, errorSeverity ) { }

		public override string Message
		{
			get
			{
				return SR.PlannerErrorMsg;
			}
		}
	}
}

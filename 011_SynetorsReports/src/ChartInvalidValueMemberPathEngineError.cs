/*
 * Chart error whose message names the offending item's type rather than its name, using the
 * ItemTypeString that LocalizableEngineError captured. The constructors are internal, so only this
 * assembly creates it.
 */
namespace Synetors.Reports
{
	#region Using Directives

	using System;
	using System.Runtime.Serialization;
	#endregion // Using Directives

	[DataContract]
	public class ChartInvalidValueMemberPathEngineError : LocalizableEngineError
	{
		#region Constructor
		/// <summary>
		/// Neither overload defaults the severity.
		/// </summary>
		internal ChartInvalidValueMemberPathEngineError( ReportItem reportItem, ErrorSeverity errorSeverity )
			: base( reportItem, errorSeverity ) { }

		internal ChartInvalidValueMemberPathEngineError( ReportItem reportItem, Exception exception, ErrorSeverity errorSeverity )
			: base( exception, reportItem, errorSeverity ) { }
		#endregion

		#region Public / Overrides

		#region Message

		public override string Message
		{
			get
			{
				return SR.ChartInvalidValueMemberPathErrorMsg( this.ItemTypeString );
			}
		}

		#endregion // Message

		#endregion // Public / Overrides
	}
}

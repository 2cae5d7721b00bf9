/*
 * Chart member path error tied to a report item; LocalizableEngineError captures the item's name
 * and runtime type, and Message puts the type string into SR text.
 */
namespace Synetors.Reports
{
	#region Using Directives

	using System;
	using System.Runtime.Serialization;
	#endregion // Using Directives

	[DataContract]
	public class ChartMemberPathEngineError : LocalizableEngineError
	{
		#region Constructor
		/// <summary>
		/// The internal constructors keep creation inside this assembly, and the severity has no
		/// default.
		/// </summary>
		internal ChartMemberPathEngineError( ReportItem reportItem, ErrorSeverity errorSeverity )
			: base( reportItem, errorSeverity ) { }

		internal ChartMemberPathEngineError( ReportItem reportItem, Exception exception, ErrorSeverity errorSeverity )
			: base( exception, reportItem, errorSeverity ) { }
		#endregion

		#region Public / Overrides

		#region Message

		public override string Message
		{
			get
			{
				return SR.ChartMemberPathErrorMsg( this.ItemTypeString );
			}
		}

		#endregion // Message

		#endregion // Public / Overrides
	}
}

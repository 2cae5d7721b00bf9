/*
 * Error for a report item during processing; unlike the other item errors, its message names the
 * item by ItemId instead of by its type string.
 */
namespace Synetors.Reports
{
	#region Using Directives

	using System;
	using System.Runtime.Serialization;
	#endregion // Using Directives

	[DataContract]
	public class ReportItemProcessorEngineError : LocalizableEngineError
	{

		#region Constructor
		/// <summary>
		/// Defaults to Fatal when no exception is passed.
		/// </summary>
		internal ReportItemProcessorEngineError( ReportItem reportItem, ErrorSeverity errorSeverity = ErrorSeverity.Fatal )
			: base( reportItem, errorSeverity ) { }

		internal ReportItemProcessorEngineError( ReportItem reportItem, Exception exception, ErrorSeverity errorSeverity )
			: base( exception, reportItem, errorSeverity ) { }
		#endregion // Constructor

		#region Public / Overrides

		#region Message

		public override string Message
		{
			get
			{
				return SR.ReportItemProcessorErrorMsg( this.ItemId );
			}
		}

		#endregion // Message

		#endregion // Public / Overrides
	}
}

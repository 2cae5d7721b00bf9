/*
 * Error tied to a report item with an empty data source; Message puts the item's runtime type
 * string, captured at construction by LocalizableEngineError, into SR text.
 */
namespace Synetors.Reports
{
	#region Using Directives

	using System;
	using System.Runtime.Serialization;
	#endregion // Using Directives

	[DataContract]
	public class EmptyDataSourceEngineError : LocalizableEngineError
	{
		#region Constructor
		/// <summary>
		/// Internal only, and the severity must always be passed.
		/// </summary>
		internal EmptyDataSourceEngineError( ReportItem reportItem, ErrorSeverity errorSeverity )
			: base( reportItem, errorSeverity ) { }

		internal EmptyDataSourceEngineError( ReportItem reportItem, Exception exception, ErrorSeverity errorSeverity )
			: base( exception, reportItem, errorSeverity ) { }
		#endregion

		#region Public / Overrides

		#region Message

		public override string Message
		{
			get
			{
				return SR.EmptyDataSourceErrorMsg( this.ItemTypeString );
			}
		}

		#endregion // Message

		#endregion // Public / Overrides
	}
}

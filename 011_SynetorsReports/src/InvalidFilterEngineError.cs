/*
 * Error for a filter expression that could not be applied to a report item; the expression is
 * stored after its guard and formatted into SR text together with the item's type string.
 */
namespace Synetors.Reports
{
	#region Using Directives

	using System;
	using System.Runtime.Serialization;
	#endregion // Using Directives

	[DataContract]
	public class InvalidFilterEngineError : LocalizableEngineError
	{

		#region Constructor
		/// <summary>
		/// Neither overload defaults the severity; the expression comes first, and the report item
		/// comes after the exception.
		/// </summary>
		internal InvalidFilterEngineError( string filterExpression, ReportItem reportItem, ErrorSeverity errorSeverity )
			: base( reportItem, errorSeverity )
		{
			DataContract.NotNull( filterExpression, "filterExpression" );

			this.FilterExpression = filterExpression;
		}

		internal InvalidFilterEngineError( string filterExpression, Exception exception, ReportItem reportItem, ErrorSeverity errorSeverity )
			: base( exception, reportItem, errorSeverity )
		{
			DataContract.NotNull( filterExpression, "filterExpression" );

			this.FilterExpression = filterExpression;
		}
		#endregion //Constructor


		#region Properties

		#region Public

		/// <summary>
		/// Kept as given, so Message shows the expression text unchanged.
		/// </summary>
		[DataMember( Name = "FilterExpression" )]
		public string FilterExpression { get; set; }

		#endregion // Public

		#endregion // Properties

		#region Public / Overrides

		#region Message

		public override string Message
		{
			get
			{
				return SR.InvalidFilterErrorMsg( this.FilterExpression, this.ItemTypeString );
			}
		}

		#endregion // Message

		#endregion // Public / Overrides
	}
}

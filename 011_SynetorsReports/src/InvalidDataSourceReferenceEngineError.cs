/*
 * Error for a report item that refers to a data source by a name that does not resolve. It stores
 * that name next to the item's name and type, and Message combines the name with the item's type
 * string.
 */
namespace Synetors.Reports
{
	#region Using Directives

	using System;
	using System.Runtime.Serialization;
	#endregion // Using Directives

	[DataContract]
	public class InvalidDataSourceReferenceEngineError : LocalizableEngineError
	{

		#region Constructor
		/// <summary>
		/// Only this overload defaults to Fatal; the exception overload takes the exception first.
		/// </summary>
		internal InvalidDataSourceReferenceEngineError( ReportItem reportItem, string dataSourceName, ErrorSeverity errorSeverity = ErrorSeverity.Fatal )
			: base( reportItem, errorSeverity )
		{
			DataContract.NotNull( dataSourceName, "dataSourceName" );

			this.DataSourceName = dataSourceName;
		}


		internal InvalidDataSourceReferenceEngineError( Exception exception, ReportItem reportItem, string dataSourceName, ErrorSeverity errorSeverity )
			: base( exception, reportItem, errorSeverity )
		{
			DataContract.NotNull( dataSourceName, "dataSourceName" );

			this.DataSourceName = dataSourceName;
		}
		#endregion  //Constructor

		#region Properties

		#region Public

		/// <summary>
		/// DataMember has no Name, so this serializes under the property name.
		/// </summary>
		[DataMember]
		public string DataSourceName { get; set; }

		#endregion // Public

		#endregion // Properties

		#region Public / Overrides

		#region Message

		public override string Message
		{
			get
			{
				return SR.InvalidDataSourceReferenceErrorMsg( DataSourceName, ItemTypeString );
			}
		}

		#endregion // Message

		#endregion // Public / Overrides
	}
}

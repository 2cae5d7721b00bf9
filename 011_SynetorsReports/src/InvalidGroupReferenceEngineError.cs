/*
 * Error for a report item that refers to a group by name; the name is stored after its guard, and
 * Message formats the item's type string first and the group name second.
 */
namespace Synetors.Reports
{
	#region Using Directives

	using System;
	using System.Runtime.Serialization;
	#endregion // Using Directives

	[DataContract]
	public class InvalidGroupReferenceEngineError : LocalizableEngineError
	{
		#region Constructor
		/// <summary>
		/// Defaults to Fatal when no exception is passed; the exception overload requires a
		/// severity.
		/// </summary>
		internal InvalidGroupReferenceEngineError( string groupName, ReportItem reportItem, ErrorSeverity errorSeverity = ErrorSeverity.Fatal )
			: base( reportItem, errorSeverity )
		{
			DataContract.NotNull( groupName, "groupName" );

			this.GroupName = groupName;
		}

		internal InvalidGroupReferenceEngineError( string groupName, Exception exception, ReportItem reportItem, ErrorSeverity errorSeverity )
			: base( exception, reportItem, errorSeverity )
		{
			DataContract.NotNull( groupName, "groupName" );

			this.GroupName = groupName;
		}
		#endregion //Constructor

		#region Properties

		#region Public

		/// <summary>
		/// Serialized as "GroupName" alongside ItemId and ItemTypeString from the base class.
		/// </summary>
		[DataMember( Name = "GroupName" )]
		public string GroupName { get; set; }

		#endregion // Public

		#endregion // Properties

		#region Public / Overrides

		#region Message

		public override string Message
		{
			get
			{
				return SR.InvalidGroupReferenceErrorMsg( this.ItemTypeString, this.GroupName );
			}
		}

		#endregion // Message

		#endregion // Public / Overrides
	}
}

/*
 * Base for errors tied to a report item. The constructors copy the item's Name into ItemId and its
 * runtime type's full name into ItemTypeString, so the error keeps only these two strings and both
 * survive serialization.
 */
namespace Synetors.Reports
{
	#region Using Directives

	using System;
	using System.Runtime.Serialization;
	#endregion // Using Directives

	[DataContract]
	public abstract class LocalizableEngineError : EngineError
	{
		#region Constructor
		internal LocalizableEngineError( ReportItem reportItem, ErrorSeverity errorSeverity )
			: base( errorSeverity )
		{
			DataContract.NotNull( reportItem, "reportItem" );

			this.ItemId = reportItem.Name;
			// GetType gives the runtime type, so an item of a derived class records that derived
			// type's name.
			this.ItemTypeString = reportItem.GetType().ToString();
		}

		internal LocalizableEngineError( Exception exception, ReportItem reportItem, ErrorSeverity errorSeverity )
			: base( exception, errorSeverity )
		{
			DataContract.NotNull( exception, "exception" );
			DataContract.NotNull( reportItem, "reportItem" );

			this.ItemId = reportItem.Name;
			this.ItemTypeString = reportItem.GetType().ToString();
		}

		protected LocalizableEngineError() { }
		#endregion

		[DataMember( Name = "ItemId" )]
		public string ItemId { get; set; }

		[DataMember( Name = "ItemTypeString" )]
		public string ItemTypeString { get; set; }

		public override string Message
		{
			get
			{
				return string.Empty;
			}
		}
	}
}

/*
 * Storage error whose message text is fixed at construction, either given directly or taken from
 * the exception's Message, rather than coming from SR.
 */
namespace Synetors.Reports
{
	#region Using Directives

	using System;
	using System.Runtime.Serialization;

	#endregion // Using Directives

	[DataContract]
	public class ReportStorageEngineError : EngineError
	{
		#region Private fields

		/// <summary>
		/// A data member, so the message text is part of the serialized form.
		/// </summary>
		[DataMember( Name = "Message" )]
		readonly string _message;

		#endregion // Private fields

		#region Constructors

		public ReportStorageEngineError( Exception exception, ErrorSeverity errorSeverity )
			: base( exception, errorSeverity )
		{
			// The text is copied now, so Message survives serialization even though the exception
			// itself does not.
			this._message = exception == null ? string.Empty : exception.Message;
		}

		/// <summary>
		/// No exception is kept here, so Detail is empty unless child errors are added.
		/// </summary>
		public ReportStorageEngineError( string message, ErrorSeverity errorSeverity )
			: base( errorSeverity )
		{
			this._message = message;
		}

		#endregion // Constructors

		#region Public / Overrides

		#region Message

		public override string Message
		{
			get
			{
				return this._message; 
			}
		}

		#endregion // Message

		#endregion // Public / Overrides
	}
}

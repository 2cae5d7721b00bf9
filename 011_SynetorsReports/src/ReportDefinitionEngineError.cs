/*
 * Base error for report definition problems; its own constructors leave ReportUri null for
 * subclasses to set, and its Message is generic SR text that ignores the URI.
 */
namespace Synetors.Reports
{
	#region Using Directives

	using System;
	using System.Runtime.Serialization;

	#endregion // Using Directives

	[DataContract]
	public class ReportDefinitionEngineError : EngineError
	{
		public ReportDefinitionEngineError( ErrorSeverity errorSeverity )
			: base( errorSeverity ) { }
		public ReportDefinitionEngineError( Exception exception, ErrorSeverity errorSeverity )
			: base( exception, errorSeverity ) { }

		#region Properties

		#region Public

		/// <summary>
		/// DataMember has no Name, so this serializes under the property name.
		/// </summary>
		[DataMember]
		public Uri ReportUri { get; set; }

		#endregion // Public

		#endregion // Properties

		#region Base class overrides

		#region Public / Overrides

		#region Message

		public override string Message
		{
			get
			{
				return SR.ReportDefinitionErrorMsg;
			}
		}

		#endregion // Message

		#endregion // Public / Overrides

		#endregion // Base class overrides
	}
}

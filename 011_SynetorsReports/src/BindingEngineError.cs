/*
 * Records a binding failure for a report item. The constructors store the binding text and pass
 * the item and severity to LocalizableEngineError, which captures the item's name and type.
 * Message is fixed SR text and does not include the binding.
 */
namespace Synetors.Reports
{
	#region Using Directives

	using System;
	using System.Runtime.Serialization;

	#endregion // Using Directives

	[DataContract]
	internal class BindingEngineError : LocalizableEngineError
	{
		#region Constructor

		public BindingEngineError( string binding, ReportItem reportItem, ErrorSeverity errorSeverity )
			: base( reportItem, errorSeverity )
		{
			DataContract.NotNull( binding, "binding" );

			this.Binding = binding;
		}
		public BindingEngineError( string binding, ReportItem reportItem, Exception exception, ErrorSeverity errorSeverity )
			: base( exception, reportItem, errorSeverity )
		{
			DataContract.NotNull( binding, "binding" );

			this.Binding = binding;
		}
		#endregion //Constructor

		#region Properties

		#region Public

		[DataMember( Name = "Binding" )]
		public string Binding { get; set; }

		#endregion // Public

		#endregion // Properties

		#region Base class overrides

		#region public
		/// <summary>
		/// Returns only Message, so the binding and the item details must be read from their own
		/// properties.
		/// </summary>
		public override string ToString()
		{
			return this.Message;
		}
		#endregion // public


		#region Public / Overrides

		#region Message

		public override string Message
		{
			get
			{
				return SR.BindingErrorMsg;
			}
		}

		#endregion // Message

		#endregion // Public / Overrides

		#endregion // Base class overrides
	}
}

/*
 * Error about the value of a named report parameter, whose name Message formats into SR text. The
 * constructors store the name without an argument guard, so it may be null.
 */
namespace Synetors.Reports
{
	#region Using Directives

	using System;
	using System.Runtime.Serialization;
	
	#endregion // Using Directives

	[DataContract]
	public class ParameterValueEngineError : EngineError
	{
		public ParameterValueEngineError( string parameterName, ErrorSeverity errorSeverity )
			: base( errorSeverity )
		{
			this.ParameterName = parameterName;
		}

		public ParameterValueEngineError( string parameterName, Exception exception, ErrorSeverity errorSeverity )
			: base( exception, errorSeverity )
		{
			this.ParameterName = parameterName;
		}

		#region Properties

		#region Public

		/// <summary>
		/// DataMember has no Name, so this serializes under the property name.
		/// </summary>
		[DataMember]
		public string ParameterName { get; set; }

		#endregion // Public

		#endregion // Properties

		#region Base class overrides

		#region Public / Overrides

		#region Message

		public override string Message
		{
			get
			{
				return SR.ParameterValueErrorMsg( this.ParameterName );
			}
		}

		#endregion // Message

		#endregion // Public / Overrides

		#endregion // Base class overrides
	}
}

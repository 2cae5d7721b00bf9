/*
 * Immutable record of one failed parameter check: the parameter's name, the label shown to the
 * user, and the message. Each argument passes through NotNull before it is stored, and the private
 * setters leave the values fixed after construction.
 */
using Synetors.Reports;

namespace Synetors.Controls.Reports.Primitives
{
	internal sealed class ParameterValidationError
	{
		internal ParameterValidationError( string parameterName, string parameterDisplayName, string validationError )
		{
			parameterName.NotNull( "parameterName" );
			parameterDisplayName.NotNull( "parameterDisplayName" );
			validationError.NotNull( "validationError" );

			this.ParameterName = parameterName;
			this.ParameterDisplayName = parameterDisplayName;
			this.ValidationError = validationError;
		}

		public string ParameterName
		{
			get; 
			private set;
		}

		public string ParameterDisplayName
		{
			get; 
			private set;
		}

		public string ValidationError
		{
			get;
			private set;
		}
	}
}

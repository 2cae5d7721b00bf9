/*
 * Event data that hands Submit handlers the validation errors. The sequence is kept as given, so
 * ReportParametersViewModel passes the live Values view of its error dictionary.
 */
using System;
using System.Collections.Generic;

namespace Synetors.Controls.Reports.Primitives
{
	internal sealed class ParametersValidationEventArgs : EventArgs
	{
		private readonly IEnumerable<ParameterValidationError> _validationErrors;

		internal ParametersValidationEventArgs(IEnumerable<ParameterValidationError> validationErrors)
		{
			this._validationErrors = validationErrors;
		}

		public IEnumerable<ParameterValidationError> ValidationErrors
		{
			get { return this._validationErrors; }
		}
	}
}

/*
 * Collects engine errors in the order they are added and reports whether any of them is fatal.
 * Nothing is removed or deduplicated, so adding the same error twice lists it twice.
 */
namespace Synetors.Reports.Engine
{
	#region Using Directives

	using System.Collections.Generic;
	using System.Linq;

	#endregion // Using Directives

	internal class ErrorManager : IErrorManager
	{
		#region Private fields

		private readonly IList<EngineError> _loggedErrors = new List<EngineError>();

		#endregion // Private fields

		public void AddError( EngineError engineError )
		{
			this._loggedErrors.Add( engineError );
		}

		#region IErrorManager members

		public IEnumerable<EngineError> Errors
		{
			get
			{
				// Returns the list itself, so errors added later appear in it too.
				return this._loggedErrors;
			}
		}

		public bool ContainsFatalErrors
		{
			get
			{
				// An empty log yields false.
				return this._loggedErrors.Any( x => x.ErrorSeverity == ErrorSeverity.Fatal );
			}
		}

		#endregion // IErrorManager members
	}
}

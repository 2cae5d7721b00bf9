/*
 * Holds a report error's message, fatal flag and optional exception data, and joins them into one
 * detail text on first request. Each of the three internal constructors fills a different subset:
 * a message with a chosen fatal flag, any exception (always fatal), or a BaseException whose
 * engine errors and own detail text are also kept. All properties are set only in the
 * constructors, so the text that Detail builds once through BuildDetail and caches stays in step
 * with them.
 */
namespace Synetors.Controls.Reports
{
    using Synetors.Reports;
	using Synetors.Reports.Engine;
	using System;
	using System.Collections.Generic;
	using Synetors.Reports.Client.Services.Report;
	using System.Linq;

	/// <summary>
    /// Describes an error that occurred while working with a report.
    /// </summary>
	public sealed class ErrorState
	{
		/// <summary>
		/// Marks that Detail has been built, so even a null or empty result is cached and
		/// BuildDetail runs at most once.
		/// </summary>
		private bool _detailInitialized;
		private string _detail;

		#region Constructors / Initializer

		internal ErrorState( string message, bool isFatal )
		{
			this.Message = message;
			this.IsFatal = isFatal;
			// Empty, not null, so BuildDetail appends nothing after its closing pair of line
			// breaks.
			this.ExceptionDetail = string.Empty;
		}

		internal ErrorState( Exception exception )
		{
			this.Message = exception.Message;
			this.IsFatal = true;
			this.Exception = exception;
			this.ExceptionDetail = string.Empty;
		}

		internal ErrorState( BaseException exception )
		{
			this.Message = exception.Message;
			this.IsFatal = true;
			// Only this constructor sets Errors; the other two leave it null, which BuildDetail
			// skips.
			this.Errors = exception.Errors;
			this.Exception = exception;
			this.ExceptionDetail = exception.Detail;
		}

		#endregion Constructors / Initializer

		#region Properties

		#region Interface Properties (public)

		public bool IsFatal { get; private set; }

		public string Message { get; private set; }

		public string Detail
		{
			get
			{
				if ( ! this._detailInitialized )
				{
					this._detail = this.BuildDetail();
					this._detailInitialized = true;
				}
				return this._detail;
			}
		}

		public bool HasDetail
		{
			get
			{
				return ! string.IsNullOrEmpty(this.Detail);
			}
		}

		public IEnumerable<EngineError> Errors { get; private set; }

		public Exception Exception { get; private set; }

		public String ExceptionDetail { get; private set; }

		#endregion Interface Properties (public)

		#endregion Properties

		#region Methods

		#region Private Instance Methods

		private String BuildDetail()
		{
			string detail = string.Empty;
			if ( this.Exception != null )
				detail = this.Exception.ToString();

			if ( this.Errors != null )
			{
				// Each engine error's detail goes on its own line after the exception text; with
				// no exception the text starts with a line break.
				detail = this.Errors.Aggregate( detail, ( current, e ) => current +
																				  Environment.NewLine + e.Detail );
			}
		    // Example: an exception plus two errors gives exception text, newline, first detail,
		    // newline, second detail, two newlines, then ExceptionDetail.
		    return detail + Environment.NewLine + Environment.NewLine + this.ExceptionDetail;
		}
		#endregion Private Instance Methods

		#endregion Methods
	}
}

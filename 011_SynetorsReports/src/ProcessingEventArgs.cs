/*
 * Event data for the stages of report processing (started, progress, completed and canceled), all
 * built on an abstract base that records whether the run is a repagination. The base and the
 * canceled and started types expose only private setters. PagesProcessed and TotalPages have
 * public setters, so a handler can change them after the event is raised.
 */
#region Using directives

using System;

#endregion // Using directives

namespace Synetors.Reports
{
	public abstract class ProcessingEventArgs : EventArgs
	{
		internal ProcessingEventArgs(bool isRepaginating)
		{
			this.IsRepaginating = isRepaginating;
		}

		public bool IsRepaginating { get; private set; }
	}

	public sealed class ProcessingCanceledEventArgs : ProcessingEventArgs
	{
		internal ProcessingCanceledEventArgs(bool isRepaginating, Exception error)
			: base(isRepaginating)
		{
			this.Error = error;
		}

		/// <summary>
		/// Holds whatever the raiser passed, which may be null; the constructor does not check it.
		/// </summary>
		public Exception Error { get; private set; }
	}
}

namespace Synetors.Reports
{
	public sealed class ProcessingStartedEventArgs : ProcessingEventArgs
	{
		internal ProcessingStartedEventArgs(bool isRepaginating)
			: base(isRepaginating)
		{
		}
	}
}

namespace Synetors.Reports
{
	public sealed class ProcessingProgressEventArgs : ProcessingEventArgs
	{
		internal ProcessingProgressEventArgs(bool isRepaginating, int pagesProcessed)
			: base(isRepaginating)
		{
			this.PagesProcessed = pagesProcessed;
		}

		public int PagesProcessed
		{
			get;
			set;
		}
	}
}

namespace Synetors.Reports
{
	public sealed class ProcessingCompletedEventArgs : ProcessingEventArgs
	{
		internal ProcessingCompletedEventArgs(bool isRepaginating, int totalPages)
			: base(isRepaginating)
		{
			this.TotalPages = totalPages;
		}

		public int TotalPages
		{
			get;
			set;
		}
	}
}

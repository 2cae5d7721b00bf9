/*
 * Carries a download's outcome: the report and any exception, both set only by the constructor and
 * read-only afterwards.
 */
using System;

namespace Synetors.Reports.Engine
{
	internal class ReportDownloadCompletedEventArgs : EventArgs
	{
		public ReportDownloadCompletedEventArgs(Synetors.Reports.Report report, Exception error)
		{
			this.Report = report;
			this.Error = error;
		}

		public Synetors.Reports.Report Report { get; private set; }
		public Exception Error { get; private set; }
	}
}

using System;

namespace Synetors.Reports.Engine
{
    /// <summary>
    /// Tells that a stage of the processing started or ended, with the error that ended it, if any.
    /// </summary>
    public class ReportProcessorEventArgs : EventArgs
    {
        public ReportProcessorEventArgs(Exception error)
        {
            this.Error = error;
        }

        public Exception Error { get; private set; }
    }
}

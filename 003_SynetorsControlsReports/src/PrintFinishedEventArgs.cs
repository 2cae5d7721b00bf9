namespace Synetors.Controls.Reports
{
	using System;

    /// <summary>
    /// Arguments for events raised when the print operation of a <see cref="ReportViewer"/> finishes.
    /// </summary>
    public class PrintFinishedEventArgs : EventArgs
    {
        /// <summary>
        /// Built for a failed print; Canceled stays false.
        /// </summary>
        internal PrintFinishedEventArgs(Exception error)
        {
            this.Error = error;
        }

        /// <summary>
        /// Built for a print that ended without an error; Error stays null.
        /// </summary>
        internal PrintFinishedEventArgs(bool canceled)
        {
            this.Canceled = canceled;
        }

        /// <summary>
        /// Gets the error ocurred.
        /// </summary>
        public Exception Error { get; private set; }

        /// <summary>
        /// Gets a flag indicating if the print operation was canceled.
        /// </summary>
        public bool Canceled { get; private set; }
    }
}

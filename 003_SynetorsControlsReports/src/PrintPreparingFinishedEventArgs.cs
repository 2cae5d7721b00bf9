using System;

namespace Synetors.Controls.Reports
{
    /// <summary>
    /// Provides data for the <see cref="XamReportViewer.PrintPreparingFinished"/> event.
    /// </summary>	
    public class PrintPreparingFinishedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PrintPreparingFinishedEventArgs" /> class.
        /// </summary>
        /// <param name="error">The error.</param>
        internal PrintPreparingFinishedEventArgs(Exception error)
        {
            // Only the error is set here, so Canceled stays false; a failed preparation never also
            // reports cancellation.
            Error = error;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PrintPreparingFinishedEventArgs" /> class.
        /// </summary>
        /// <param name="canceled">if set to <c>true</c> [canceled].</param>		
        internal PrintPreparingFinishedEventArgs(bool canceled)
        {
            // Only the cancel flag is set, so Error stays null whether canceled is true or false.
            Canceled = canceled;
        }

        /// <summary>
        /// Gets the error occurred during preparing.
        /// </summary>		
        /// <value>The error.</value>		
        public Exception Error
        {
            // Null unless the error constructor was used with a non-null exception.
            get;
            private set;
        }

        /// <summary>
        /// Gets a value indicating whether preparing was canceled.
        /// </summary>
        /// <value><c>true</c> if canceled; otherwise, <c>false</c>.</value>		
        public bool Canceled
        {
            // Both setters are private, so handlers cannot change the outcome they receive.
            get;
            private set;
        }
    }
}

namespace Synetors.Controls.Reports
{
    using System;

    /// <summary>
    /// An exception used for the ReportViewer.
    /// </summary>
    public sealed class ReportViewerException : System.Exception
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportViewerException"/> class. 
        /// </summary>
        public ReportViewerException()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportViewerException"/> class.
        /// </summary>
        /// <param name="message">The string message.</param>
        public ReportViewerException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportViewerException"/> class.
        /// </summary>
        /// <param name="message">The string message.</param>
        /// <param name="exception">The exception.</param>
        public ReportViewerException(string message, Exception exception)
            : base(message, exception)
        {
        }

        #endregion 
    }
}

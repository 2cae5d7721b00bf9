namespace Synetors.Controls.Reports
{
    using System;

    /// <summary>
    /// Represents the exception generated when a report cannot be created by the
    /// WCF report server.
    /// </summary>
    public sealed class ReportServerException : Synetors.Reports.Engine.EngineException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReportServerException"/> class
        /// </summary>
        public ReportServerException()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportServerException"/> class with 
        /// the specified error message
        /// </summary>
        /// <param name="message"></param>
        public ReportServerException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportServerException"/> class with 
        /// the specified error message and exception
        /// </summary>
        /// <param name="message"></param>
        /// <param name="exception"></param>
        public ReportServerException(string message, Exception exception)
            : base(message, exception)
        {
        }
    }
}

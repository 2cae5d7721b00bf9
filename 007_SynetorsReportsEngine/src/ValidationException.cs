using System;

namespace Synetors.Reports.Engine
{
    /// <summary>
    /// The exception that is thrown when there is a validation error during 
    /// validation of the report in IReportEngine.
    /// </summary>
    public class ValidationException : InternalEngineException
    {
        /// <summary>
        /// Initializes a new instance of the ValidationException class.
        /// </summary>
        public ValidationException() { }

        /// <summary>
        /// Creates a new ValidationException with the given error message.
        /// </summary>
        /// <param name="message">A message that describes the error.</param>
        public ValidationException(string message) : base(message) { }

        /// <summary>
        /// Creates a new ValidationException with the given error message and exception.
        /// </summary>
        /// <param name="message">The error message.</param>
        /// <param name="exception">The exception that caused the current one.</param>
        public ValidationException(string message, Exception exception) : base(message, exception) { }
    }
}

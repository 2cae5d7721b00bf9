namespace Synetors.Reports.Client.Services.Report
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// An exception of the reporting services that carries engine errors and a detail text, which
    /// the viewer shows in its error state.
    /// </summary>
    public abstract class BaseException : Exception
    {
        protected BaseException()
        {
        }

        protected BaseException(string message)
            : base(message)
        {
        }

        protected BaseException(string message, Exception exception)
            : base(message, exception)
        {
        }

        public abstract IEnumerable<EngineError> Errors { get; }

        public abstract string Detail { get; set; }
    }
}

using System;

namespace Synetors.Reports.Engine
{
    /// <summary>
    /// Defines the result and error callbacks of an asynchronous report processor action.
    /// </summary>
    public interface IAsyncReportProcessorAction<T>
    {
        Action<T> Result
        {
            get;
            set;
        }

        /// <summary>
        /// Exceptions reach the caller through this callback rather than being thrown across the
        /// asynchronous boundary.
        /// </summary>
        Action<Exception> AsyncError
        {
            get;
            set;
        }
    }
}

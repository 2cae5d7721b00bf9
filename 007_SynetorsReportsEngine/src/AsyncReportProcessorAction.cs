using System;

namespace Synetors.Reports.Engine
{
    /// <summary>
    /// The result and error callbacks of a processor call, given as delegates.
    /// </summary>
    public class AsyncReportProcessorAction<T> : IAsyncReportProcessorAction<T>
    {
        public Action<T> Result { get; set; }

        public Action<Exception> AsyncError { get; set; }
    }
}

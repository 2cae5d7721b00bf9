using System;

namespace Synetors.Controls.Reports
{
    /// <summary>
    /// Classes that want to deal with exceptions should implement this interface.
    /// </summary>
    internal interface IErrorNotifier
    {
        /// <summary>
        /// Checks if an error occurred and displays the error if appropriate
        /// </summary>
        /// <param name="ex">The exception that occurred.</param>
        bool CheckIfErrorOccurred(Exception ex);
        /// <summary>
        /// The overload with stopProcessing lets a caller decide whether the error also halts the
        /// running work.
        /// </summary>
        bool CheckIfErrorOccurred(Exception ex, bool stopProcessing);
    }
}

namespace Synetors.Controls.Reports
{
    using System;
    using Synetors.Reports;

    /// <summary>
    /// The checks and the UI-thread call of the reporting core in the extension form that the
    /// viewer calls them in.
    /// </summary>
    internal static class ContractExtensions
    {
        public static void NotNull(this object value, string parameterName)
        {
            DataContract.NotNull(value, parameterName);
        }

        public static void DoInUiThread(this Action action, Func<Exception, Exception> exceptionBuilder)
        {
            UiThreadHelper.DoInUiThread(action, exceptionBuilder);
        }
    }
}

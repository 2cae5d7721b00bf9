/*
 * Receives notice, with its event data, that a report export has completed.
 */
using Synetors.Reports;

namespace Synetors.Controls.Reports
{
    internal interface IExportCompletedNotifier
    {
        void NotifyExportCompleted(ExportCompletedEventArgs exportCompletedEventArgs);
    }
}

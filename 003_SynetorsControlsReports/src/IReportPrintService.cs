/*
 * Declares a print service that opens a print dialog with given page settings and can be
 * cancelled. It reports progress through events for the dialog opening and closing, preparation
 * starting and finishing, ready pages, and printing start and finish.
 */
using System;
using Synetors.Reports.Client;

namespace Synetors.Controls.Reports
{
    internal interface IReportPrintService
    {
        void PrintWithDialog(PageSettingsData pageSettingsData);
        void Cancel();

        event EventHandler<PrintServiceStartedEventArgs> PrintStarted;
        event EventHandler<PrintServiceFinishedEventArgs> PrintFinished;
        event EventHandler<PrintServicePageReadyEventArgs> PageReady;

        event EventHandler<PrintServicePreparingStartedEventArgs> PreparingStarted;
        event EventHandler<PrintServicePreparingFinishedEventArgs> PreparingFinished;
        event EventHandler<EventArgs> PrintDialogOpened;
        event EventHandler<PrintServicePrintDialogClosedEventArgs> PrintDialogClosed;
    }
}

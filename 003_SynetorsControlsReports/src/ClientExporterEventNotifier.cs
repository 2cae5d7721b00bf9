/*
 * Adapts the report engine's export, error and progress notification interfaces onto a
 * ClientExporter by forwarding each call to the matching exporter member. Completion, error checks
 * and progress are passed through unchanged, while warnings are dropped. The notifier keeps no
 * state of its own beyond the exporter reference given at construction.
 */
using System;
using Synetors.Reports;
using Synetors.Reports.Engine;

namespace Synetors.Controls.Reports
{
    internal class ClientExporterEventNotifier : IExportCompletedNotifier, IErrorNotifier, IReportExporterEventsNotifier
    {
        private readonly ClientExporter _exporter;

        internal ClientExporterEventNotifier(ClientExporter exporter)
        {
            _exporter = exporter;
        }

        #region IExportCompletedNotifier Members

        public void NotifyExportCompleted(ExportCompletedEventArgs exportCompletedEventArgs)
        {
            _exporter.ExportCompletedInternal(exportCompletedEventArgs);
        }

        #endregion

        #region IErrorNotifier Members

        /// <summary>
        /// The one-argument overload forwards with stopProcessing set to true.
        /// </summary>
        public bool CheckIfErrorOccurred(Exception ex)
        {
            return CheckIfErrorOccurred(ex, true);
        }

        #endregion

        #region IErrorNotifier Members

        public bool CheckIfErrorOccurred(Exception ex, bool stopProcessing)
        {
            return _exporter.CheckIfErrorOccurred(ex, stopProcessing);
        }

        #endregion

        #region IReportExporterEventsNotifier Members

        /// <summary>
        /// isSaving is passed through unchanged along with both element counts.
        /// </summary>
        public void NotifyExportProgress(int elementsProcessed, int totalElements, bool isSaving)
        {
            _exporter.NotifyExportProgress(elementsProcessed, totalElements, isSaving);
        }

        public void NotifyExportWarning(Exception warning)
        {
            //not used
        }

        #endregion
    }
}

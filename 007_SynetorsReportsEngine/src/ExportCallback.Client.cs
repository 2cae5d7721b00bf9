/*
 * Carries the completion callback for an export and forwards progress and warning notifications to
 * an optional inner notifier. The callback is required and checked in the constructor, while the
 * notifier may be null. With no notifier, both notification methods do nothing.
 */
using System;
using System.IO;

namespace Synetors.Reports.Engine
{
    internal class ExportCallback : IReportExporterEventsNotifier
    {
        internal ExportCallback(IReportExporterEventsNotifier notifier, IAsyncReportProcessorAction<Stream> callback)
        {
            DataContract.NotNull(callback, "callback");
            this.Notifier = notifier;
            this.CompletedCallback = callback;
        }

        /// <summary>
        /// Set once in the constructor; never null.
        /// </summary>
        internal IAsyncReportProcessorAction<Stream> CompletedCallback { get; private set; }

        internal IReportExporterEventsNotifier Notifier { get; private set; }

        #region IReportExporterEventsNotifier Members

        public void NotifyExportProgress(int elementsProcessed, int totalElements, bool isSaving)
        {
            if (this.Notifier != null)
            {
                this.Notifier.NotifyExportProgress(elementsProcessed, totalElements, isSaving);
            }
        }

        public void NotifyExportWarning(Exception warning)
        {
            if (this.Notifier != null)
            {
                this.Notifier.NotifyExportWarning(warning);
            }
        }

        #endregion
    }
}

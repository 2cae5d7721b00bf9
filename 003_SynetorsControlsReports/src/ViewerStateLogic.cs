/*
 * Coordinates report export and page-setting extraction for a viewer around a processing session
 * that is assigned from outside. Export requires a finished session, builds a bitmap rendering
 * service and hands it, with the target stream, to the session's exporter. Asynchronous
 * completion, asynchronous error and synchronous failure are all reported through the
 * export-completed notifier, and each of these paths disposes the rendering service through
 * ReleaseResources. CreatePageSettingsData converts the session's page settings into pixel values.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Synetors.Reports;
using Synetors.Reports.Client;
using Synetors.Reports.Controls;
using Synetors.Reports.Drawing;
using Synetors.Reports.Engine;
using Synetors.Reports.FormatHandlers;

namespace Synetors.Controls.Reports
{
	/// <summary>
    /// Handles the state of the viewer logic
	/// </summary>
	internal class ViewerStateLogic
	{
        #region Members

        /// <summary>
        /// Supplied by the constructor and used only by Export: the error notifier for
        /// rendering-service creation failures, and the events notifier handed to each
        /// ExportCallback.
        /// </summary>
        private readonly IExportCompletedNotifier _exportCompletedNotifier;
        private readonly IErrorNotifier _errorNotifier;
        private readonly IReportExporterEventsNotifier _exporterEventsNotifier;

        #endregion //Members


        #region Properties

        #region Internal

        /// <summary>
        /// Must be set before Export is called. While it is null, Export throws and
        /// CreatePageSettingsData returns null.
        /// </summary>
        internal IProcessingSessionStateMachine ProcessingSession { get; set; }

        #endregion //Internal

        #endregion //Properties


        #region Constructor

        internal ViewerStateLogic(IExportCompletedNotifier exportCompletedNotifier, IErrorNotifier errorNotifier, IReportExporterEventsNotifier exporterEventsNotifier)
        {
            _exportCompletedNotifier = exportCompletedNotifier;
            _errorNotifier = errorNotifier;
            _exporterEventsNotifier = exporterEventsNotifier;
        } 

        #endregion //Constructor


        #region Methods

        #region Internal

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "The ReleaseResources method call does this")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Required for proper error event notification")]
        internal IReportExporter Export(Stream targetStream, string renderingFormat, IViewboxFactory viewboxFactory, IEnumerable<EmbeddedFont> embeddedFonts, int totalPages)
        {
            // Precondition: the session must exist and have ended processing before an export can
            // begin.
            if (false == this.HasProcessingSession() || 
                false == this.ProcessingSession.HasEndedProcessing())
            {
                throw new ReportViewerException(SR.ReportHasNotFinishedLoadingErrorMsg);
            }
                
            IBitmapRenderingService bitmapRenderingService = null;
            try
            {
                bitmapRenderingService = new BitmapRenderingService(viewboxFactory);
            }
            catch (Exception creationException)
            {
                // Creation failed, so bitmapRenderingService is still null here. ReleaseResources
                // does nothing for null, and the caller receives null instead of an exporter.
                _errorNotifier.CheckIfErrorOccurred(creationException, false);
                ReleaseResources(bitmapRenderingService);
                return null;
            }

            var reportExporter = this.ProcessingSession.GetReportExporter();
            // The XPS check ignores case, so "xps" is upper-cased to "XPS" and rejected. A null or
            // whitespace format passes this check and goes on to the exporter. A missing exporter
            // is rejected in the same way.
            if ((String.IsNullOrWhiteSpace(renderingFormat) == false && renderingFormat.ToUpperInvariant().Equals("XPS")) || reportExporter == null)
            {
                throw new ReportViewerException(SR.ExportNotAvailableErrorMsg);
            }

            try
            {
                var asyncReportProcessorAction = new AsyncReportProcessorAction<Stream>();

                // Success callback: it receives the stream the exporter produced, which is
                // reported instead of targetStream. It disposes the rendering service before
                // notifying.
                asyncReportProcessorAction.Result = (stream) =>
                {
                    ReleaseResources(bitmapRenderingService);
                    _exportCompletedNotifier.NotifyExportCompleted(new ExportCompletedEventArgs { Stream = stream, Format = renderingFormat });
                };

                // Error callback: it reports the original targetStream together with the error. If
                // releasing or notifying throws a ReportViewerException, the notification is sent
                // again carrying that exception instead. Exceptions of any other type escape the
                // callback.
                asyncReportProcessorAction.AsyncError = (ex) =>
                {
                    try
                    {
                        ReleaseResources(bitmapRenderingService);
                        _exportCompletedNotifier.NotifyExportCompleted(new ExportCompletedEventArgs { Stream = targetStream, Format = renderingFormat, Error = ex });
                    }
                    catch (ReportViewerException reportViewerException)
                    {
                        _exportCompletedNotifier.NotifyExportCompleted(new ExportCompletedEventArgs { Stream = targetStream, Format = renderingFormat, Error = reportViewerException });
                    }
                };

                ExportCallback callback = new ExportCallback(_exporterEventsNotifier, asyncReportProcessorAction);
            
                // The exporter returned by the session's exporter is what the caller receives, so
                // the caller holds the object that is running this export.
                reportExporter = reportExporter.Export(bitmapRenderingService, targetStream, renderingFormat, callback, embeddedFonts, totalPages);
                return reportExporter;
            }
            catch (Exception ex)
            {
                // A synchronous failure is reported as a completed export carrying the error; the
                // service is then released and the method falls through to return null.
                _exportCompletedNotifier.NotifyExportCompleted(new ExportCompletedEventArgs { Stream = targetStream, Format = renderingFormat, Error = ex });
                ReleaseResources(bitmapRenderingService);
            }

            return null;
        }

        internal bool HasProcessingSession()
        {
            return (this.ProcessingSession != null);
        }

        internal PageSettingsData CreatePageSettingsData()
        {
            if (false == this.HasProcessingSession())
            {
                return null;
            }
            
            var pageSettings = this.ProcessingSession.GetPageSettings();
            if (pageSettings == null)
            {
                return null;
            }

            // When Margin is null, all four margins become 0 and IsMirrored is false. PaperSize is
            // read without a null check. Every margin unit is set to Pixel because every value
            // comes from InPixels.
            bool hasMarginSettings = (pageSettings.Margin != null);
            return new PageSettingsData
            {
                Height = pageSettings.PaperSize.Height.InPixels,
                Width = pageSettings.PaperSize.Width.InPixels,
                LeftMargin = hasMarginSettings ? pageSettings.Margin.Left.InPixels : 0,
                TopMargin = hasMarginSettings ? pageSettings.Margin.Top.InPixels : 0,
                RightMargin = hasMarginSettings ? pageSettings.Margin.Right.InPixels : 0,
                BottomMargin = hasMarginSettings ? pageSettings.Margin.Bottom.InPixels : 0,
                LeftMarginUnit = Unit.Pixel,
                TopMarginUnit = Unit.Pixel,
                RightMarginUnit = Unit.Pixel,
                BottomMarginUnit = Unit.Pixel,
                IsMirrored = hasMarginSettings ? pageSettings.Margin.Mirrored : false,
                IsLandscape = pageSettings.Landscape
            };
        } 

        #endregion //Internal

        #region Private

        /// <summary>
        /// Disposes the service only when it implements IDisposable; a null argument fails the cast
        /// and is ignored.
        /// </summary>
        private static void ReleaseResources(IBitmapRenderingService bitmapRenderingService)
        {
            var disposable = bitmapRenderingService as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
        }
        #endregion //Private

        #endregion //Methods
	
	}
}

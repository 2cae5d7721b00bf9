using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.IO;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using Synetors.Reports.Controls;
using Synetors.Reports.Logging;

namespace Synetors.Reports.Engine
{
    using Synetors.Reports.Instance;
    internal sealed class ReportExporter : IReportExporter, IReportExporterEventsNotifier, IReportItemVisitorCancelationProvider
    {
        #region Private members

        private readonly IReportProcessor _reportProcessor;
        private readonly ILogger _log;

        #endregion

        #region Constructor

        internal ReportExporter(IReportProcessor reportProcessor)
        {
            _reportProcessor = reportProcessor;
            _log = LogManager.GetLogger("Engine", "Export");
        }

        #endregion

        #region Public methods - IReportExporter

        /// <summary>
        /// Performs document exporting in a multi-threaded scenario.
        /// </summary>
        /// <param name="targetStream">The target stream</param>
        /// <param name="renderingFormat">The rendering format</param>
        /// <param name="callback">
        /// The callback object. Should be properly initialized. Used to track the exportation
        /// progress.
        /// </param>
        /// <param name="embeddedFonts">The embedded fonts.</param>
        /// <param name="totalPages">This parameter is used for passing the total number of pages from the main engine to the fragment engines. It is needed because during export the fragment engine can change the TotalPages property in the runtime model and if this property is requested later it returns the wrong number.</param>
        /// <param name="bitmapRenderingService">Rendering service used for rendering images functions.</param>
        public IReportExporter Export(IBitmapRenderingService bitmapRenderingService, Stream targetStream, string renderingFormat, ExportCallback callback, IEnumerable<EmbeddedFont> embeddedFonts, Int32 totalPages)
        {
            DataContract.NotNull(callback, "callback");

            this._log.Info(LogSR.ReportVisitorBase_ExportInitiated);

            try
            {
                this.ExportHelper(bitmapRenderingService, targetStream, renderingFormat, callback, embeddedFonts, totalPages);
            }
            catch (EngineException)
            {
                throw;
            }
            catch (Exception ex)
            {
                EngineException ee = new EngineException(SR.ExporterErrorMsg, ex);
                ee.AddError(new ExporterEngineError(ex));

                this._log.Error(LogSR.ReportVisitorBase_ExportAborted, ex);

                // The caller's error handler takes the wrapped exception instead of a throw;
                // EngineExceptions already thrown pass through unwrapped and bypass it.
                if (callback.CompletedCallback.AsyncError != null)
                {
                    callback.CompletedCallback.AsyncError(ee);
                }
                else
                {
                    throw ee;
                }
            }

            return (this);
        }

        /// <summary>
        /// Performs document exporting in a single-threaded scenario.
        /// </summary>
        /// <param name="targetStream">The target stream</param>
        /// <param name="renderingFormat">The rendering format</param>
        /// <param name="embeddedFonts">The embedded fonts.</param>
        /// <param name="totalPages">This parameter is used for passing the total number of pages from the main engine to the fragment engines. It is needed because during export the fragment engine can change the TotalPages property in the runtime model and if this property is requested later it returns the wrong number.</param>
        /// <param name="bitmapRenderingService">Rendering service used for rendering images functions.</param>
        public void Export(IBitmapRenderingService bitmapRenderingService, Stream targetStream, string renderingFormat, IEnumerable<EmbeddedFont> embeddedFonts, Int32 totalPages)
        {

            this._log.Info(LogSR.ReportVisitorBase_ExportInitiated);
            try
            {


                this.ExportHelper(bitmapRenderingService, targetStream, renderingFormat, null /* callback */, embeddedFonts, totalPages);
            }
            catch (EngineException)
            {
                throw;
            }
            catch (Exception ex)
            {
                EngineException ee = new EngineException(SR.ExporterErrorMsg, ex);
                ee.AddError(new ExporterEngineError(ex));

                this._log.Error(LogSR.ReportVisitorBase_ExportAborted, ex);

                throw ee;
            }
        }

        public void CancelExport(IReportExporter exporter)
        {
            // The exporter argument is ignored; cancellation always applies to this instance's
            // current export.
            this.Canceled = true;
        }

        #endregion

        /// <summary>
        /// Indicates whether the current exportation has been canceled.
        /// </summary>
        public bool Canceled
        {
            get
            {
                // The flag is read from the export thread and set from the caller's thread, hence
                // the lock on both accessors.
                lock (this.Lock)
                {
                    return _canceled;
                }
            }

            set
            {
                lock (this.Lock)
                {
                    this._canceled = value;
                }
            }
        }

        /// <summary>
        /// An object used for locking purposes.
        /// </summary>
        internal object Lock
        {
            get { return _lock; }
        }

        public void NotifyExportProgress(int elementsProcessed, int totalElements, bool isSaving)
        {
            // A total of zero means "unchanged": the last nonzero total is reused, so callers can
            // report processed counts without knowing the total.
            if (totalElements == 0)
            {
                totalElements = this._totalElements;
            }
            else
            {
                this._totalElements = totalElements;  
            }

            if (this._notifier != null)
            {
                this._notifier.NotifyExportProgress(elementsProcessed, totalElements, isSaving);
            }
        }

        public void NotifyExportWarning(Exception warning)
        {
            if (this._notifier != null)
            {
                this._notifier.NotifyExportWarning(warning);
            }
        }

        #region Private methods

        /// <summary>
        /// Every error is wrapped in an EngineException; without an AsyncError handler it is thrown
        /// instead.
        /// </summary>
        private static void ExceptionHandler(IAsyncReportProcessorAction<Stream> callback, Exception ex)
        {
            EngineException ee = new EngineException(SR.ExporterErrorMsg, ex);
            ee.AddError(new ExporterEngineError(ex));
            if (callback != null && callback.AsyncError != null)
            {
                callback.AsyncError(ee);
            }
            else
            {
                throw ee;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Needed so that we can encapsulate in a catchable exception type in order to avoid crashes")]
        private void ExportInternal(IReportItemVisitor reportItemVisitor, IDocument document, Stream targetStream, ExportCallback callback, IReportItemRendererFactory factory,IReportItemVisitorCancelationProvider cancelationProvider)
        {
            ILogger log = LogManager.GetLogger("Engine", "Export");

            try
            {
                reportItemVisitor.CancelationProvider = cancelationProvider;

                reportItemVisitor.VisitEnter();
                // Cancellation is sampled once after the visit; the same flag decides whether
                // progress is reported and whether the document is written.
                bool isCanceled = cancelationProvider.Canceled;
                
                if (!isCanceled)
                {
                    // The final progress report uses the last known total for both counts,
                    // signalling 100% with isSaving set before the document is written.
                    this.NotifyExportProgress(this._totalElements, this._totalElements, true);
                }

                if (!isCanceled)
                {
                    // This cannot be done inside the visitor, because the visitor doesn't know the format in which
                    // the report fragment should be exported
                    try
                    {
                        document.Export(targetStream);
                    }
                    catch (Exception)
                    {
                        //if canceled, don't throw 
                        isCanceled = cancelationProvider.Canceled;
                        if (!isCanceled)
                        {
                            throw;
                        }

                        log.Info(LogSR.ReportVisitorBase_ExportCanceled);
                        return;
                    }

                    // Use the CompletedCallback.Result directly, so that the same targetStream is maintained
                    if (callback != null && callback.CompletedCallback != null)
                    {
                        callback.CompletedCallback.Result(targetStream);
                    }

                    log.Info(LogSR.ReportVisitorBase_ExportFinished);
                }
                else
                {
                    log.Info(LogSR.ReportVisitorBase_ExportCanceled);
                }
            }
            catch (Exception ex)
            {
                log.Error(LogSR.ReportVisitorBase_ExportAborted, ex);
                // Errors raised after cancellation are logged but never reach the caller's error
                // callback or escape the thread.
                if (!cancelationProvider.Canceled)
                {
                    // On the background thread a callback without an AsyncError handler makes
                    // ExceptionHandler rethrow, which leaves the exception unhandled on that
                    // thread.
                    ExceptionHandler(callback != null ? callback.CompletedCallback : null, ex);
                }
            }
            finally
            {
                // This runs on both paths, so on the synchronous path ExportHelper's finally
                // disposes the same factory a second time.
                IDisposable disposable = factory as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
        }

        private void ExportHelper(IBitmapRenderingService bitmapRenderingService, Stream targetStream, string renderingFormat, ExportCallback callback, IEnumerable<EmbeddedFont> embeddedFonts, Int32 totalPages)
        {
            MefReportItemRendererFactory factory = null;
            try
            {
                factory = new MefReportItemRendererFactory(renderingFormat);
                this.SatisfyImports(factory);
                // With no imported documents the export returns quietly: nothing is written and,
                // on the asynchronous path, no thread is started and no callback fires.
                if(!this.PlatformsDocuments.Any())
                {
                    return;
                }

                // First throws if no imported document's platform contains the format, and that
                // exception is wrapped as an EngineException by the public Export overloads.
                Lazy<IDocument, IRenderingSurfaceMetadata> lazyDocument = this.PlatformsDocuments.First(d => d.Metadata.Platform.Contains(renderingFormat));
                IDocument document = lazyDocument.Value;
                    
                // initialize the document
                document.Initialize(bitmapRenderingService, renderingFormat, factory, this._reportProcessor.ReportDefinition, embeddedFonts, this);

                // Get visitor from metadata
                IReportItemVisitor reportItemVisitor = this.GetReportItemVisitor(lazyDocument.Metadata, document, this);

                if (reportItemVisitor is IReportItemVisitorWithTotalPages)
                {
                    ((IReportItemVisitorWithTotalPages)reportItemVisitor).TotalPages = totalPages;
                }

                // A null callback means the caller's thread does the whole export and exceptions
                // propagate to the caller.
                if (callback == null)
                {
                    ExportInternal(reportItemVisitor, document, targetStream, null, factory, this);
                }
                else
                {
                    // The notifier is stored only on the asynchronous path, so the synchronous
                    // export reports no progress or warnings to anyone.
                    this._notifier = callback.Notifier;
                    // The background thread runs ExportInternal, which disposes the factory in its
                    // own finally, so the factory outlives this method on the asynchronous path.
                    Thread t = new Thread(() => ExportInternal(reportItemVisitor, document, targetStream, callback, factory,this));
                    t.Start();
                }        
            }
            finally
            {
                // The background export disposes the factory itself when it finishes
                if (callback == null && factory != null)
                {
                    factory.Dispose();
                }
            }

        }

        /// <summary>
        /// Imports are satisfied on the factory, filling its item renderers, and on this exporter,
        /// filling PlatformsDocuments.
        /// </summary>
        private void SatisfyImports(IReportItemRendererFactory factory)
        {
            DataContract.NotNull(factory, "factory");

            InternalCompositionInitializer.SatisfyImports(factory);
            InternalCompositionInitializer.SatisfyImports(this);
        }

        private IReportItemVisitor GetReportItemVisitor(IRenderingSurfaceMetadata metadata, IDocument document, IReportExporterEventsNotifier exporterEventsNotifier)
        {
            // A private container built from the metadata's visitor type lets the visitor import
            // the processor, the document and this notifier without touching the global catalog.
            using (var catalog = new TypeCatalog(metadata.ReportVisitor))
            using (var container = new CompositionContainer(catalog))
            {
                AttributedModelServices.ComposeExportedValue(container, _reportProcessor);
                AttributedModelServices.ComposeExportedValue(container, document);
                AttributedModelServices.ComposeExportedValue(container, exporterEventsNotifier);
                var visitor = container.GetExport<IReportItemVisitor>();
                // A visitor that cannot be composed makes GetExport throw rather than return null.
                return visitor == null ? null : visitor.Value;
            }
        }

        #endregion

        #region Singleton export of the Document
        /// <summary>
        /// Recomposition lets document formats added later to the catalog replace this array.
        /// </summary>
        [ImportMany(AllowRecomposition=true)]
        internal Lazy<IDocument, IRenderingSurfaceMetadata>[] PlatformsDocuments { get; set; }
        #endregion // Singleton export of the Document

        #region Private members
        private readonly object _lock = new object();
        private bool _canceled;
        private IReportExporterEventsNotifier _notifier;
        private int _totalElements;
        #endregion // Private members
    }
}

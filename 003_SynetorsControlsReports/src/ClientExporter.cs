/*
 * Runs one report export at a time through a small state machine guarded by a shared lock.
 * ExportAsync checks the format and stream, then prepares the report: it processes on the server,
 * downloads the definition first with a ReportLoader, or reuses a report processed by an earlier
 * export. Processing raises page and completion events, and completion starts DoExport, which
 * hands the target stream to ViewerStateLogic. Errors, Cancel, application exit and Dispose all
 * end in CancelInternal or CheckIfErrorOccurred, which return the state to Idle and raise
 * ExportCanceled.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows;
using Synetors.Reports;
using Synetors.Reports.Engine;
using Synetors.Models.Presentation;
using Synetors.Reports.Instance;
using Synetors.Reports.Logging;
using System.Reflection;
using System.Linq;

namespace Synetors.Controls.Reports
{
	/// <summary>
	/// Holds the inputs of an export (data sources, parameters, fonts, definition location) and the
	/// state of the run in progress; only one export may run per instance.
	/// </summary>
	internal sealed class ClientExporter : IClientExporter
	{
		#region Events

		public event EventHandler<EventArgs> ExportStarted;

		public event EventHandler<ExportCompletedEventArgs> ExportCompleted;

		public event EventHandler<ExportCanceledEventArgs> ExportCanceled;

		public event EventHandler<ExportProgressEventArgs> ExportProgress;

		#endregion // Events

		#region Properties

		/// <summary>
		/// Changing the data sources is allowed only while Idle, and it forces the report to be
		/// processed again on the next export.
		/// </summary>
		public IEnumerable<DataSourceValue> DataSources
		{
			get
			{
				return this._dataSources;
			}
			set 
			{
                lock (this._lock)
                {
                    if (this.State != ClientExporterState.Idle)
                    {
                        throw new ClientExporterException(SR.CannotChangePropertyErrorMsg);
                    }
                    this._dataSources = value;
                    this._needsReportProcessing = true;
                }
			}
		}

		public IEnumerable<ParameterValue> Parameters
		{
			get
			{
				return this._parameters;
			}
			set
			{
                lock (this._lock)
                {
                    if (this.State != ClientExporterState.Idle)
                    {
                        throw new ClientExporterException(SR.CannotChangePropertyErrorMsg);
                    }
                    this._parameters = value;
                    this._needsReportProcessing = true;
                }
			}
		}

		/// <summary>
		/// Unlike DataSources and Parameters, this has no Idle guard and does not force
		/// reprocessing; a null value is treated as an empty font list by DoExport.
		/// </summary>
		public IEnumerable<EmbeddedFont> EmbeddedFonts { get; set; }

		public IEnumerable<string> AvailableFormats
		{
			get 
			{
				return XamReportViewer.AvailableExportFormats;
			}
		}

		public Uri DefinitionUri { get; internal set; }

		public Uri ServiceEndpointUri { get; internal set; }

        /// <summary>
        /// True only when built with a service endpoint, which selects ServerSide processing and
        /// skips the client-side download step.
        /// </summary>
        internal readonly bool ServerProcessing;

		#endregion // Properties

		#region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ClientExporter"/> class.
        /// </summary>
        /// <param name="viewboxFactory">The <see cref="IViewboxFactory"/> implementation.</param>
        /// <param name="definitionUri">A <see cref="Uri"/> indicating the location of the report defintion.</param>
		internal ClientExporter(IViewboxFactory viewboxFactory, Uri definitionUri)
			:this(viewboxFactory)
		{
			DataContract.NotNull(definitionUri, "definitionUri");
			this.DefinitionUri = definitionUri;
            this.ServerProcessing = false;
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="ClientExporter"/> class.
        /// </summary>
        /// <param name="viewboxFactory">The <see cref="IViewboxFactory"/> implementation.</param>
        /// <param name="definitionUri">A <see cref="Uri"/> indicating the location of the report defintion.</param>
        /// <param name="serviceEndpointUri">A <see cref="Uri"/> indicating the location of the service that processes the report.</param>
        internal ClientExporter(IViewboxFactory viewboxFactory, Uri definitionUri, Uri serviceEndpointUri)
            : this(viewboxFactory)
        {
            DataContract.NotNull(definitionUri, "definitionUri");
            DataContract.NotNull(serviceEndpointUri, "serviceEndpointUri");

            this.DefinitionUri = definitionUri;
            this.ServiceEndpointUri = serviceEndpointUri;
            this.ServerProcessing = true;
        }

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion // IDisposable Members

		#region Methods

		/// <summary>
		/// Returns once the work is started; the result arrives through ExportCompleted or
		/// ExportCanceled. Invalid input throws synchronously and leaves the exporter Idle.
		/// </summary>
		public void ExportAsync(Stream targetStream, string renderingFormat)
		{
			if (this.State != ClientExporterState.Idle)
			{
				throw new ClientExporterException(SR.ExportAlreadyInProgressErrorMsg);
			}

			// The state is set to Started before validation, so a failed check must restore Idle
			// before rethrowing, as the catch below does.
			this.State = ClientExporterState.Started;
			try
			{
				this.ValidateExportFormat(renderingFormat);
				DataContract.NotNull(targetStream, "output");
			}
			catch(Exception e)
			{
				this._log.Error(SR.ExporterErrorMsg, e);
                this.State = ClientExporterState.Idle;
				throw;
			}

			if (null != this.ExportStarted)
			{
				this.ExportStarted(this, new EventArgs());
			}

            lock (this._lock)
            {
                // Cancel may have run while ExportStarted handlers executed, so the state is
                // checked again under the lock before any work begins.
                if (this.State != ClientExporterState.Started)
                {
                    // In case, the current status is not started => the user already called cancel
                    return;
                }

                if (Application.Current != null)
                {
                    // Subscribing to application exit lets shutdown cancel the export; every
                    // completion, error and cancel path unsubscribes again.
                    Application.Current.Exit += this.ApplicationExit;
                }

                this._currentTargetStream = targetStream;
                this._currentRenderingFormat = renderingFormat;

                // When inputs are unchanged since the last successful export, the existing
                // processing session is reused and only the rendering step runs.
                if (this._needsReportProcessing == false)
                {
                    // report already processed
                    this.DoExport();
                    return;
                }

                // The page count is rebuilt from PageAvailable events of the new session, so stale
                // counts from an earlier report must be cleared.
                this._totalPages = 0;
                try
                {
                    this.ProcessingSession = new ProcessingSessionStateMachine(this._clientExporterEventNotifier, pg => null, null)
                    {
                       DefinitionUri = this.DefinitionUri,
                       ServerUri = this.ServiceEndpointUri,
                       ProcessingMode = this.ServerProcessing ? ReportProcessingMode.ServerSide : ReportProcessingMode.ClientSide
                    };

                    if (this.ServerProcessing == true)
                    {
                        // Server mode has no local report or assembly to pass, so the session is
                        // given nulls and works from DefinitionUri and ServerUri.
                        this.ProcessReport(null, null);  
                    }
                    else
                    {
                        this._reportLoader = new ReportLoader(this.DefinitionUri);
                        this._reportLoader.DownloadCompleted += this.ReportLoaderDownloadCompleted;

                        this.State = ClientExporterState.Downloading;
                        this._reportLoader.LoadReport();
                    }
                }
                catch (Exception exception)
                {
                    // Setup failures tear down the session and raise ExportCanceled, and they are
                    // also rethrown to the caller wrapped in ClientExporterException.
                    this.CheckIfErrorOccurred(exception, true);
                    throw new ClientExporterException(SR.ProcessingReportErrorMsg, exception);
                }
            }
		}

        public void Cancel()
        {
            // Clients must not call CancelInternal directly, because it takes several locks
            // and also unsubscribes from the application exit on the UI thread.
            // A separate lock is used because DoExport runs inside the main lock and can take a while.
            lock (this._cancelLock)
            {
                // Canceling when nothing runs, when a cancel is already under way or during
                // disposal does nothing, so repeated calls are harmless.
                if (this.State == ClientExporterState.Canceling ||
                    this.State == ClientExporterState.Idle ||
                    this.State == ClientExporterState.Disposing)
                {
                    return;
                }

                this.UnsubscribeFromApplicationExit();
                this.CancelInternal(true);
            }
        }

        #endregion // Methods

        #region Internal

		internal IRenderingEngineFactory RenderingEngineFactory { get; set; }
        internal bool IsWindowsFormsContext { get; set; }

		/// <summary>
		/// Returns false and does nothing more when the export was already canceled or finished, so
		/// late errors from a torn-down session are ignored.
		/// </summary>
		internal bool CheckIfErrorOccurred(Exception exception, bool stopProcessing)
		{
            this.UnsubscribeFromApplicationExit();
            if (this.State == ClientExporterState.Canceling || this.State == ClientExporterState.Idle)
            {
                return false;
            }

            // A fatal error discards the whole processing session and forces reprocessing; a
            // non-fatal one stops only the exporter and keeps the processed report for reuse.
            if (stopProcessing)
            {
                this._log.Fatal(LogSR.ClientExporter_Error, exception);
                this.CancelInternal(false);
            }
            else
            {
                this._log.Error(LogSR.ClientExporter_Error, exception);
                this.CancelExport();
            }

			this.State = ClientExporterState.Idle;

			this.NotifyExportCanceled(new ExportCanceledEventArgs { Error = exception, Stream = this._currentTargetStream });
			return true;
		}

		/// <summary>
		/// An error in the completion arguments is turned into a non-fatal cancel, so
		/// ExportCompleted is raised only for exports that succeed.
		/// </summary>
		internal void ExportCompletedInternal(ExportCompletedEventArgs exportCompletedEventArgs)
		{
            this.UnsubscribeFromApplicationExit();
			if (exportCompletedEventArgs.Error != null)
			{
				this.CheckIfErrorOccurred(exportCompletedEventArgs.Error, false);
				return;
			}

			// Idle is set before the event, so an ExportCompleted handler may start another export
			// at once.
			this.State = ClientExporterState.Idle;
			this._exporter = null;
			this.NotifyExportCompleted(exportCompletedEventArgs);
		}

		/// <summary>
		/// Each progress report is logged and then forwarded to subscribers unchanged.
		/// </summary>
		internal void NotifyExportProgress(int elementsProcessed, int totalElements, bool isSaving)
		{
            this._log.InfoFormatted(LogSR.ClientExporter_Progress, elementsProcessed, totalElements, isSaving);
			if (this.ExportProgress != null)
			{
				this.ExportProgress(this, new ExportProgressEventArgs(elementsProcessed, totalElements, isSaving));
			}
		}

		#endregion // Internal

		#region Private

		/// <summary>
		/// Guards the state, the session, the loader and the current stream and format. Monitor
		/// locks are reentrant, so the State and ProcessingSession accessors can take it again
		/// while it is held.
		/// </summary>
		private readonly object _lock = new object();

        /// <summary>
        /// Separate from _lock so that concurrent Cancel calls are serialized without waiting on
        /// the main lock first; CancelInternal still takes _lock afterwards.
        /// </summary>
        private readonly object _cancelLock = new object();

		private readonly ClientExporterEventNotifier _clientExporterEventNotifier;

		private readonly ViewerStateLogic _viewerStateLogic;

		private readonly IViewboxFactory _viewboxFactory;

		private IEnumerable<ParameterValue> _parameters;

		private IEnumerable<DataSourceValue> _dataSources;

		private readonly ILogger _log;

		private Stream _currentTargetStream;

		private string _currentRenderingFormat;
		
		/// <summary>
		/// The highest page number the processor has reported, passed to the export step as the
		/// page total.
		/// </summary>
		private Int32 _totalPages;

		private IReportExporter _exporter;

        private ReportLoader _reportLoader;

		/// <summary>
		/// True until DoExport starts on a processed session; any input change, cancel or error
		/// sets it back so the next export processes from scratch.
		/// </summary>
		private Boolean _needsReportProcessing;

        private bool _disposed;

        private ClientExporterState _state;

        private IProcessingSessionStateMachine _processingSessionStateMachine;

        /// <summary>
        /// Shared setup for both public constructors: the event notifier is passed to
        /// ViewerStateLogic in all three roles, so export events come back to this instance.
        /// </summary>
        private ClientExporter(IViewboxFactory viewboxFactory)
        {
            this._viewboxFactory = viewboxFactory;

            this._clientExporterEventNotifier = new ClientExporterEventNotifier(this);
            this._viewerStateLogic = new ViewerStateLogic(this._clientExporterEventNotifier, this._clientExporterEventNotifier, this._clientExporterEventNotifier);

            this._log = LogManager.GetLogger("Engine", "Export");
            this._needsReportProcessing = true;
            this.State = ClientExporterState.Idle;
        }

        ~ClientExporter()
        {
            this.Dispose(false);
        }

		/// <summary>
		/// An empty sequence passes, because All is true when there are no items.
		/// </summary>
		private static Boolean CheckDataSourceNames(IEnumerable<String> dataSourceNames)
		{
			return dataSourceNames.All(dataSourceName => !string.IsNullOrEmpty(dataSourceName));
		}

		/// <summary>
		/// Null input gives an empty collection. Any missing or empty name throws. Values that are
		/// not IEnumerable are dropped silently, and the list is materialized so the query runs
		/// only once.
		/// </summary>
		private static IEnumerable<IExternalDataSource> CreateExternalDataSourceCollection(IEnumerable<DataSourceValue> dataSources)
		{
			if (dataSources == null)
			{
				return Enumerable.Empty<IExternalDataSource>();
			}

			if (!CheckDataSourceNames(dataSources.Select(x => x.Name)))
			{
				throw new ClientExporterException(SR.InvalidDataSourceNamesErrorMsg);
			}

			return (from dataSource in dataSources
					let data = dataSource.Value as System.Collections.IEnumerable
					where data != null
					let externalDataSource = new Synetors.Reports.Engine.Data.EnumerableExternalDataSource(dataSource.Name, data)
					select externalDataSource).Cast<IExternalDataSource>().ToList();
		}

		/// <summary>
		/// Null input gives null rather than an empty map. Null values stay null and others use
		/// ToString; a duplicate name makes ToDictionary throw.
		/// </summary>
		private static IDictionary<String, String> GetParametersValues(IEnumerable<ParameterValue> parameters)
		{
			if (parameters == null)
			{
				return null;
			}

			var result = parameters.ToDictionary(x => x.Name,
                x => x.Value == null ? null : x.Value.ToString());

			return result;
		}

		/// <summary>
		/// Unsubscribes first, so the handler runs at most once, and then takes the normal public
		/// cancel path.
		/// </summary>
		private void ApplicationExit(Object sender, EventArgs e)
		{
            this.UnsubscribeFromApplicationExit();
		    this.Cancel();
		}

        private void UnsubscribeFromApplicationExit()
        {
            // make sure the application exit handler is removed from the UI thread
            if (Application.Current != null)
            {
                UiThreadHelper.DoInUiThread(
                    () => { Application.Current.Exit -= this.ApplicationExit; },
                    ex => ex);
            }
        }

		/// <summary>
		/// The check compares the invariant upper-case form, so a format given in lower case passes
		/// only if AvailableFormats holds its upper-case spelling.
		/// </summary>
		private void ValidateExportFormat(String renderingFormat)
		{
			if (string.IsNullOrEmpty(renderingFormat))
			{
				throw new ClientExporterException(SR.EmptyExportFormatErrorMsg);
			}
            String upperRenderingFormat = renderingFormat.ToUpper(CultureInfo.InvariantCulture);
            if (!this.AvailableFormats.Contains(upperRenderingFormat))
			{
				throw new ClientExporterException(SR.InvalidExportFormatErrorMsg);
			}
		}

		/// <summary>
		/// Clears the exporter reference before notifying, so handlers see no export in flight.
		/// </summary>
		private void NotifyExportCompleted(ExportCompletedEventArgs exportCompletedEventArgs)
		{
			this._exporter = null;
			if (this.ExportCompleted != null)
			{
				this.ExportCompleted(this, exportCompletedEventArgs);
			}
		}

		private void NotifyExportCanceled(ExportCanceledEventArgs args)
		{
			this._exporter = null;
			if (this.ExportCanceled != null)
			{
				this.ExportCanceled(this, args);
			}
		}

		/// <summary>
		/// Tears down everything about the current run under _lock, then raises ExportCanceled
		/// outside it when asked, so handlers cannot block other threads waiting for the lock.
		/// </summary>
		private void CancelInternal(Boolean fireExportCanceledEvent)
		{
			Stream stream;
            IProcessingSessionStateMachine processingSession;
            lock (this._lock)
            {
                this.State = ClientExporterState.Canceling;
                // The stream is captured before it is cleared so the cancel event can still hand
                // it back to the caller.
                stream = this._currentTargetStream;
				
                this.CancelExport();
                // The session is closed below, so the processed report cannot be reused and the
                // next export must process again.
                this._needsReportProcessing = true;
			    var session = this.ProcessingSession;
			    if (session != null)
			    {
					processingSession = session;
                    processingSession.Close();
				    this.ProcessingSession = null;
			        this._viewerStateLogic.ProcessingSession = null;

                    // detach from the current session
                    processingSession.PageAvailable -= this.PageAvailable;
                    processingSession.ProcessingCompleted -= this.ProcessingCompleted;
			    }

                if (this._reportLoader != null)
                {
                    this._reportLoader.Dispose();
                    this._reportLoader = null;
                }

                this._currentTargetStream = null;
                this._currentRenderingFormat = null;
            }

            // Callers passing false (error handling and disposal) set the state and raise their
            // own event, or none at all.
            if (fireExportCanceledEvent)
            {
                this.State = ClientExporterState.Idle;
                this.NotifyExportCanceled(new ExportCanceledEventArgs { Stream = stream });
            }
		}

		/// <summary>
		/// Stops a running render step, if any; processing and download are left to CancelInternal.
		/// </summary>
		private void CancelExport()
		{
            if (this._exporter != null)
            {
                this._exporter.CancelExport(null);
                this._exporter = null;
            }
		}

		/// <summary>
		/// Runs once; both the public Dispose and the finalizer come here and cancel any export in
		/// progress.
		/// </summary>
		private void Dispose(Boolean disposing)
		{
            if (this._disposed)
            {
                return;
            }

			Boolean fireExportCanceledEvent;
            lock (this._lock)
            {
				// Decided before the state becomes Disposing, because afterwards the original
				// state could not be read; idle or already canceling exporters get no extra event.
				fireExportCanceledEvent = this.State != ClientExporterState.Idle && this.State != ClientExporterState.Canceling;
                this.State = ClientExporterState.Disposing;
                this.CancelInternal(fireExportCanceledEvent);
            }
            this._disposed = true;
		}


		/// <summary>
		/// Every write is logged, giving a trace of the transitions Idle, Started, Downloading,
		/// Processing, Exporting, Canceling and Disposing.
		/// </summary>
		private ClientExporterState State
		{
			get
			{
				lock (this._lock)
				{
					return this._state;
				}
			}

			set
			{
                lock(this._lock)
                {
                    this._log.InfoFormatted(LogSR.ClientExporter_StateChange, value);
                    this._state = value;
                }
			}
		}

		private IProcessingSessionStateMachine ProcessingSession
		{
			get
			{
				lock(this._lock)
				{
                    return this._processingSessionStateMachine;
				}
			}

			set
			{
				lock(this._lock)
				{
                    this._processingSessionStateMachine = value;
				}
			}
		}

        /// <summary>
        /// Runs either straight from ExportAsync (server mode) or from the download callback
        /// (client mode, with the loaded report and its assembly). Failures cancel the run and
        /// raise ExportCanceled instead of throwing.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Export must inform all errors to the user via the ExportCanceled event on CheckIfErrorOccurred")]
        private void ProcessReport(Report report, Assembly reportAssembly)
        {
            this.State = ClientExporterState.Processing;

            try
            {
                var dataSources = CreateExternalDataSourceCollection(this.DataSources);
                var reportLoaded = this.ProcessingSession.CreateProcessor(this.RenderingEngineFactory, dataSources, report, reportAssembly);

                // Parameter values are applied only when the processor reports the report as
                // loaded.
                if (reportLoaded)
                {
                    this.ProcessingSession.SelectedParameterValues = GetParametersValues(this.Parameters);
                }

                // The handlers are attached before processing starts so that no page or completion
                // event is missed; CancelInternal detaches them.
                this.ProcessingSession.PageAvailable += this.PageAvailable;
                this.ProcessingSession.ProcessingCompleted += this.ProcessingCompleted;

                this.ProcessingSession.ProcessReport(null);
            }
            catch (Exception exception)
            {
                this.CheckIfErrorOccurred(exception, true);
            }
        }

	    /// <summary>
	    /// Keeps the maximum rather than the last value, so pages that arrive out of order (3 then
	    /// 2) still leave a total of 3.
	    /// </summary>
	    private void PageAvailable(object sender, ProcessingSessionPageAvailableEventArgs e)
		{
			this._totalPages = Math.Max(this._totalPages, e.PageNumber);
		}

		/// <summary>
		/// A processing error ends the run fatally; success moves straight on to rendering.
		/// </summary>
		private void ProcessingCompleted(object sender, ReportProcessorEventArgs e)
		{
			if (e.Error != null)
			{
				this.CheckIfErrorOccurred(e.Error, true);
				return;
			}

			this.DoExport();
		}

        /// <summary>
        /// Shared by fresh processing and by reuse of an already processed report. Any failure
        /// cancels a partly started exporter and is reported through ExportCanceled, not thrown.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Export must inform all errors to the user via the ExportCanceled event")]
		private void DoExport()
		{
			try
			{
                var embeddedFonts = this.EmbeddedFonts ?? Enumerable.Empty<EmbeddedFont>();

			    this._viewerStateLogic.ProcessingSession = this.ProcessingSession;

				this.State = ClientExporterState.Exporting;
				// Cleared before Export is called, so a later export with unchanged inputs skips
				// processing even if this render step is canceled without error.
				this._needsReportProcessing = false;
				this._exporter = this._viewerStateLogic.Export(this._currentTargetStream, this._currentRenderingFormat, this._viewboxFactory, embeddedFonts, this._totalPages);
			}
			catch (Exception e)
			{
				// The exporter may be null here when Export itself threw before returning one.
				if (this._exporter != null)
				{
					this._exporter.CancelExport(null);
				}

				this.State = ClientExporterState.Idle;
				this.NotifyExportCanceled(new ExportCanceledEventArgs { Error = e, Stream = this._currentTargetStream });
			}
		}

        /// <summary>
        /// Unhooks itself first so the loader can deliver the result only once; on success the
        /// loaded report and its assembly go on to processing.
        /// </summary>
        private void ReportLoaderDownloadCompleted(object sender, ReportDownloadCompletedEventArgs e)
        {
            var loader = (ReportLoader) sender;
            loader.DownloadCompleted -= this.ReportLoaderDownloadCompleted;
            if (e.Error == null)
            {
                this.ProcessReport(e.Report, loader.LoadAssemblyFromUri());
                return;
            }
            this.CheckIfErrorOccurred(e.Error, true);
        }
		#endregion
	}
}

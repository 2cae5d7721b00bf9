/*
 * Drives a report viewer control through loading, rendering, page navigation, repagination,
 * printing, exporting, cancellation and error display. A render request cancels any existing
 * processing session, builds a new one, and either downloads the report definition first or
 * creates the processor at once. It then asks for parameters or processes the report. Session
 * events for pages, completion and printing come back into handlers that update the viewer's
 * toolbar, visual state and page count. Shared boolean flags, guarded in places by two locks,
 * track the current phase. Each long-running operation hooks application exit so that quitting
 * cancels the work.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Synetors.Reports;
using Synetors.Reports.Client;
using Synetors.Reports.Engine;
using Synetors.Reports.Engine.Data;
using Synetors.Reports.Instance;
using ErrorEventArgs = Synetors.Reports.ErrorEventArgs;
using IAsyncReportProcessorAction = Synetors.Reports.Engine.IAsyncReportProcessorAction<Synetors.Reports.Instance.Page>;

using Page = Synetors.Reports.Instance.Page;
namespace Synetors.Controls.Reports
{
    /// <summary>
    /// Implements several notifier interfaces so it can pass itself to ViewerStateLogic as the
    /// export-completed, error and exporter-events receiver.
    /// </summary>
    internal class ViewerStateMachine : IViewerStateMachine, IExportCompletedNotifier, IDisposable, IErrorNotifier, IReportExporterEventsNotifier
	{
		#region Fields
		private readonly XamReportViewer _viewer;
		private readonly ViewerStateLogic _viewerStateLogic;
        /// <summary>
        /// Guards session recreation, download completion, page fetching and cancellation. C#
        /// monitor locks are reentrant, so Cancel can take it again while Render already holds it.
        /// </summary>
        private readonly object _lock = new object();
        /// <summary>
        /// Serializes reads and writes of _processingCompleted between the completion handler and
        /// the export and print entry points.
        /// </summary>
        private readonly object _processingCompletedLock = new object();

		// ### State flags ###
		private bool _isOnErrorState;
		private bool _downloading;
		private bool _downloaded;
		private bool _waitingForRender = true; // A render operation has to be issued as first user action.
		/// <summary>
		/// Set when a page request fails and cleared when a page result arrives. While set,
		/// PageAvailable stops before marking the first render as done.
		/// </summary>
		private bool _cancelPageCompletedEvent;
		/// <summary>
		/// True while CancelProcessing and Cancel run. PageAvailable and CurrentPageChanged return
		/// early during that window.
		/// </summary>
		private bool _cancelingProcessing;
		private bool _changingSettingsDemarcationFlag;
		private bool _isVisualReady;
		private bool _processingCompleted;
		private bool _exporting;
		private bool _printing;
		private bool _repaginating;
		/// <summary>
		/// Records whether the shown page had sections needing post-processing while processing was
		/// still running, so the page can be fetched again after completion.
		/// </summary>
		private bool _pageRequiresPostProcessing;
		/// <summary>
		/// Re-entry marker for GetPageOnce; while it is true, a new request passes only through the
		/// post-processing clause.
		/// </summary>
		private bool _gettingPage;

		private bool _disposed;

		private Uri _definitionUri;
		private Uri _serverUri;
		private IReportExporter _exporter;
		private Stream _exportStream;
		private PageSettingsData _currentPageSettingsData;
		private Report _reportDefinition;
		/// <summary>
		/// Decides whether a print cancellation reports "preparing finished" or "print finished" to
		/// the viewer.
		/// </summary>
		private bool _printPreparingFinishedRaised;
		/// <summary>
		/// Holds the render request across the asynchronous definition download, for use by
		/// ReportLoaderDownloadCompleted.
		/// </summary>
		private RenderParameters _renderParameters;

		// ### State flags ###

		#endregion Fields

		internal ViewerStateMachine(XamReportViewer viewer)
		{
			_viewer = viewer;
			// The same instance fills three constructor roles of ViewerStateLogic.
			_viewerStateLogic = new ViewerStateLogic(this, this, this); // This class
			
            this.RenderingEngineFactory = new RenderingEngineFactory();
			// This is a static assignment, so the dispatcher of the most recently constructed
			// viewer is the one UiThreadHelper uses.
			Synetors.Reports.UiThreadHelper.UiThreadDispatcher = _viewer.Dispatcher;
		}

        #region IViewerStateMachine Members

		public bool IsVisualReady
		{
			get
			{
				return _isVisualReady;
			}

			set
			{
				// Only a change from false to true triggers auto-render. Setting true twice
				// renders at most once.
				if (_isVisualReady != value)
				{
					_isVisualReady = value;

					if (_isVisualReady)
					{
						ApplyAutoRender();
					}
				}
			}
		}
		public bool IsExporting
		{
			get
			{
				return _exporting;
			}
		}
		public bool IsPrinting
		{
			get
			{
				return _printing;
			}
		}
        public IRenderingEngineFactory RenderingEngineFactory { get; set; }
		public int TotalPages { get; private set; }
		public Uri DefinitionUri
		{
			get
			{
				return _definitionUri;
			}

			set
			{
				// Outside a settings-change batch, a new URI cancels current work and then re-runs
				// auto-render through CancelProcessingHelper(true, false).
				_definitionUri = value;

				if (!ChangingSettingsDemarcationFlag)
				{
					CancelProcessingHelper(true, false);
				}
			}
		}
		public Uri ServerUri
		{
			get
			{
				return _serverUri;
			}

			set
			{
				_serverUri = value;

				if (!ChangingSettingsDemarcationFlag)
				{
					CancelProcessingHelper(true, false);
				}
			}
		}
		public Report ReportDefinition
		{
			get
			{
				return _reportDefinition;
			}

			set
			{
				// Clearing the cached page settings makes the next read of CurrentPageSettingsData
				// rebuild them from the new definition. A local definition also forces
				// local-settings mode.
				_reportDefinition = value;
				_currentPageSettingsData = null;
				this.ProcessingMode = ReportProcessingMode.UseLocalSettings;
			}
		}
		public IEnumerable<DataSource> DataSources { get; set; }

		public bool ChangingSettingsDemarcationFlag
		{
			get
			{
				return _changingSettingsDemarcationFlag;
			}

			set
			{
				// Opening a batch clears both URIs. Because the flag is already set, their setters
				// skip the cancel. Closing the batch performs one cancel-and-render instead of one
				// per changed setting.
				_changingSettingsDemarcationFlag = value;

				if (value)
				{
					this.DefinitionUri = null;
					this.ServerUri = null;
				}
				// Trigger setter logic for settings, but only when the demarcation flag is released.
				else
				{
					// With a live session, CancelProcessingHelper cancels and auto-renders.
					// Without one, there is nothing to cancel, so only the viewer's auto-render
					// runs.
					if (HasProcessingSession())
					{
						CancelProcessingHelper(true, false);
					}
					else
					{
						_viewer.ApplyAutoRender();
					}
				}
			}
		}
		public ReportProcessingMode ProcessingMode { get; set; }

        public IDictionary<string, string> SelectedParameterValues { get; set; }
		public PageSettingsData CurrentPageSettingsData
		{
			get
			{
				// Lazily created on first read and cached until set to null, for example by
				// ReportDefinition, Repaginate or an error during repagination.
				return _currentPageSettingsData ?? (_currentPageSettingsData = _viewerStateLogic.CreatePageSettingsData());
			}

			set { _currentPageSettingsData = value; }
		}

		private bool IsRenderReady
		{
			get
			{
				// Rendering needs both valid viewer settings and the template to be ready.
				return _viewer.HasValidSettings() && this.IsVisualReady;
			}
		}

		private bool LoadingPage { get; set; }
		private IProcessingSessionStateMachine ProcessingSession { get; set; }

        #region IExportCompletedNotifier Members
        public void NotifyExportCompleted(ExportCompletedEventArgs exportCompletedEventArgs)
        {
            // Export state is cleared before the viewer is notified, so handlers of the completion
            // or cancel event may start a new export.
            _exporting = false;

            _viewer.Dispatcher.BeginInvoke(CollapseExportPanel);

            _exporter = null;
            var exportStream = _exportStream; // Temp variable to store it for the event args passed for cancellation notification.
            _exportStream = null;

            UnsubscribeFromApplicationExit();

            // A failed export is reported as a cancellation that carries the error. It then goes
            // through CheckIfErrorOccurred with stopProcessing false and no rendering-error event,
            // so report processing continues.
            if (exportCompletedEventArgs.Error != null)
            {
                _viewer.NotifyExportCanceled(exportCompletedEventArgs.Error, exportStream);
                CheckIfErrorOccurred(exportCompletedEventArgs.Error, false, false);
            }
            else
            {
                _viewer.NotifyExportCompleted(exportCompletedEventArgs);
            }
        }

        #endregion

        public void Export(Stream targetStream, string renderingFormat, IViewboxFactory viewboxFactory, IEnumerable<EmbeddedFont> embeddedFonts)
        {
            // Preconditions are checked in order: no export running, no print running, and
            // processing finished. The first failing check decides which exception is thrown.
            if (this.IsExporting)
            {
                throw new ReportViewerException(Synetors.Reports.Engine.SR.ExportAlreadyInProgressErrorMsg);
            }

            if (this.IsPrinting)
            {
                throw new ReportViewerException(Synetors.Reports.Engine.SR.CannotPrintAndExportAtTheSameTime);
            }

            lock (_processingCompletedLock)
            {
                if (!_processingCompleted)
                {
                    throw new ReportViewerException(SR.ReportHasNotFinishedLoadingErrorMsg);
                }
            }

            _viewer.SetVisualState(ViewerTemplate.States.Loaded);
            _exporting = true;
            // NaN marks the progress as not yet known until NotifyExportProgress reports the first
            // real figure.
            _viewer.SetExportProgress(Double.NaN);
            _viewer.SetVisualState(ViewerTemplate.States.ExportingExpanded);
            _exportStream = targetStream;

            try
            {
                SubscribeToApplicationExit();

                _exporter = _viewerStateLogic.Export(
                    targetStream,
                    renderingFormat,
                    viewboxFactory,
                    embeddedFonts,
                    this.TotalPages);

                _viewer.NotifyExportStarted();
            }
            catch (ReportViewerException)
            {
                UnsubscribeFromApplicationExit();
                CollapseExportPanel();
                _exporting = false;
                _exporter = null;
                _exportStream = null;

                // Let the call from the viewer generate the event.
                throw;
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "We need this in order to be able to report the exceptions to the user.")]
        public void Render(bool firstRender, IDictionary<string, string> selectedParameterValues)
		{
			// Nothing happens when there is neither a local definition nor a complete render
			// configuration, or while a download is still in flight.
			if ((_viewer.ReportDefinition == null &&
			     (_viewer.RenderSettings == null || !_viewer.RenderSettings.IsRequiredConfigurationSet())) ||
			    (_downloading && !_downloaded))
			{
				return;
			}
            
            RenderParameters renderParameters = new RenderParameters()
                                                    {
                                                        FirstRender = firstRender,
                                                        SelectedParameterValues = selectedParameterValues
                                                    };

			lock (_lock)
			{
				// A non-first render needs an existing session; without one, the request is
				// upgraded to a first render so parameters are checked.
				if (!firstRender && !HasProcessingSession())
				{
                    renderParameters.FirstRender = true;
				}

                // This cancels and replaces any current session, so every Render starts from a
                // fresh processor.
                RecreateProcessingSession(this.ProcessingMode == ReportProcessingMode.UseLocalSettings);
				_viewer.DisableToolbar();
				_isOnErrorState = false;
				SetViewerLoadingState();

				// Only the client settings path with no local definition downloads the definition.
				// In every other case the processor is created immediately with a null definition
				// and assembly.
				if (this.ReportDefinition == null &&
					(_viewer.RenderSettings is ClientRenderSettings))
				{
					// When we need to download the report definition from the server.
					_downloading = true;

					// The render parameters are kept for the download callback. The loader lives
					// until its download completes; the completion handler disposes it.
					_renderParameters = renderParameters;
					var reportLoader = new ReportLoader(DefinitionUri);
					{
						reportLoader.DownloadCompleted += (this.ReportLoaderDownloadCompleted);
						reportLoader.LoadReport();
					}
				}
				else
				{
					// Marking the definition as downloaded keeps the early-return guard at the top
					// of Render from blocking later renders.
					_downloading = false;
					_downloaded = true;
					RenderHelper(renderParameters, null, null);
				}
			}
		}

        private static IEnumerable<IExternalDataSource> CreateExternalDataSourceCollection(IEnumerable<DataSource> dataSources)
        {
            // Returns null when no data sources are set, rather than an empty list. If any entry
            // has an empty target name, the whole set is rejected before any adapter is built.
            if (dataSources != null)
            {
                if (!CheckDataSourceNames(dataSources))
                {
                    throw new ReportViewerException(SR.ExternalDataSourceTargetNameNullErrorMsg);
                }

                var externalDataSources = new List<IExternalDataSource>();

                foreach (var dataSource in dataSources)
                {
                    // Any IEnumerable items source becomes an enumerable adapter. A null source is
                    // an error. Other types are accepted only if the RIA Services reflection check
                    // recognizes them; anything else throws with the type name.
                    var enumerableDataSource = dataSource.ItemsSource as System.Collections.IEnumerable;

                    if (enumerableDataSource != null)
                    {
                        externalDataSources.Add(
                            new EnumerableExternalDataSource(dataSource.TargetDataSource, enumerableDataSource));
                    }
                    else if (dataSource.ItemsSource == null)
                    {
                        throw new ReportViewerException(SR.ExternalDataSourceNullErrorMsg(dataSource.TargetDataSource));
                    }
                    else
                    {
                        var type = dataSource.ItemsSource.GetType();
                        if (RiaServicesReflectionBasedExternalDataSource.IsRiaServicesDataSource(type))
                        {
                            externalDataSources.Add(
                                new RiaServicesReflectionBasedExternalDataSource(
                                    dataSource.TargetDataSource,
                                    dataSource.ItemsSource));
                        }
                        else
                        {
                            throw new ReportViewerException(
                                SR.ExternalDataSourceUnknownTypeErrorMsg(
                                    dataSource.ItemsSource.GetType().FullName,
                                    dataSource.TargetDataSource));
                        }
                    }
                }

                return externalDataSources;
            }

            return null;
        }

		private static bool CheckDataSourceNames(IEnumerable<DataSource> dataSources)
		{
			return System.Linq.Enumerable.All(dataSources, dataSource => !String.IsNullOrEmpty(dataSource.TargetDataSource));
		}

		private void ReportLoaderDownloadCompleted(object sender, ReportDownloadCompletedEventArgs e)
		{
			// Runs under _lock, so it cannot interleave with Render or cancellation. The handler
			// is detached and the loader disposed on both the success and error branches.
			lock (_lock)
			{
				_downloaded = true;
				_downloading = false;
				ReportLoader reportLoader = (ReportLoader) sender;
				reportLoader.DownloadCompleted -= this.ReportLoaderDownloadCompleted;

				if (e.Error == null)
				{
					// The assembly is loaded before the loader is disposed, then both the
					// downloaded definition and the assembly go to RenderHelper with the stored
					// parameters.
					var reportAssembly = reportLoader.LoadAssemblyFromUri();
					reportLoader.Dispose();
					RenderHelper(_renderParameters, e.Report, reportAssembly);
				}
				else
				{
					reportLoader.Dispose();
					CheckIfErrorOccurred(e.Error);
				}
			}
		}
		
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Need to catch all possible errors.")]
		private void RenderHelper(RenderParameters renderParameters, Report reportDefinition, Assembly reportAssembly)
		{
			var firstRender = renderParameters.FirstRender;
			var selectedParameterValues = renderParameters.SelectedParameterValues;
			bool processorCreated;

            // Any exception from building data sources or creating the processor goes to
            // CheckIfErrorOccurred, which cancels processing and shows the error, and the method
            // stops.
            try
			{
				SubscribeToApplicationExit();

                IEnumerable<IExternalDataSource> externalDataSources = CreateExternalDataSourceCollection(this.DataSources);

                processorCreated = ProcessingSession.CreateProcessor(
                this.RenderingEngineFactory,
                    externalDataSources,
					reportDefinition,
					reportAssembly);
			}
			catch (Exception ex)
			{
				CheckIfErrorOccurred(ex);
				return;
			}

			if (processorCreated)
			{
                ProcessingSession.SelectedParameterValues = selectedParameterValues;

				// A first render only asks the viewer to check for parameters. Actual processing
				// starts later through ProcessReport on a non-first render.
				if (firstRender)
				{
					_viewer.CheckForReportParameters(true);
				}
				else
				{
					ProcessReport();
				}
			}
		}

		/// <summary>
		/// Both shorter overloads default stopProcessing, then fireRenderingErrorEvent, to true.
		/// </summary>
		public bool CheckIfErrorOccurred(Exception ex)
		{
			return CheckIfErrorOccurred(ex, true);
		}

		public bool CheckIfErrorOccurred(Exception ex, bool stopProcessing)
		{
			return CheckIfErrorOccurred(ex, stopProcessing, true);
		}

        public void ApplyAutoRender()
        {
            // Checked in order: auto-render enabled, valid settings (if invalid, the empty state
            // is shown), no render in progress, and visual readiness. Only then is a first render
            // issued with the bound parameter values.
            if (!_viewer.AutoRender)
            {
                return;
            }

            if (!_viewer.HasValidSettings())
            {
                _viewer.SetVisualState(ViewerTemplate.States.Empty);
                return;
            }

            if (HasProcessingSession() && ProcessingSession.RenderInProgress)
            {
                return;
            }

            if (!this.IsRenderReady)
            {
                return;
            }

            // ReSharper disable ConditionIsAlwaysTrueOrFalse
            _viewer.NotifyReportProcessingRequested();
            // ReSharper restore ConditionIsAlwaysTrueOrFalse
            Render(true, _viewer.GetParameterValuesFromBinding());
        }

		public void Repaginate(PageSettingsData pageSettingsData)
		{
            // Unlike Export, this read of _processingCompleted is not taken under
            // _processingCompletedLock.
            if (!_processingCompleted)
            {
                throw new ReportViewerException(SR.ReportHasNotFinishedLoadingErrorMsg);
            }

			if (this.IsExporting)
			{
				throw new ReportViewerException(Synetors.Reports.Engine.SR.CannotRepaginateAndExportAtTheSameTime);
			}

			if (this.IsPrinting)
			{
				throw new ReportViewerException(Synetors.Reports.Engine.SR.CannotRepaginateAndPrintAtTheSameTime);
			}

			if (!_viewer.HasValidSettings() ||
				!this.IsVisualReady ||
				!this.IsRenderReady)
			{
				return;
			}

		    // Invalid settings also clear the cached page settings, so the next read rebuilds the
		    // defaults.
		    if (!ProcessingSession.ValidPageSettings(pageSettingsData))
            {
                CurrentPageSettingsData = null;
                throw new ReportViewerException(SR.InvalidPageSettingsErrorMsg);
            }

            this.CurrentPageSettingsData = pageSettingsData;
		    
        	_viewer.SetVisualState(ViewerTemplate.States.Loading);
			_viewer.DisableToolbar();
			_isOnErrorState = false;
			_waitingForRender = true; // Because we want to get the first page.

			ClearPageContainer();

			SubscribeToApplicationExit();

			// The repagination flag is set before NotifyProcessingStarted so the viewer event
			// reports repagination. PageAvailable and ProcessingCompleted read the same flag and
			// report it too.
			_repaginating = true;
			_processingCompleted = false;
			_viewer.NotifyProcessingStarted(_repaginating);
            this.ProcessingSession.Repaginate(pageSettingsData);
		}

		public void CancelPrinting()
		{
			// If preparation has not finished, the cancel is reported once as "preparing finished,
			// canceled" and the flag is set. A second cancel, or a cancel after preparation,
			// reports "print finished, canceled" instead.
			_printing = false;

			UnsubscribeFromApplicationExit();
            ProcessingSession.CancelPrinting();

			if (!_printPreparingFinishedRaised)
			{
				_printPreparingFinishedRaised = true;
                _viewer.NotifyPrintPreparingFinished(new PrintPreparingFinishedEventArgs(true));
			}
			else
			{
				_viewer.NotifyPrintFinished(new PrintFinishedEventArgs(true));
			}
		}

        public void CancelExport()
        {
            UnsubscribeFromApplicationExit();
            CollapseExportPanel();
            // The stream is captured before the fields are cleared so the cancel notification can
            // still pass it on. The viewer is notified even when no exporter was running.
            Stream exportStream = _exportStream;

            if (_exporter != null)
            {
                _exporter.CancelExport(null);
                _exporter = null;
                _exportStream = null;
                _exporting = false;
            }

            _viewer.NotifyExportCanceled(null, exportStream);
        }

		public void Cancel()
		{
			// Under _lock, running export and print are cancelled first, then the session is torn
			// down and the empty state is applied on the UI thread.
			lock (_lock)
			{
				if (this.IsExporting)
				{
                    this.CancelExport();
				}
				
				if (this.IsPrinting)
				{
					CancelPrinting();
				}

				CancelProcessing();

				UnsubscribeFromApplicationExit();

                Synetors.Reports.UiThreadHelper.DoInUiThread(
                    SetViewerEmptyState,
                    ex => ex);

				// CancelProcessing set this flag. Clearing it here ends the window in which page
				// events are ignored.
				_cancelingProcessing = false;
			}
		}

        public void PrintWithDialog()
		{
            // Processing must be complete, and no print or export may be running, before the print
            // dialog path starts.
            lock (_processingCompletedLock)
            {
                if (!_processingCompleted)
                {
                    throw new ReportViewerException(SR.ReportHasNotFinishedLoadingErrorMsg);
                }
            }

            if (this.IsPrinting)
			{
				throw new ReportViewerException(SR.PrintInProgressErrorMsg);
			}

            if (this.IsExporting)
			{
				throw new ReportViewerException(Synetors.Reports.Engine.SR.CannotPrintAndExportAtTheSameTime);
			}

            // Resetting this flag makes an early cancel report as a preparation cancel.
            _printPreparingFinishedRaised = false;
			_printing = true;

			SubscribeToApplicationExit();

		    ProcessingSession.Print(CurrentPageSettingsData);
		}

		public void ClosePreview()
        {
			// Cancels everything, clears the definition, which also resets page settings and the
			// processing mode, and disposes the rendering engine factory when it implements
			// IDisposable.
			Cancel();
			ReportDefinition = null;

		    var disposable = this.RenderingEngineFactory as IDisposable;
		    if (disposable != null)
		    {
		        disposable.Dispose();
		    }		}

		public void ParametersReady(IDictionary<string, string> selectedParameterValues)
		{
		    SetViewerLoadingState();
            _viewer.RefreshInternal();
		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Need to catch all exceptions.")]
		public void GetParametersValues(IDictionary<string, string> selectedParameterValues)
		{
			if (!HasProcessingSession() || !this.IsRenderReady)
			{
				return;
			}

			// The result callback runs when the session has produced the parameter list. It
			// validates the list before handing it to the viewer's parameter panel.
			IAsyncReportProcessorAction<IEnumerable<Synetors.Reports.Engine.Parameter>> action = new AsyncReportProcessorAction<IEnumerable<Synetors.Reports.Engine.Parameter>>();
			
			action.Result = parameters =>
								{
									try
									{
										foreach (var parameter in parameters)
										{
											// A parameter that ParameterIsChild reports as a child
											// of another may not also be bound on the viewer,
											// compared by name ignoring case. The first such
											// parameter reports an error and stops the callback.
											if (Synetors.Reports.Engine.Parameter.ParameterIsChild(parameter, parameters))
											{
												if (_viewer.Parameters.Any(x => x.ParameterName.Equals(parameter.Name, StringComparison.OrdinalIgnoreCase)))
												{
													CheckIfErrorOccurred(new ReportViewerException(SR.ParameterBindingsDependencyErrorMsg(parameter.Name)));
													return;
												}
											}
										}

										// If validation of the selected values or loading of the
										// panel throws, the viewer gets the parameter error event
										// and processing is stopped.
										Synetors.Reports.Parameter.ValidateParametersSelectedValues(selectedParameterValues, parameters);
										_viewer.LoadParametersViewModel(parameters);
									}
									catch (Exception ex)
									{
										_viewer.NotifyReportParametersProcessingError(ex);
										CheckIfErrorOccurred(ex);
									}
								};

			// A null error is ignored; only a real exception is reported.
			action.AsyncError = ex =>
									{
										if (ex != null)
										{
											_viewer.NotifyReportParametersProcessingError(ex);
											CheckIfErrorOccurred(ex);
										}
									};

			SetViewerLoadingState();
			ProcessingSession.GetParametersValues(selectedParameterValues, action);
		}

		public bool CanNavigate()
		{
			// Navigation needs the first page to have arrived and at least one known page.
			return !_waitingForRender && TotalPages >= 1; 
		}

		public void CurrentPageChanged(int actualPage, int newPage)
		{
			if (_cancelingProcessing)
			{
				return;
			}

			if (!HasProcessingSession())
			{
				throw new ReportViewerException(SR.ReportProcessingNotStartedErrorMsg);
			}

			// The callback renders the returned page, updates the toolbar's current page and
			// enables zoom on page 1. A null page only clears the cancel marker.
			IAsyncReportProcessorAction action = new AsyncReportProcessorAction<Page>();

			action.Result = page =>
                                {
                                    _cancelPageCompletedEvent = false;

                                    if (page == null)
                                    {
                                        return;
                                    }

                                    // The post-processing need is taken from the page only while
                                    // processing is still running. After completion, the recorded
                                    // value is kept as it was.
                                    if (!_processingCompleted)
                                    {
                                        _pageRequiresPostProcessing = page.Sections.Any(s => s.RequiresPostProcessing);
                                    }

                                    _viewer.Render(page, LoadingPage);

                                    LoadingPage = false;


								    if (page.PageNumber == 1)
								    {
								        _viewer.EnableToolBarZoomButtons();
								    }

								    _viewer.UpdateToolBarCurrentPage(page.PageNumber);
								};

			// On failure, a pending loading state is dropped back to Loaded on the UI thread. The
			// error marks the page event as canceled and is reported without stopping processing.
			action.AsyncError = ex =>
									{
										if (LoadingPage)
										{
											Synetors.Reports.UiThreadHelper.DoInUiThread(() => _viewer.SetVisualState(ViewerTemplate.States.Loaded), e => e);
											LoadingPage = false;
										}

										if (ex != null)
										{
											_cancelPageCompletedEvent = true;
											CheckIfErrorOccurred(ex, false);
										}
									};

			// If we are waiting for a render or we about to wait for one
			// we have to load page 1 (for instance the user focus a textbox instead of clicking the back button). This will only happen when we have more than one page.
			if (newPage < 1 || _waitingForRender)
			{
                GetPageOnce(actualPage, 1, action);
			}
			else if (newPage > TotalPages && TotalPages > 0)
			{
				// Requests beyond the end are clamped to the last page. For example, with
				// TotalPages 5 and newPage 9, page 5 is fetched. With TotalPages 0, a positive
				// newPage matches neither this branch nor the next, so nothing is fetched.
				GetPageOnce(actualPage, TotalPages, action);
			}
			else if (newPage <= TotalPages)
			{
				GetPageOnce(actualPage, newPage, action);
			}
		}

			public void ErrorClosed(object sender, EventArgs e)
			{
				// Leaves the error state and restores whatever visual state the viewer recorded
				// before the error.
				_isOnErrorState = false;
				_viewer.SetVisualState(_viewer.PreviousState);
			}

		#endregion //IViewerStateMachine

		#region Helpers

		#region Error traping

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Needed to catch a COM exception on the Winforms designer")]
		private bool CheckIfErrorOccurred(Exception ex, bool stopProcessing, bool fireRenderingErrorEvent)
		{
			// A null exception means no error and returns false. Any non-null exception returns
			// true, whether or not a handler consumed it.
			if (ex == null)
			{
				return false;
			}

			// An error during repagination drops the cached page settings so the defaults are
			// rebuilt next time.
			if (_repaginating)
			{
				CurrentPageSettingsData = null;
			}
			
			// A stopping error cancels all work before the viewer is told that processing was
			// canceled, and the error is marked as fatal.
			if (stopProcessing)
			{
				Cancel();
				_viewer.NotifyProcessingCanceled(_repaginating, ex);
			}

			ErrorEventArgs eventArgs = new ErrorEventArgs(ex) { IsFatal = stopProcessing };

			// If the viewer's rendering-error handler returns true, the error counts as handled
			// and the error state is not shown.
			if (fireRenderingErrorEvent && NotifyRenderingError(eventArgs))
			{
				return true;
			}
			
			// Both UI transitions are posted to the dispatcher, so they run asynchronously on the
			// UI thread. A fatal error hides the report, and a non-fatal one leaves it visible.
			GetViewerDispatcher().BeginInvoke(new XamReportViewer.GoToErrorStateDelegate(GoToErrorState),stopProcessing);
			EngineException engineException = ex as EngineException;
			ErrorState errorState;
			// If building the error state itself throws, the state is built from that new
			// exception instead, so some error is always shown.
			try
            {
				errorState = engineException == null ? new ErrorState(ex) : new ErrorState(engineException);
			}
			catch (Exception errorStateException)
			{
				errorState = new ErrorState(errorStateException);
			}
			GetViewerDispatcher().BeginInvoke(new XamReportViewer.LoadErrorStateDelegate(_viewer.LoadErrorState), errorState);
			return true;
		}

		#endregion Error traping
        
		#region Report Print Events
        private void ReportPrintServicePrintFinished(object sender, PrintServiceFinishedEventArgs e)
        {
			// Restores the toolbar and the Loaded state whether the print failed, was canceled or
			// succeeded. An error is also routed through non-stopping error handling before the
			// finish event.
			_printing = false;
			_viewer.EnableToolBarNavigationButtons();
            _viewer.EnableToolBarExportButtons();
            _viewer.EnableToolBarZoomButtons();
            _viewer.EnableReportParametersPanelControlSubmitButton();
            _viewer.SetVisualState(ViewerTemplate.States.Loaded);

			UnsubscribeFromApplicationExit();

			if (e.Error != null)
			{
				CheckIfErrorOccurred(e.Error, false);
				_viewer.NotifyPrintFinished(new PrintFinishedEventArgs(e.Error));
			}
			else
			{
				_viewer.NotifyPrintFinished(new PrintFinishedEventArgs(e.Canceled));
			}
        }

        private void ReportPrintServicePrintStarted(object sender, PrintServiceStartedEventArgs e)
        {
			// Printing locks navigation, export, zoom and parameter submission until PrintFinished
			// re-enables them.
			_printing = true;
			_viewer.SetVisualState("Printing");
			_viewer.DisableToolBarNavigationButtons();
			_viewer.DisableToolBarExportButtons();
			_viewer.DisableToolBarZoomButtons();
			_viewer.DisableReportParametersPanelControlSubmitButton();
			_viewer.NotifyPrintStarted(new EventArgs());
        }

        private void ReportPrintServicePageReady(object sender, PrintServicePageReadyEventArgs e)
        {
            // Page-ready events report print progress, marshalled to the UI thread.
            Action action = () => _viewer.ReportPrintProgress(e.PageNumber, e.TotalPages);

            Synetors.Reports.UiThreadHelper.DoInUiThread(action, ex => ex);
        }
		#endregion Report Print Events

		private IDictionary<string, object> ViewerSettings
		{
			get
			{
				// A new dictionary is built on each read, carrying the viewer's dialog styles into
				// the processing session.
				IDictionary<string, object> settings = new Dictionary<string, object> 
				{
					{"ConfirmationDialogStyle", _viewer.ConfirmationDialogStyle},
					{"ChildWindowStyle", _viewer.ChildWindowStyle}
				};

				return settings;
			}
		}

        private void RecreateProcessingSession(bool areLocalSettingsSpecified)
		{
			// Cancel detaches every handler from the old session before the new one is created and
			// subscribed.
			if (HasProcessingSession())
            {
                Cancel();
            }
            
			ProcessingSession = new ProcessingSessionStateMachine(this, _viewer.RenderForPrinting, ViewerSettings)
                                    {
                                        DefinitionUri = this.DefinitionUri,
                                        ServerUri = this.ServerUri,
                                        ReportDefinition = _reportDefinition,
                                        ProcessingMode = areLocalSettingsSpecified
                                                             ? ReportProcessingMode.UseLocalSettings
                                                             : ReportProcessingMode.UsePublishedSettings
                                    };

			// Every handler added here except the two print-dialog ones is removed again in
			// CancelProcessing.
			ProcessingSession.PageAvailable += this.ReportProcessorPageAvailable;
            ProcessingSession.ProcessingCompleted += this.ProcessingCompleted;
			ProcessingSession.CancelProcessingCompleted += this.CancelProcessingCompleted;
            ProcessingSession.PrintStarted += this.ReportPrintServicePrintStarted;
            ProcessingSession.PrintFinished += this.ReportPrintServicePrintFinished;
            ProcessingSession.PageReady += this.ReportPrintServicePageReady;
            ProcessingSession.PrintDialogClosed += this.ReportPrintServicePrintDialogClosed;
            ProcessingSession.PrintDialogOpened += this.ReportPrintServicePrintDialogOpened;
            ProcessingSession.PrintPreparingStarted += this.ReportPrintServicePrintPreparingStarted;
            ProcessingSession.PrintPreparingFinished += this.ReportPrintServicePrintPreparingFinished;
			
			// ViewerStateLogic uses the same session, for example for export and page settings, so
			// it must be updated whenever the session is replaced.
			_viewerStateLogic.ProcessingSession = ProcessingSession;
		}

        private void ReportPrintServicePrintPreparingFinished(object sender, PrintServicePreparingFinishedEventArgs e)
        {
			// Marks preparation as finished, so a later CancelPrinting reports a print
			// cancellation rather than a preparation one.
			_printing = false;
			_printPreparingFinishedRaised = true;
			_viewer.EnableToolBarNavigationButtons();
			_viewer.EnableToolBarExportButtons();
			_viewer.EnableToolBarZoomButtons();
			_viewer.EnableReportParametersPanelControlSubmitButton();
			_viewer.SetVisualState(ViewerTemplate.States.Loaded);

			if (e.Error != null)
			{
				CheckIfErrorOccurred(e.Error, false);
				_viewer.NotifyPrintPreparingFinished(new PrintPreparingFinishedEventArgs(e.Error));
			}
			else
			{
				_viewer.NotifyPrintPreparingFinished(new PrintPreparingFinishedEventArgs(e.Canceled));
			}
        }

        private void ReportPrintServicePrintPreparingStarted(object sender, PrintServicePreparingStartedEventArgs e)
        {
			// The UI changes are marshalled to the UI thread, while the viewer notification runs
			// on the calling thread.
			Action switchToPreparingState = () =>
			{
				_viewer.SetVisualState("PreparingToPrint");
				_viewer.DisableToolBarNavigationButtons();
				_viewer.DisableToolBarExportButtons();
				_viewer.DisableToolBarZoomButtons();
				_viewer.DisableReportParametersPanelControlSubmitButton();
			};

			Synetors.Reports.UiThreadHelper.DoInUiThread(switchToPreparingState, ex => ex);
			_viewer.NotifyPrintPreparingStarted(new EventArgs());
        }

        private void ReportPrintServicePrintDialogOpened(object sender, EventArgs e)
        {
			// Toolbar changes around the print dialog apply only in the Windows Forms host.
			if (!_viewer.IsWindowsFormsContext)
			{
				return;
			}

			_viewer.DisableToolBarExportButtons();
			_viewer.DisableReportParametersPanelControlSubmitButton();
        }

        private void ReportPrintServicePrintDialogClosed(object sender, PrintServicePrintDialogClosedEventArgs e)
        {
			// Canceling the dialog ends printing even outside the Windows Forms host.
			if (e.Canceled)
			{
				_printing = false;
			}

			if (!_viewer.IsWindowsFormsContext)
			{
				return;
			}

			_viewer.EnableToolBarExportButtons();
			_viewer.EnableReportParametersPanelControlSubmitButton();
        }

		private void CancelProcessingHelper(bool settingsChanged, bool cancelOnly)
		{
			// Always cancels. Auto-render follows only when settings changed and the caller did
			// not ask for cancel-only.
			Cancel();

			if (settingsChanged && !cancelOnly)
			{
				ApplyAutoRender();
			}
		}

		private bool HasProcessingSession()
		{
			return !(this.ProcessingSession == null);
		}

		private bool NotifyRenderingError(ErrorEventArgs eventArgs)
		{
			return _viewer.NotifyRenderingError(eventArgs);
		}

		private void ClearPageContainer()
		{
			_viewer.ClearPageContainer();
		}

		private void ProcessReport()
		{
			// Waiting for render makes the first arriving page reset navigation to page 1.
			// Clearing the cancel marker lets that page complete the first render.
			_waitingForRender = true;
			_cancelPageCompletedEvent = false;
			ClearPageContainer();
			_viewer.NotifyProcessingStarted(false);

			if (ProcessingSession != null)
			{
                ProcessingSession.ProcessReport(CurrentPageSettingsData);
			}
		}
        
		private void GetPageOnce(int actualPage, int newPage, IAsyncReportProcessorAction action)
		{
			// Because && binds tighter than ||, this reads as (waiting, a different page, or a
			// stale viewer page) and not already fetching, or else (processing still running and
			// the page needs post-processing). The second clause lets post-processed pages be
			// fetched again even during a fetch.
			if ((_waitingForRender || actualPage != newPage || _viewer.CurrentPage != newPage) && !_gettingPage || (!_processingCompleted && _pageRequiresPostProcessing))
			{
				lock (this._lock)
				{
					_gettingPage = true;
					_viewer.CurrentPage = newPage;

					// The viewer's current page is updated first. The session is queried only when
					// the page actually changes, a render is pending, or the page needs
					// post-processing.
					if (_waitingForRender || actualPage != newPage || (!_processingCompleted && _pageRequiresPostProcessing))
					{
						this.ProcessingSession.GetPage(newPage, action);
					}

					_gettingPage = false;
				}
			}
		}

		private Dispatcher GetViewerDispatcher()
		{
			return _viewer.Dispatcher;
		}

		#region IDisposable Members

		private void Dispose(bool disposing)
		{
			// Idempotent: a second call does nothing. Disposal only cancels processing; it does
			// not remove the application-exit handler.
			if (_disposed)
			{
				return;
			}

			CancelProcessing();
			_cancelingProcessing = false;
			_disposed = true;
		}

		private void CancelProcessing()
		{
			// The session is set to null before its handlers are detached. Any event it still
			// raises then carries a session that no longer matches ProcessingSession and is
			// ignored by PageAvailable.
			_cancelingProcessing = true;

			if (HasProcessingSession())
			{
				var disposableProcessingSession = this.ProcessingSession;
				disposableProcessingSession.Close();
				this.ProcessingSession = null;
				_viewerStateLogic.ProcessingSession = null;
				disposableProcessingSession.PageAvailable -= ReportProcessorPageAvailable;
                disposableProcessingSession.ProcessingCompleted -= ProcessingCompleted;
				disposableProcessingSession.CancelProcessingCompleted -= CancelProcessingCompleted;		
                disposableProcessingSession.PrintStarted -= ReportPrintServicePrintStarted;
                disposableProcessingSession.PrintFinished -= ReportPrintServicePrintFinished;
                disposableProcessingSession.PageReady -= ReportPrintServicePageReady;
                disposableProcessingSession.PrintPreparingStarted -= this.ReportPrintServicePrintPreparingStarted;
                disposableProcessingSession.PrintPreparingFinished -= this.ReportPrintServicePrintPreparingFinished;
				// These flags are reset only when a session existed; without a session, only
				// _cancelingProcessing changes.
				_processingCompleted = false;
				_repaginating = false;
				_exporting = false;
				_downloading = false;
				_downloaded = false;

				if (_exporter != null)
				{
					_exporter.CancelExport(null);
					_exporter = null;
					_exportStream = null;
				}
			}
		}
		#endregion

		private void PageAvailable(bool isFromCurrentProcessor, PageAvailableEventArgs e)
		{
			// Stale-session events, events carrying an error (which are reported) and events
			// during cancellation are dropped.
			if (!isFromCurrentProcessor || CheckIfErrorOccurred(e.Error) || _cancelingProcessing)
			{
				return;
			}

			if (_waitingForRender || _viewer.CurrentPage == 0)
			{
				// Setting 0 before 1 makes the assignment of 1 a change even when the page was
				// already 1. LoadingPage tells the page callback that this render is the first
				// load.
				LoadingPage = true;
				_viewer.CurrentPage = 0;
				_viewer.CurrentPage = 1;

				if (_cancelPageCompletedEvent)
				{
					return;
				}

				_waitingForRender = false; // Handle if only one page, we need to know when to stop requesting rendering more pages.
			}
			
			// The total tracks the highest page number announced so far. For example, after the
			// third page arrives, TotalPages is 3 and navigation is enabled.
			TotalPages = e.PageNumber;

			if (TotalPages > 1)
			{
				_viewer.EnableToolBarNavigationButtons();
			}
			else
			{
				_viewer.DisableToolBarNavigationButtons();
			}

			_viewer.UpdateToolBarTotalPages(TotalPages);

            _viewer.NotifyProcessingProgress(this._repaginating, e.PageNumber);
		}

		private void SetViewerEmptyState()
		{
			_viewer.DisableToolbar();
			_viewer.SetVisualState(ViewerTemplate.States.Empty);
			// Page 0 means no page is shown, which PageAvailable treats as waiting for the first
			// page.
			_viewer.CurrentPage = 0;
			ClearPageContainer();
		}

		private void SetViewerLoadingState()
		{
			_viewer.SetVisualState(ViewerTemplate.States.Loading);
			_viewer.DisableToolbar();
		}

		private void GoToErrorState(bool hideReport)
		{
			_isOnErrorState = true;
			// A stopping error hides the report; a non-stopping one keeps it visible.
			_viewer.SetVisualState(hideReport ? ViewerTemplate.States.FatalErrorOccurred : ViewerTemplate.States.NonFatalErrorOccurred);
		}

		private void ReportProcessorPageAvailable(object sender, ProcessingSessionPageAvailableEventArgs e)
		{
			Dispatcher dispatcher = GetViewerDispatcher();
			// On the UI thread the page is handled directly.
			if (dispatcher.CheckAccess())
            {
                PageAvailable(e.ProcessingSession == this.ProcessingSession, e);
                return;
            }

		    // From another thread, the handler is posted to the UI thread and the calling thread
		    // blocks until it has run, so page events are handled in order.
		    var manualResetEvent = new System.Threading.ManualResetEvent(false);
            dispatcher.BeginInvoke(() =>
			                       	{
			                       		PageAvailable(e.ProcessingSession == this.ProcessingSession, e);
			                       		manualResetEvent.Set();
			                       	});
			manualResetEvent.WaitOne();
		}

		private void CancelProcessingCompleted(object sender, ReportProcessorEventArgs e)
		{
			// Errors from a canceled session go through the default stopping error path.
			CheckIfErrorOccurred(e.Error);
		}

		private void ProcessingCompleted(object sender, ReportProcessorEventArgs e)
		{
            // Completion always drops the exit hook, even when it ends in an error.
            UnsubscribeFromApplicationExit();
			if (this.ProcessingCompletedActionHelper(e.Error))
			{
                lock (this._processingCompletedLock)
				{
					// Completion is applied once per processing run. A page that needed
					// post-processing is requested again on the UI thread before completion is
					// announced.
					if (!_processingCompleted)
					{
						if (_pageRequiresPostProcessing)
						{
							Action action = () => this.CurrentPageChanged(_viewer.CurrentPage, _viewer.CurrentPage);
							Synetors.Reports.UiThreadHelper.DoInUiThread(action, ex => ex);
						}

						_processingCompleted = true;
						_viewer.NotifyProcessingCompleted(_repaginating, TotalPages);
						_repaginating = false;
					}
				}
			}
		}

		private bool ProcessingCompletedActionHelper(Exception ex)
		{
			// An error in the event, or an error state already shown, suppresses completion. The
			// stored error state is consumed so the next run starts clean.
			if (CheckIfErrorOccurred(ex) || _isOnErrorState)
			{
				_isOnErrorState = false;
				return false;
			}

			_viewer.EnableToolBarExportButtons();
			return true;
		}

        private void SubscribeToApplicationExit()
		{
			// Each call adds another handler, and each unsubscribe removes one. Both are skipped
			// outside a WPF Application, such as in a Windows Forms host.
			if (System.Windows.Application.Current != null)
			{
				System.Windows.Application.Current.Exit += ApplicationExit;
			}
		}

		private void UnsubscribeFromApplicationExit()
		{
			if (Application.Current != null)
			{
				// Removal is marshalled to the UI thread because Application events are accessed
				// there.
				Action action = () => System.Windows.Application.Current.Exit -= ApplicationExit;
				Synetors.Reports.UiThreadHelper.DoInUiThread(action, ex => ex);
			}
		}

		private void ApplicationExit(object sender, EventArgs e)
		{
			// On exit, the hook is removed and all running work is canceled.
			UnsubscribeFromApplicationExit();
			Cancel();
		}
        #endregion Helpers

		#region IDisposable Members
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion  

		#region IReportExporterEventsNotifier Members
		public void NotifyExportProgress(int elementsProcessed, int totalElements, bool isSaving)
		{
            // For example, 50 of 200 elements gives 25.0. The same counts are forwarded to the
            // viewer's event.
            double exportProgress = 100 * (double)elementsProcessed / (double)totalElements;
		    _viewer.SetExportProgress(exportProgress);
			_viewer.NotifyExportProgress(elementsProcessed, totalElements, isSaving);
		}

		public void NotifyExportWarning(Exception warning)
        {
            // We are not showing warnings in the SL viewer at this time
        }

		#endregion

        private void CollapseExportPanel()
        {
            // Also re-enables the export buttons that an export may have disabled.
            _viewer.SetVisualState(ViewerTemplate.States.ExportingCollapsed);
            _viewer.EnableToolBarExportButtons();
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
		private class RenderParameters
        {
            /// <summary>
            /// FirstRender may be turned on in Render when no session exists yet.
            /// </summary>
            public bool FirstRender { get; set; }
            public IDictionary<string, string> SelectedParameterValues { get; set; }
        }
    }
}

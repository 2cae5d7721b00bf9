/*
 * Turns a report definition plus selected parameter values into paged output that is kept in a
 * shared instance session, and later serves that output to clients. ProcessReport validates the
 * definition, resolves parameters and data sources, plans the report and builds pages, either on a
 * new foreground thread when a callback is given or on the caller's thread. GetPage, GetPageRange,
 * GetFragments and PageCount then read the session's pages and fragments managers and run
 * post-processing visitors before returning anything. Repaginate reflows the stored fragments with
 * new page settings, and GetParametersValues works out the values each parameter may offer.
 * Cancellation state lives in the session, and errors go to a callback's AsyncError when it has
 * one and are rethrown otherwise.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Reflection;
using Synetors.Reports.Client;
using Synetors.Reports.Engine.Data;
using Synetors.Reports.Expressions;
using Synetors.Reports.Instance;
using Synetors.Reports.Logging;
using Synetors.Reports.Engine.Processing;
using Synetors.Reports.Engine.Pagination;

namespace Synetors.Reports.Engine
{
    /// <summary>
    /// Generates report instances out of report definitions and datasources
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Required, IReportProcessor implementation")]
    internal sealed class ReportProcessor : IReportProcessor
    {
        /// <summary>
        ///     <para>Represents the token that is saved when an error occurred during the parameter processing.</para>
        /// </summary>
        private const string ErrorToken = "#ERROR#";

        /// <summary>
        ///     Logger instance.
        /// </summary>
        private static readonly ILogger Logger = LogManager.GetLogger("Engine");

        /// <summary>
        /// Session shared by the whole processor: it supplies the definition, the pages and
        /// fragments managers, the cancellation status, the stored evaluation context and the
        /// ProcessingFinished flag. Nearly every public member dereferences it.
        /// </summary>
        private readonly IReportInstanceSession _reportInstanceSession;

        /// <summary>
        ///     Connection string provider.
        /// </summary>
        private readonly IConnectionStringProvider _connectionStringProvider;

        /// <summary>
        ///     Type factory used by the expression parse contexts.
        /// </summary>
        private readonly ITypeFactory _typeFactory;

        /// <summary>
        ///     Parameter with which the Report is created.
        /// </summary>
        private IDictionary<string, string> _parameters;

        /// <summary>
        ///     Report instance model builder.
        /// </summary>
        private IReportInstanceModelBuilder _reportBuilder;

        /// <summary>
        ///     Callback for the processing report.
        /// </summary>
        private IAsyncReportProcessorAction<int> _processReportCallback;

        /// <summary>
        ///     Callback for the repagination report.
        /// </summary>
        private IAsyncReportProcessorAction<int> _repaginateCallback;

        /// <summary>
        ///     Page information to be used when paginating.
        /// </summary>
        private PageSettingsData _pageSettingsData;

        /// <summary>
        ///     Stores the CultureInfo that the client used when ProcessReport was called.
        /// </summary>
        private CultureInfo _currentCulture;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportProcessor"/> class.
        /// </summary>
        /// <param name="reportDefinition">The report defintion.</param>
        public ReportProcessor(Report reportDefinition)
        {
            // No session is attached by this constructor, so members that read
            // _reportInstanceSession need an instance built through one of the session
            // constructors.
            this.ReportDefinition = reportDefinition;
            // The null provider is not a null reference, so PrepareSqlDataSources gets past its
            // null check and asks this provider for server connection strings.
            _connectionStringProvider = NullConnectionStringProvider.Instance;
            _typeFactory = new ReflectionTypeFactory();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportProcessor"/> class.
        /// </summary>
        /// <param name="reportInstanceSession">The report instance session.</param>
        public ReportProcessor(IReportInstanceSession reportInstanceSession)
        {
            DataContract.NotNull(reportInstanceSession, "reportInstanceSession");
            _reportInstanceSession = reportInstanceSession;
            this.ReportDefinition = _reportInstanceSession.ReportDefinition;
            _connectionStringProvider = NullConnectionStringProvider.Instance;
            _typeFactory = new ReflectionTypeFactory();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportProcessor"/> class.
        /// </summary>
        /// <param name="reportInstanceSession">The report instance session.</param>
        /// <param name="connectionStringProvider">The connection string provider.</param>
        public ReportProcessor(
            IReportInstanceSession reportInstanceSession,
            IConnectionStringProvider connectionStringProvider) : this(reportInstanceSession)
        {
            // The chained constructor runs first and installs the null provider, which this line
            // then replaces. Passing null here makes PrepareSqlDataSources return at once, so no
            // server connection strings are looked up.
            _connectionStringProvider = connectionStringProvider;
        }


        /// <summary>
        /// Occurs when [process report started].
        /// </summary>
        public event EventHandler<ReportProcessorEventArgs> ProcessReportStarted;

        /// <summary>
        /// Occurs when [process report completed].
        /// </summary>
        public event EventHandler<ReportProcessorEventArgs> ProcessReportCompleted;

        /// <summary>
        /// Occurs when [cancel processing completed].
        /// </summary>
        public event EventHandler<ReportProcessorEventArgs> CancelProcessingCompleted;

        /// <summary>
        /// Occurs when [repagination completed].
        /// </summary>
        public event EventHandler<ReportProcessorEventArgs> RepaginationCompleted;

        /// <summary>
        /// Occurs when [page available].
        /// </summary>
        public event EventHandler<PageAvailableEventArgs> PageAvailable;

        /// <summary>
        /// Gets / sets the report definition
        /// </summary>
        /// <value>The report definition.</value>
        public Report ReportDefinition { get; private set; }

        /// <summary>
        /// Processes the report.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <param name="pageSettingsData">The page settings data.</param>
        /// <param name="callback">The callback.</param>
        public void ProcessReport(
                                    IDictionary<string, string> parameters,
                                    PageSettingsData pageSettingsData,
                                    IAsyncReportProcessorAction<int> callback)
        {
            // Kept in fields because ProcessReportInternal takes no arguments, which lets it serve
            // as a ThreadStart. A second call before the first finishes overwrites these values
            // for both runs.
            _parameters = parameters;
            _processReportCallback = callback;
            _pageSettingsData = pageSettingsData;

            // A non-null callback selects the threaded path. Without one, the work runs inline and
            // exceptions reach the caller.
            if (callback != null)
            {
                // A newly created Thread does not take the caller's CurrentCulture, so the culture
                // is captured here. ProcessReportInternal applies it on the worker and then clears
                // the field.
                _currentCulture = Thread.CurrentThread.CurrentCulture;
                // IsBackground is false, so this worker keeps the process alive until the build
                // finishes or fails.
                var threadStart = new ThreadStart(this.ProcessReportInternal);
                var thread = new Thread(threadStart)
                {
                    Name = "ReportProcessorBackgroundThread",
                    IsBackground = false
                };
                thread.Start();
            }
            else
            {
                // This is the inline path. _processReportCallback is null here, so the catch block
                // in ProcessReportInternal rethrows to this caller.
                ProcessReportInternal();
            }

            // Only the threaded path gets here, because the inline path leaves the callback null.
            // Nothing waits for the worker, so the count is whatever the pages manager holds just
            // after the thread started. Completion is announced separately through
            // ProcessReportCompleted.
            if (_processReportCallback != null && 
                _processReportCallback.Result != null)
            {
                _processReportCallback.Result(_reportInstanceSession.PagesManager.TotalPages);
            }
        }

        /// <summary>
        /// Sync Process Report
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <param name="pageSettingsData">The page settings data.</param>
        public void ProcessReport(
                                    IDictionary<string, string> parameters,
                                    PageSettingsData pageSettingsData)
        {
            // Runs on the caller's thread. ProcessReportInternal still consults
            // _processReportCallback for errors and cancellation, and this overload leaves that
            // field at whatever an earlier call set.
            _parameters = parameters;
            _pageSettingsData = pageSettingsData;

            this.ProcessReportInternal();
        }

        /// <summary>
        /// Cancels the processing.
        /// </summary>
        /// <param name="cleanReportResources">if set to <c>true</c> [clean report resources].</param>
        /// <param name="callback">The callback.</param>
        public void CancelProcessing(
                                        bool cleanReportResources, 
                                        IAsyncReportProcessorAction<bool> callback)
        {
            // Every failure below, including one from session cleanup, is routed to the callback's
            // AsyncError when it exists.
            try
            {
                // The builder is non-null only while a build is running, or after a build left
                // through cancellation or an exception. A successful run sets it back to null.
                // Detaching stops further PageAvailable forwarding from this build.
                if (_reportBuilder != null)
                {
                    _reportBuilder.PageCreatedHandler -= this.PageCreated;
                }

                // Storage is cleaned only on request and only when the session has storage, so a
                // false flag keeps stored report resources.
                if (cleanReportResources && _reportInstanceSession.ReportStorage != null)
                {
                    _reportInstanceSession.ReportStorage.CleanupCurrentSession();
                }

                // cleanup the session
                if (!_reportInstanceSession.Cleanup())
                {
                    // the report processing is still being processed so we request
                    // the cancel and we are done
                    _reportInstanceSession.Cancel();
                }

                // Result(true) means cleanup ran or a cancel was requested. It does not mean
                // processing has stopped; HasEndedCancelProcessing reports that.
                if (callback != null)
                {
                    callback.Result(true);
                }
            }
            catch (Exception ex)
            {
                // Without an AsyncError handler the exception goes back to the caller unchanged.
                if (callback != null && callback.AsyncError != null)
                {
                    callback.AsyncError(ex);
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        ///     Checks if the processing finished (not used).
        /// </summary>
        /// <param name="callback">The callback.</param>
        public void HasEndedProcessing(IAsyncReportProcessorAction<bool> callback)
        {
            // Reports false whatever the session state. The parameterless overload reads the real
            // ProcessingFinished flag.
            DataContract.NotNull(callback, "callback");
            callback.Result(false);
        }

        /// <summary>
        /// Checks if the processing finished.
        /// </summary>
        /// <returns>A <see cref="Boolean"/> value.</returns>
        public bool HasEndedProcessing()
        {
            // ProcessReportInternal and GetParametersValuesHelper set this flag on success.
            // RepaginateCallback clears it at the start and sets it again when it finishes.
            return _reportInstanceSession.ProcessingFinished;
        }

        /// <summary>
        /// Determines whether [has ended repaginating].
        /// </summary>
        /// <returns>
        /// <c>true</c> if [has ended repaginating]; otherwise, <c>false</c>.
        /// </returns>
        public bool HasEndedRepaginating()
        {
            // Reads the same flag as HasEndedProcessing, so the answer cannot tell a repagination
            // apart from a full processing run.
            return _reportInstanceSession.ProcessingFinished;
        }

        /// <summary>
        /// Checks if the cancel processing finished.
        /// </summary>
        /// <param name="callback">The callback.</param>
        /// <exception cref="ArgumentNullException">If callback is passed as null.</exception>
        public void HasEndedCancelProcessing(IAsyncReportProcessorAction<bool> callback)
        {
            // The null check sits outside the try, so a null callback throws to the caller instead
            // of going through AsyncError.
            DataContract.NotNull(callback, "callback");

            try
            {
                // The cancel has ended once the session holds it: the builder stops at its next
                // check and no page is read or announced after it.
                callback.Result(_reportInstanceSession.CancelationStatus.IsCanceled);
            }
            catch (Exception e)
            {
                // at the request of the user, an error occurred during execution
                // so we must transport this exception to client side via asynchronous
                // error parameter
                if (callback.AsyncError != null)
                {
                    callback.AsyncError(e);
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Retrieves the page by page number.
        /// </summary>
        /// <param name="pageNumber">The page number.</param>
        /// <param name="callback">The callback.</param>
        /// <exception cref="ArgumentOutOfRangeException">If pageNumber parameter is wrong.</exception>
        public void GetPage(int pageNumber, IAsyncReportProcessorAction<Page> callback)
        {
            // When the session is cancelled, the method returns before the callback is touched, so
            // neither Result nor AsyncError is ever invoked for this request.
            if (_reportInstanceSession.CancelationStatus.IsCanceled)
            {
                return;
            }

            DataContract.NotNull(pageNumber, "pageNumber");
            DataContract.NotNull(callback, "callback");

            try
            {
                // Post-processing runs on every request before the page is handed over, so each
                // fetch of the same page runs the visitors again.
                Page page = _reportInstanceSession.PagesManager.GetPage(pageNumber);
                PostProcessorHelper(page);
                callback.Result(page);
            }
            catch (Exception e)
            {
                if (callback.AsyncError != null)
                {
                    callback.AsyncError(e);
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Gets the pages for a specified range.
        /// </summary>
        /// <param name="range">The range.</param>
        /// <param name="callback">The callback.</param>
        /// <exception cref="ArgumentNullException">If a param is passed null.</exception>
        /// <exception cref="ArgumentException">If a param is wrong.</exception>
        /// <exception cref="ArgumentOutOfRangeException">If a param is wrong.</exception>
        public void GetPageRange(string range, IAsyncReportProcessorAction<IEnumerable<Page>> callback)
        {
            // As in GetPage, a cancelled session returns without calling the callback.
            if (_reportInstanceSession.CancelationStatus.IsCanceled)
            {
                return;
            }

            DataContract.NotNull(range, "range");
            DataContract.NotNull(callback, "callback");

            try
            {
                int from;
                int to;

                // The range text is parsed against the current TotalPages. A range that cannot be
                // resolved gives an empty sequence rather than an error.
                bool retrieved = Utilities.RetrieveFromAndToBoundariesFromPageRange(
                    range,
                    _reportInstanceSession.PagesManager.TotalPages,
                    out from,
                    out to);
                if (retrieved == false)
                {
                    callback.Result(Enumerable.Empty<Page>());
                    return;
                }
                // GetPageRangeAux is a lazy iterator. Each page is post-processed only when the
                // consumer enumerates it, so an exception from post-processing surfaces in the
                // consumer and not in this catch.
                IEnumerable<Page> pages = _reportInstanceSession.PagesManager.GetPageRange(from, to);
                var serializedPages = GetPageRangeAux(pages);
                callback.Result(serializedPages);
            }
            catch (Exception e)
            {
                if (callback.AsyncError != null)
                {
                    callback.AsyncError(e);
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Gets the fragments of the report.
        /// </summary>
        /// <param name="callback">The callback.</param>
        public void GetFragments(IAsyncReportProcessorAction<IEnumerable<Fragment>> callback)
        {
            if (_reportInstanceSession.CancelationStatus.IsCanceled)
            {
                return;
            }

            DataContract.NotNull(callback, "callback");

            try
            {
                // Also a lazy iterator: fragments are fetched and post-processed while the
                // callback's consumer enumerates them, outside this try block.
                var fragmentsToExport = this.GetFragmentsAux();
                callback.Result(fragmentsToExport);
            }
            catch (Exception e)
            {
                if (callback.AsyncError != null)
                {
                    callback.AsyncError(e);
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Retrieves the number of pages in the report.
        /// </summary>
        /// <param name="callback">The callback.</param>
        /// <exception cref="ArgumentNullException">If a param is passed null.</exception>
        public void PageCount(IAsyncReportProcessorAction<int> callback)
        {
            DataContract.NotNull(callback, "callback");

            try
            {
                // Reads the count at the moment of the call, which can be a partial total while a
                // threaded build is still adding pages.
                int totalPages = _reportInstanceSession.PagesManager.TotalPages;
                callback.Result(totalPages);
            }
            catch (Exception e)
            {
                if (callback.AsyncError != null)
                {
                    callback.AsyncError(e);
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Re-Paginate current session;
        /// </summary>
        /// <param name="pageSettingsData">Page settings</param>
        /// <param name="callback">Async Method Call</param>
        public void Repaginate(PageSettingsData pageSettingsData, IAsyncReportProcessorAction<int> callback)
        {
            // Only the settings are required. A null callback makes repagination run inline.
            DataContract.NotNull(pageSettingsData, "pageSettingsData");

            // Kept in a field because RepaginateCallback, which may run on another thread, reads
            // it for its result and for error routing.
            _repaginateCallback = callback;

            if (callback != null)
            {
                // ParameterizedThreadStart passes the settings as an object, which
                // RepaginateCallback casts back. Unlike ProcessReport, no culture is captured for
                // this thread. It is unnamed and a foreground thread by default.
                var threadStart = new ParameterizedThreadStart(this.RepaginateCallback);
                var thread = new Thread(threadStart);
                thread.Start(pageSettingsData);
            }
            else
            {
                // Inline run. With a null callback any exception is rethrown to this caller.
                RepaginateCallback(pageSettingsData);
            }
        }

        /// <summary>
        /// Retrieves all the parameters and their available values
        /// </summary>
        /// <param name="callback">The callback.</param>
        /// <exception cref="ArgumentNullException">If a param is passed null.</exception>
        public void GetParametersValues(IDictionary<string, string> selectedParametersValues, IAsyncReportProcessorAction<IEnumerable<Parameter>> callback)
        {
            // Checked before the try, so a null callback throws directly instead of going through
            // AsyncError.
            DataContract.NotNull(callback, "callback");
            try
            {
                // Runs synchronously on the caller's thread even though the result is delivered
                // through the callback.
                IEnumerable<Parameter> parameters = GetParametersValuesHelper(selectedParametersValues);

                callback.Result(parameters);
            }
            catch (Exception e)
            {
                if (callback.AsyncError != null)
                {
                    callback.AsyncError(e);
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Closes the processor.
        /// </summary>
        public void CloseProcessor()
        {
        }

        /// <summary>
        /// Request the parameter values for the specified parameters values.
        /// </summary>
        /// <param name="selectedParametersValues">The selected parameters values.</param>
        /// <returns>The Parameters with the available values processed.</returns>
        internal IEnumerable<Parameter> GetParametersValues(IDictionary<string, string> selectedParametersValues)
        {
            // Same work as the callback overload, but exceptions propagate straight to the caller.
            return GetParametersValuesHelper(selectedParametersValues);
        }

        /// <summary>
        /// Returns quietly when the validator finds nothing. Otherwise all findings become children
        /// of one general error, and a ValidationException carrying that error and its message is
        /// thrown, so every problem is reported together rather than only the first.
        /// </summary>
        private static void ValidateReport(IReportItemValidator reportValidator)
        {
            var errors = reportValidator.Validate();

            if (errors.Any() == false)
            {
                return;
            }

            var validationError = new GeneralValidationEngineError(ErrorSeverity.Error);
            validationError.AddChildErrors(errors);
            var validationException = new ValidationException(validationError.Message);
            validationException.AddError(validationError);
            throw validationException;
        }

        /// <summary>
        ///     <para>Retrieves the collection of the ParameterValueExpressions contained in the specified parameter.</para>
        /// </summary>
        /// <param name="currentParameter">The current Parameter.</param>
        /// <param name="processingParameters">The other parameters.</param>
        /// <param name="value">The value to retrieve from the expression.</param>
        /// <param name="selectedParametersValues">The selected parameters values.</param>
        /// <param name="parser">The expression parser.</param>
        /// <param name="evaluationContext">The expression evaluation context.</param>
        /// <returns>The collection of the ParameterValueExpressions contained in the specified parameter.</returns>
        private static string EvaluateParameterValueExpression(
            Parameter currentParameter,
            IEnumerable<Parameter> processingParameters,
            string value,
            IDictionary<string, string> selectedParametersValues,
            IExpressionParser parser,
            IEvaluationContext evaluationContext)
        {
            // Any parse error ends evaluation with ErrorToken, which the caller treats as a failed
            // value.
            var parseResult = parser.ParseExpression(value);
            if (parseResult.Errors.Count() > 0)
            {
                return ReportProcessor.ErrorToken;
            }

            // Collects every member access on parameters in the expression. Each one names a
            // parameter this one depends on.
            var memberExpressionInfo = Utilities.GetParametersMemberAccessExpression(parseResult.Expression);

            bool allParametersSelected = true;
            foreach (var parameterInfo in memberExpressionInfo)
            {
                // The first member must be an identifier naming the parameter. Any other form
                // makes the whole expression fail.
                var parameterIdentifier = parameterInfo.Members[0] as IdentifierLiteral;
                if (parameterIdentifier == null)
                {
                    return ReportProcessor.ErrorToken;
                }

                var parameterName = parameterIdentifier.Value;
                // The name is matched with default string equality, which is ordinal and
                // case-sensitive.
                var parameterParent = processingParameters.Where(x => x.Name.Equals(parameterName)).FirstOrDefault();
                // A null dictionary counts as nothing selected. Every referenced parameter needs
                // an entry before the expression may be evaluated.
                if (selectedParametersValues == null || selectedParametersValues.ContainsKey(parameterName) == false)
                {
                    allParametersSelected = false;
                }

                // The dependency link is recorded before the selection check can return, so a
                // parent learns about this child even when its value cannot be computed yet.
                // ContainsChildParameter keeps repeated references from adding the child twice.
                if (parameterParent != null && parameterParent.ContainsChildParameter(currentParameter) == false)
                {
                    parameterParent.AddChildParameter(currentParameter);
                }
            }

            // Example: an expression that reads parameters A and B while only A is selected links
            // to both parents and then returns ErrorToken here.
            if (allParametersSelected == false)
            {
                return ReportProcessor.ErrorToken;
            }

            var expressionEvaluator = new ExpressionEvaluator(evaluationContext);
            var evaluationResult = expressionEvaluator.Evaluate(parseResult.Expression);
            // No evaluation errors means the result's text form becomes the value. Any error gives
            // ErrorToken.
            if (evaluationResult.Errors.Count() <= 0)
            {
                return evaluationResult.Value.ToString();
            }

            return ReportProcessor.ErrorToken;
        }

        private static void LoadParameterValues(
            Parameter currentParameter,
            IEnumerable<Parameter> processingParameters,
            IEnumerable<ValidParameterValue> parameterValues,
            IDictionary<string, string> selectedParametersValues,
            IExpressionParser parser,
            IEvaluationContext evaluationContext)
        {
            // Set when a value or label expression fails. Once set, the list of available values
            // is emptied at the end.
            bool errorFound = false;

            foreach (var validParameterValue in parameterValues)
            {
                ParameterValuePair parameterValuePair = new ParameterValuePair();

                // Text that does not start with "=" is a literal pair. A leading "=" marks value
                // and label as expressions to evaluate.
                if (validParameterValue.Value.ToString().StartsWith("=", StringComparison.OrdinalIgnoreCase) == false)
                {
                    parameterValuePair.Value = validParameterValue.Value.ToString();
                    parameterValuePair.Label = validParameterValue.Label;
                }
                else
                {
                    // The value is evaluated first. Its label is evaluated only when the value
                    // succeeded, because a failure breaks out of the loop.
                    string value = ReportProcessor.EvaluateParameterValueExpression(
                        currentParameter,
                         processingParameters,
                         validParameterValue.Value.ToString(),
                         selectedParametersValues,
                         parser,
                         evaluationContext);

                    // The comparison ignores case, so an evaluated value whose text matches the
                    // token is also handled as a failure.
                    if (value.Equals(ReportProcessor.ErrorToken, StringComparison.OrdinalIgnoreCase))
                    {
                        errorFound = true;
                        // Stops at the first failing entry. Pairs added before it stay only until
                        // the clear below.
                        break;
                    }
                    else
                    {
                        parameterValuePair.Value = value;
                    }

                    string label = ReportProcessor.EvaluateParameterValueExpression(
                        currentParameter,
                         processingParameters,
                         validParameterValue.Label,
                         selectedParametersValues,
                         parser,
                         evaluationContext);

                    if (label.Equals(ReportProcessor.ErrorToken, StringComparison.OrdinalIgnoreCase))
                    {
                        errorFound = true;
                        break;
                    }
                    else
                    {
                        parameterValuePair.Label = label;
                    }
                }

                // Literal pairs are added with their label as given. Expression pairs are added
                // only after both value and label succeeded.
                currentParameter.AddAvailableValue(parameterValuePair);
            }

            // One failure clears every available value, so the parameter offers nothing rather
            // than a partial list. The null check covers a parameter that never received any
            // value.
            if (errorFound && currentParameter.AvailableValues != null)
            {
                currentParameter.AvailableValues.Clear();
            }
        }

        /// <summary>
        ///     Creates the evaluation context.
        /// </summary>
        /// <returns> IEvaluationContext instance. </returns>
        private IEvaluationContext CreateDataEvaluationContext()
        {
            // Holds only the root localizable item, with no data sources or parameters. The
            // parameter path adds its parameters afterwards through AddParameter.
            var evaluationContextFactory = new EvaluationContextFactory();

            var parseContext = new DataEvaluationContext
            {
                RootLocalizableItem = ReportDefinition
            };

            return evaluationContextFactory.GetEvaluationContext(parseContext, false);
        }

        /// <summary>
        ///     Loads the parameter datasource reference.
        /// </summary>
        /// <param name="currentProcessingParameter">The current Parameter.</param>
        /// <param name="processingParameters">The other parameters.</param>
        /// <param name="selectedParametersValues">The selected parameters.</param>
        /// <param name="dataSourceReference">The Parameter datasource reference.</param>
        /// <param name="reportDataSourceManager">The report datasource manager.</param>
        private void LoadParameterDataSourceReference(
                                                        Parameter currentProcessingParameter,
                                                        IEnumerable<Parameter> processingParameters,
                                                        IDictionary<string, string> selectedParametersValues,
                                                        ParameterDataSourceReference dataSourceReference,
                                                        IReportDataSourceManager reportDataSourceManager)
        {
            // The data source's query parameter names are the parents of this parameter, because
            // their selected values feed the query.
            IEnumerable<string> queryParamters = reportDataSourceManager.GetQueryParameterNames(dataSourceReference.DataSourceName);
            bool allParametersSelected = true;
            if (queryParamters != null)
            {
                foreach (string parentParameterName in queryParamters)
                {
                    // Query parameter names that match no report parameter are skipped and do not
                    // block loading.
                    Parameter parameterParent = processingParameters.Where(x => x.Name.Equals(parentParameterName)).FirstOrDefault();
                    if (parameterParent != null)
                    {
                        // Links the child whether or not the parent has a selection. This path
                        // adds the link without the ContainsChildParameter check used for
                        // expressions.
                        parameterParent.AddChildParameter(currentProcessingParameter);
                        string selectedValue;
                        if (selectedParametersValues != null && selectedParametersValues.TryGetValue(parentParameterName, out selectedValue))
                        {
                            // The parent's selected text is converted to a list by the parent's
                            // type, so the data source query sees that value.
                            parameterParent.SelectedValues = Parameter.GetParameterSelectedValuesList(parameterParent.ParameterType, selectedValue);
                        }
                        else
                        {
                            //// The parameter has no valid values because its dependant parameter is not selected, 
                            //// we need to disable the parameter.
                            allParametersSelected = false;
                            // A missing parent selection disables this parameter. Because of the
                            // check below, the data source is then never read.
                            currentProcessingParameter.Disabled = true;
                        }
                    }
                }
            }

            if (allParametersSelected == false)
            {
                return;
            }

            // The data source is looked up in the definition by exact name. If it is not found,
            // the method returns with no values added and Disabled left as it was.
            var dataSource = ReportDefinition.DataSources.Where(x => x.Name.Equals(dataSourceReference.DataSourceName)).FirstOrDefault();
            
            if (dataSource == null)
            {
                return;
            }

            IReportDataSource dataSourceToProcess = reportDataSourceManager.GetReportDataSource(dataSource);

            // GetEnumerator is read here as a property, and the untyped enumerator yields record
            // objects of any type.
            IEnumerator records = dataSourceToProcess.GetEnumerator;
            while (records.MoveNext())
            {
                var record = records.Current;
                // Members are resolved by reflection for each record, as public instance
                // properties with case ignored. For example, a ValueMember of "id" matches a
                // property named Id.
                var valueProp = record.GetType().GetProperty(dataSourceReference.ValueMember, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                var labelProp = record.GetType().GetProperty(dataSourceReference.LabelMember, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);

                ParameterValuePair parameterValuePair = new ParameterValuePair();
                // A missing property or a null value leaves that side of the pair unset, but the
                // pair is still added.
                if (valueProp != null)
                {
                    var value = valueProp.GetValue(record, null);
                    if (value != null)
                    {
                        parameterValuePair.Value = value.ToString();
                    }
                }

                if (labelProp != null)
                {
                    var value = labelProp.GetValue(record, null);
                    if (value != null)
                    {
                        parameterValuePair.Label = value.ToString();
                    }
                }

                currentProcessingParameter.AddAvailableValue(parameterValuePair);
            }

            if (currentProcessingParameter.AvailableValues == null)
            {
                currentProcessingParameter.Disabled = true;
            }
        }

        /// <summary>
        /// A null page is skipped quietly. The post-processor visits the page and collects its
        /// serialized data sources, and the merge visitor then folds them into the same page. The
        /// order matters because the merge reads what the visit collected.
        /// </summary>
        private void PostProcessorHelper(Page page)
        {
            if (page == null)
            {
                return;
            }

            // A new visitor for each page keeps the collected data sources limited to that page.
            var postProcessor = new PostProcessorVisitor(_reportInstanceSession);
            page.Process(postProcessor);
            var visitor = new DataSourceMergeVisitor(page, postProcessor.SerializedDataSourcesInCurrentPage);
            visitor.VisitEnter();
        }

        private IEnumerable<Page> GetPageRangeAux(IEnumerable<Page> pages)
        {
            foreach (Page page in pages)
            {
                PostProcessorHelper(page);
                yield return page;
            }
        }

        private IEnumerable<Fragment> GetFragmentsAux()
        {
            // The count is read once, and fragments are fetched by 1-based number. With 3
            // fragments the loop asks for 1, 2 and 3.
            int fragmentAmount = _reportInstanceSession.FragmentsManager.TotalFragments;
            // Unlike PostProcessorHelper, a single visitor is shared by every fragment in the
            // sequence.
            var postProcessor = new PostProcessorVisitor(_reportInstanceSession);
            for (int i = 0; i < fragmentAmount; i ++)
            {
                Fragment fragment = _reportInstanceSession.FragmentsManager.GetFragment(i + 1);
                fragment.Process(postProcessor);
                var mergeVisitor = new FragmentDataSourceMergeVisitor(fragment, postProcessor.SerializedDataSourcesInCurrentPage);
                mergeVisitor.VisitEnter();
                yield return fragment;
            }
        }

        /// <summary>
        ///     Creates an evaluation context to the parse.
        /// </summary>
        /// <returns>IEvaluationContext instance. </returns>
        private IEvaluationContext CreateParametersParseEvaluationContext()
        {
            // Builds the parse context for the parameter path. It holds a new parser cache and
            // type-and-name copies of the parameters, with no data sources, unlike
            // GetParserEvaluationContext.
            var evaluationContextFactory = new EvaluationContextFactory();

            var parseContext = new DataParseContext
            {
                Cache = new ParserCache()
            };

            // Notice - We need to create a new set of parameters here, because the instances defined on 
            // the Report are just for definition. Non of their values are important at this point.
            var parameters = new List<Parameter>();
            foreach (var parameter in ReportDefinition.Parameters)
            {
                var newParameter = new Parameter()
                {
                    ParameterType = parameter.DataType,
                    Name = parameter.Name,
                };

                parameters.Add(newParameter);
            }

            parseContext.Parameters = parameters;

            // _typeFactory supplies the types that expressions in this parse context resolve
            // against.
            return evaluationContextFactory.GetParseContext(parseContext, _typeFactory, false);
        }

        /// <summary>
        /// Works out each parameter's available values. Connection strings are prepared, selections
        /// validated, the definition validated, parameters ordered, and then values are filled from
        /// literal or expression lists or from data sources. Dependency links and Disabled flags
        /// are set along the way, and runtime services are disposed on every exit path.
        /// </summary>
        private IEnumerable<Parameter> GetParametersValuesHelper(IDictionary<string, string> selectedParametersValues)
        {
            IRuntimeServices runtimeServices = null;
            try
            {
                List<Parameter> parameterList = new List<Parameter>();
                // With no parameters, the session is marked finished and an empty list is
                // returned, with no validation or data source work.
                if (this.ReportDefinition.Parameters.Any() == false)
                {
                    _reportInstanceSession.ProcessingFinished = true;
                    return parameterList;
                }

                // Server connection strings are filled in before any data source can be queried
                // below.
                this.PrepareSqlDataSources();

                var evaluationContext = CreateParametersParseEvaluationContext();

                var expressionParser = new ExpressionParser(evaluationContext);

                // Selected values are checked against the definition before anything is built from
                // them.
                Synetors.Reports.Parameter.ValidateParametersSelectedValues(selectedParametersValues, ReportDefinition.Parameters);

                // With processingReport false, parameters are added only when the dictionary is
                // non-null, so a null selection gives an empty list and the data context gets no
                // parameters.
                IEnumerable<Parameter> processingParameters = CreateParametersForProcessing(selectedParametersValues, false);

                var dataEvaluationContext = CreateDataEvaluationContext();

                foreach (var parameter in processingParameters)
                {
                    dataEvaluationContext.AddParameter(parameter);
                }

                // Validation uses the parameter parse context, and ValidateReport throws a
                // ValidationException that stops the method before any data source is opened.
                ReportDefinitionValidator reportDefinitionValidator = new ReportDefinitionValidator(
                    ReportDefinition, 
                    new ReportItemValidatorFactory(
                        evaluationContext,
                        ReportDefinition.DataSources, 
                        ReportDefinition.DataSourceName), 
                    true);
                ValidateReport(reportDefinitionValidator);

                // Created from the session's report assembly and disposed in the finally block,
                // whether the method returns or throws.
                runtimeServices = new RuntimeServiceManager(_reportInstanceSession.ReportAssembly);

                IReportDataSourceManager reportDataSourceManager = new ReportDataSourceManager(
                        ReportDefinition,
                        runtimeServices,
                        _reportInstanceSession.ExternalDataSources,
                        dataEvaluationContext,
                        processingParameters,
                        evaluationContext);

                // The comparer, built from the data sources and the data context, fixes the order
                // of parameterList, and the value-loading loop below walks parameters in that
                // order.
                var parameterComparer = new ParameterComparer(ReportDefinition.DataSources, dataEvaluationContext);

                foreach (var parameter in ReportDefinition.Parameters.OrderBy(x => x, parameterComparer))
                {
                    // New Parameter objects are built, so the definition's parameters are never
                    // changed by value loading.
                    Parameter definitionParameter = new Parameter()
                    {
                        ParameterType = parameter.DataType,
                        Name = parameter.Name,
                        Nullable = parameter.Nullable,
                        DisplayName = parameter.DisplayName,
                        Hidden = parameter.Hidden,
                        AllowBlank = parameter.AllowBlank
                    };

                    var defaultValue = parameter.DefaultValue;
                    // A boolean with an empty default gets "False" instead. A string with an empty
                    // default keeps "".
                    if (string.IsNullOrEmpty(defaultValue.ToString()) && parameter.DataType == typeof(bool))
                    {
                        // Treat boolean parameters as if they always have a value, because ParameterType.parse(object) would fail otherwise. // false
                        definitionParameter.DefaultValue = bool.FalseString;
                    }
                    else
                        definitionParameter.DefaultValue = parameter.DefaultValue.ToString();

                    parameterList.Add(definitionParameter);
                }

                // Second pass: fills available values for each parameter in comparer order, using
                // the complete parameterList for dependency lookups.
                foreach (var currentProcessingParameter in parameterList)
                {
                    string parameterName = currentProcessingParameter.Name;
                    // Matched back to its definition ignoring case. A parameter without a
                    // definition or without valid values gets nothing.
                    var parameter = ReportDefinition.Parameters.FirstOrDefault(x => x.Name.Equals(parameterName, StringComparison.OrdinalIgnoreCase));
                    if (parameter == null || parameter.ValidValues == null)
                    {
                        continue;
                    }

                    // Booleans and hidden parameters never get available values.
                    if (parameter.DataType == typeof(bool) || parameter.Hidden == true)
                    {
                        continue;
                    }

                    var parameterValues = parameter.ValidValues.ParameterValues;
                    // A non-empty list of literal or expression values wins, and the data source
                    // reference is used only when that list is empty.
                    if (parameterValues.Count > 0)
                    {
                        LoadParameterValues(
                            currentProcessingParameter, 
                            parameterList,
                            parameterValues,
                            selectedParametersValues,
                            expressionParser,
                            dataEvaluationContext);

                        // A parameter left with no list of available values is disabled.
                        if (currentProcessingParameter.AvailableValues == null)
                        {
                            currentProcessingParameter.Disabled = true;
                        }
                    }
                    else
                    {
                        // A reference without a data source name is ignored, and the parameter
                        // gets no available values.
                        var dataSourceReference = parameter.ValidValues.DataSourceReference;
                        if (dataSourceReference != null && string.IsNullOrEmpty(dataSourceReference.DataSourceName) == false)
                        {
                            this.LoadParameterDataSourceReference(currentProcessingParameter, parameterList, selectedParametersValues, dataSourceReference, reportDataSourceManager);
                        }
                    }
                }

                // Marked finished only on success. Exceptions skip this line and reach the caller
                // after the finally block.
                _reportInstanceSession.ProcessingFinished = true;

                return parameterList;
            }
            finally
            {
                if (runtimeServices != null)
                {
                    runtimeServices.Dispose();
                }
            }
        }

        /// <summary>
        ///     Creates the parameters for processing.
        /// </summary>
        /// <param name="selectedParametersValues">The selected parameters values.</param>
        /// <param name="processingReport">Specifies if the report is processing.</param>
        /// <returns>
        ///     The list of parameters created.
        /// </returns>
        private IEnumerable<Parameter> CreateParametersForProcessing(IDictionary<string, string> selectedParametersValues, bool processingReport)
        {
            // Builds runtime copies of every definition parameter. A selected value always takes
            // priority. Defaults are used only when processingReport is true, and without a
            // default a string that allows blank gets a single empty string, a nullable parameter
            // gets null, and any other parameter throws.
            List<Parameter> parameterList = new List<Parameter>();
            foreach (var parameter in ReportDefinition.Parameters)
            {
                Parameter processingParameter = new Parameter()
                {
                    ParameterType = parameter.DataType,
                    Name = parameter.Name,
                    Nullable = parameter.Nullable,
                    AllowBlank = parameter.AllowBlank
                };

                // Whether key lookup ignores case depends on the comparer of the dictionary the
                // caller passed.
                if (selectedParametersValues != null && selectedParametersValues.ContainsKey(parameter.Name))
                {
                    var value = selectedParametersValues[parameter.Name];
                    processingParameter.SelectedValues = Parameter.GetParameterSelectedValuesList(parameter.DataType, value);
                }
                else if (processingReport)
                {
                    var defaultValue = parameter.DefaultValue;
                    // Example: a non-nullable int parameter with no selection and an empty default
                    // reaches the throw below, and the error names that parameter.
                    if (string.IsNullOrEmpty(defaultValue.ToString()))
                    {
                        if (parameter.AllowBlank && parameter.DataType == typeof(string))
                        {
                            // Treat strings properly ( Allow Blank ).
                            processingParameter.SelectedValues = new List<object>()
                            {
                                string.Empty
                            };
                        }
                        else if (parameter.Nullable)
                        {
                            // Set the selected values as null.
                            processingParameter.SelectedValues = null;
                        }
                        else
                        {
                            // Thrown as an InternalProcessorException that carries the named
                            // error, so the caller can report which parameter lacks a value.
                            var parameterValueEngineError = new ParameterValueEngineError(parameter.Name, ErrorSeverity.Error);
                            var internalProcessorException = new InternalProcessorException(parameterValueEngineError.Message);
                            internalProcessorException.AddError(parameterValueEngineError);
                            throw internalProcessorException;
                        }
                    }
                    else
                    {
                        // A non-empty default is converted by the parameter's type, just like a
                        // selected value.
                        processingParameter.SelectedValues = Parameter.GetParameterSelectedValuesList(parameter.DataType, parameter.DefaultValue.ToString());
                    }
                }

                // A parameter is added when a selection dictionary was given or the report is
                // processing. Otherwise the list stays empty.
                if (selectedParametersValues != null || processingReport)
                {
                    parameterList.Add(processingParameter);
                }
            }

            return parameterList;
        }

        /// <summary>
        /// The full data context for report processing, with data sources and processing
        /// parameters. ProcessReportInternal keeps it in the session, where repagination reuses it.
        /// </summary>
        private IEvaluationContext CreateDataEvaluationContext(IEnumerable<Parameter> parameters)
        {
            var evaluationContextFactory = new EvaluationContextFactory();

            var parseContext = new DataEvaluationContext
            {
                DataSources = ReportDefinition.DataSources,
                Parameters = parameters,
                RootLocalizableItem = ReportDefinition
            };

            return evaluationContextFactory.GetEvaluationContext(parseContext, false);
        }

        /// <summary>
        ///     Gets the expression parser evaluation context.
        /// </summary>
        /// <returns>IEvaluationContext instance.</returns>
        private IEvaluationContext GetParserEvaluationContext()
        {
            // Parse context for report processing. Unlike the parameter version it includes the
            // data sources, so expressions that use them can be checked.
            var evaluationContextFactory = new EvaluationContextFactory();

            var parseContext = new DataParseContext
            {
                DataSources = ReportDefinition.DataSources,
                Cache = new ParserCache()
            };

            // Notice - We need to create a new set of parameters here, because the instances defined on 
            // the Report are just for definition. Non of their values are important at this point.
            var parameters = new List<Parameter>();
            foreach (var parameter in ReportDefinition.Parameters)
            {
                var newParameter = new Parameter()
                {
                    ParameterType = parameter.DataType,
                    Name = parameter.Name,
                };

                parameters.Add(newParameter);
            }

            parseContext.Parameters = parameters;

            return evaluationContextFactory.GetParseContext(parseContext, _typeFactory, false);
        }

        /// <summary>
        ///     Check for cancellation.
        /// </summary>
        /// <returns> A <see cref="Boolean" /> value determining if the user cancelled the processing. </returns>
        private bool CheckForCancellation()
        {
            // Returns false while the session is not cancelled. When it is cancelled, the session
            // is cleaned up and true is returned so the caller stops.
            var cancelationStatus = _reportInstanceSession.CancelationStatus;
            if (cancelationStatus.IsCanceled)
            {
                // The boolean result of Cleanup is ignored here, unlike in CancelProcessing.
                _reportInstanceSession.Cleanup();

                // With a callback, only Result gets the current page count and
                // CancelProcessingCompleted is not raised. Without a callback, the event is raised
                // instead.
                if (_processReportCallback != null)
                {
                    if (_processReportCallback.Result != null)
                    {
                        _processReportCallback.Result(_reportInstanceSession.PagesManager.TotalPages);
                    }

                    return true;
                }

                this.RaiseCancelProcessingCompletedEvent(null);

                return true;
            }

            return false;
        }

        /// <summary>
        ///     Indicates that a page is ready to be rendered
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event arguments. It contains the page information</param>
        private void PageCreated(object sender, PageAvailableEventArgs e)
        {
            // Forwarded with a null sender. On the threaded paths it fires on the worker thread.
            if (PageAvailable != null)
            {
                PageAvailable(null, e);
            }
        }

        /// <summary>
        ///     Raises the process report started event.
        /// </summary>
        /// <param name="error">An exception which occurs during processing.</param>
        private void RaiseProcessReportStartedEvent(Exception error)
        {
            // Like the other Raise methods, this passes a null sender and runs on whichever thread
            // is processing.
            if (ProcessReportStarted != null)
            {
                ProcessReportStarted(
                    null,
                    new ReportProcessorEventArgs(error));
            }
        }

        /// <summary>
        ///     Raises process report completed event.
        /// </summary>
        /// <param name="error">An exception which occurs during processing.</param>
        private void RaiseProcessReportCompletedEvent(Exception error)
        {
            // Raised only after a successful build. Failures go to AsyncError or are thrown
            // instead.
            if (ProcessReportCompleted != null)
            {
                ProcessReportCompleted(
                    null,
                    new ReportProcessorEventArgs(error));
            }
        }

        /// <summary>
        ///     Raises the repagination completed event.
        /// </summary>
        /// <param name="error">An exception which occurs during processing.</param>
        private void RaiseRepaginationCompletedEvent(Exception error)
        {
            // Raised after the repagination result callback and after the session flag and totals
            // are updated.
            if (RepaginationCompleted != null)
            {
                RepaginationCompleted(
                    null,
                    new ReportProcessorEventArgs(error));
            }
        }

        /// <summary>
        ///     Raises close report completed event.
        /// </summary>
        /// <param name="error">An exception which occurs during processing.</param>
        private void RaiseCancelProcessingCompletedEvent(Exception error)
        {
            // Raised only from CheckForCancellation when no process callback exists.
            if (CancelProcessingCompleted != null)
            {
                CancelProcessingCompleted(
                    null,
                    new ReportProcessorEventArgs(error));
            }
        }

        /// <summary>
        ///     Prepares the SQL data sources.
        /// </summary>
        private void PrepareSqlDataSources()
        {
            // A null provider means connection strings are left as the definition gives them.
            if (_connectionStringProvider == null)
            {
                return;
            }

            foreach (var dataSource in ReportDefinition.DataSources)
            {
                var sqlDataSource = dataSource as SqlDataSource;
                // Only SQL sources with an empty connection string and a server location are
                // filled. The definition's own objects are changed, so later calls skip a source
                // that is already filled.
                if (sqlDataSource != null && string.IsNullOrEmpty(sqlDataSource.ConnectionString) && sqlDataSource.ConnectionLocation == ConnectionLocation.Server)
                {
                    ConnectionStringData connectionString = _connectionStringProvider.GetConnectionString(sqlDataSource.ConnectionName, ConnectionLocation.Server);
                    // When the provider has no entry for the name, the source is left unchanged.
                    if (connectionString != null)
                    {
                        sqlDataSource.ConnectionString = connectionString.ConnectionString;
                        sqlDataSource.DataProvider = connectionString.ProviderName;
                    }
                }
            }
        }

        /// <summary>
        ///     The report processor internal.
        /// </summary>
        private void ProcessReportInternal()
        {
            // Runs one full processing pass: validate, build parameters and contexts, plan, build
            // pages, then finalize the session. It checks for cancellation after planning and
            // after building, and disposes runtime services in finally on every exit, including
            // the early returns for cancellation.
            Logger.LogEvent(LogLevel.Debug, LogSR.ReportProcessor_ProcessStart);

            IRuntimeServices runtimeServices = null;
            try
            {
                // Applies the culture captured by the threaded ProcessReport on the worker.
                // Clearing it stops a later inline run from reusing it.
                if (_currentCulture != null)
                {
                    Thread.CurrentThread.CurrentCulture = _currentCulture;
                    _currentCulture = null;
                }

                // Captured before validation and given to Globals.ExecutionTime, so expressions
                // see the time processing started, in local time.
                var executionTime = DateTime.Now;

                // Started fires before validation, so a run that fails validation still raises
                // Started but never Completed.
                this.RaiseProcessReportStartedEvent(null);
                this.PrepareSqlDataSources();

                var evaluationContext = GetParserEvaluationContext();

                var reportDefinitionValidator = new ReportDefinitionValidator(
                    ReportDefinition, 
                    new ReportItemValidatorFactory(
                        evaluationContext,
                        ReportDefinition.DataSources, 
                        ReportDefinition.DataSourceName),
                    false);

                Logger.LogEvent(LogLevel.Debug, LogSR.ReportProcessor_ValidateReport);
                // Throws a ValidationException with every finding, which the catch below routes to
                // the callback or rethrows.
                ReportProcessor.ValidateReport(reportDefinitionValidator);

                Synetors.Reports.Parameter.ValidateParametersSelectedValues(_parameters, ReportDefinition.Parameters);

                Logger.LogEvent(LogLevel.Debug, LogSR.ReportProcessor_CreateParameters);
                // With processingReport true, defaults are applied, and a required parameter
                // without a value throws here.
                IEnumerable<Parameter> processingParameters = CreateParametersForProcessing(_parameters, true);

                Logger.LogEvent(LogLevel.Debug, LogSR.ReportProcessor_CreateDataEvaluationContext);
                IEvaluationContext dataEvaluationContext = CreateDataEvaluationContext(processingParameters);
                dataEvaluationContext.Globals.ExecutionTime = executionTime;

                // Stored on the session so repagination can reuse the same context and update its
                // TotalPages.
                _reportInstanceSession.EvaluationContext = dataEvaluationContext;
                runtimeServices = new RuntimeServiceManager(_reportInstanceSession.ReportAssembly);

                Logger.LogEvent(LogLevel.Debug, LogSR.ReportProcessor_CreateReportDataSourceManager);
                // The parse context is passed as null here, whereas the parameter path passes one.
                var reportDataSourceManager = new ReportDataSourceManager(
                        ReportDefinition,
                        runtimeServices,
                        _reportInstanceSession.ExternalDataSources,
                        dataEvaluationContext,
                        processingParameters,
                        null);

                var reportSchemaManager = new PlanSchemaManager(ReportDefinition);

                Logger.LogEvent(LogLevel.Debug, LogSR.ReportProcessor_CreateReportPlanner);
                // The planner gets the session's cancellation status, so planning work can see a
                // cancel request.
                var planner = PlannerBuilder.GetPlanner(
                    ReportDefinition, 
                    reportSchemaManager, 
                    reportDataSourceManager,
                    dataEvaluationContext, 
                    evaluationContext,
                    _reportInstanceSession.CancelationStatus);

                // The first cancellation check comes after planning and before any page is built.
                if (this.CheckForCancellation())
                {
                    return;
                }

                // Kept in a field so CancelProcessing can detach PageCreated while the build is
                // running.
                _reportBuilder = new ReportInstanceModelBuilder(
                    _reportInstanceSession,
                    reportDataSourceManager,
                    planner,
                    dataEvaluationContext,
                    _reportInstanceSession.CancelationStatus,
                    _pageSettingsData);

                // Subscribed before BuildReport, so pages reach PageAvailable as they are created
                // rather than afterwards.
                _reportBuilder.PageCreatedHandler += this.PageCreated;
                _reportBuilder.BuildReport();

                // The second check follows the build. On this path the builder stays assigned and
                // its handler stays attached.
                if (this.CheckForCancellation())
                {
                    return;
                }

                // The final page count is stored for expressions that use it, and data source
                // references are released after the build.
                dataEvaluationContext.Globals.TotalPages = _reportInstanceSession.PagesManager.TotalPages;
                dataEvaluationContext.ActiveDataSource = null;
                dataEvaluationContext.DataSourceAccessor = null;
                planner.RemoveAllDataSources();

                // Set before the Completed event, so handlers that call HasEndedProcessing see
                // true.
                _reportInstanceSession.ProcessingFinished = true;

                // Once cleared, CancelProcessing no longer detaches a handler from this finished
                // build.
                _reportBuilder = null;

                RaiseProcessReportCompletedEvent(null);

            }
            catch (Exception ex)
            {
                // On the asynchronous path the exception is handed to the callback instead of
                // being thrown on the worker thread.
                if (_processReportCallback != null && _processReportCallback.AsyncError != null)
                {
                    _processReportCallback.AsyncError(ex);
                }
                else
                {
                    throw;
                }
            }
            finally
            {
                // Disposal runs on success, after an exception and after the early returns for
                // cancellation.
                if (runtimeServices != null)
                {
                    runtimeServices.Dispose();
                }
            }
        }

        /// <summary>
        /// Processes the repagination sync vs async.
        /// </summary>
        /// <param name="data">Data in object instance.</param>
        private void RepaginateCallback(object data)
        {
            try
            {
                // Cleared first so HasEndedRepaginating reads false while the work runs. An
                // exception leaves it false.
                _reportInstanceSession.ProcessingFinished = false;

                PageSettingsData pageData = (PageSettingsData)data;

                IPagesManager pagesManager = _reportInstanceSession.PagesManager;
                IFragmentsManager fragmentsManager = _reportInstanceSession.FragmentsManager;
                // Reuses the context stored by ProcessReportInternal, so processing must have
                // reached that step first.
                IEvaluationContext evaluationContext = _reportInstanceSession.EvaluationContext;
                CancelationStatus cancelationStatus = _reportInstanceSession.CancelationStatus;

                var pageSettings = pageData.ToPageSettings();

                // Usable width is the oriented width minus the left and right margins. Example:
                // 800 px with 50 px margins on each side leaves 700 px.
                var w = pageSettings.OrientedWidth.InPixels - pageSettings.Margin.Left.InPixels -
                        pageSettings.Margin.Right.InPixels;

                var h = pageSettings.OrientedHeight.InPixels - pageSettings.Margin.Top.InPixels -
                        pageSettings.Margin.Bottom.InPixels;

                // Zero, negative or NaN space throws before pages are cleared, so the existing
                // pagination survives a rejected setting.
                if (double.IsNaN(w) || w <= 0 ||
                    double.IsNaN(h) || h <= 0)
                {
                    throw new InternalEngineException(SR.NotEnoughSpaceForContentErrorMsg);
                }

                var paginator = new FragmentsPaginator(
                                                        _reportInstanceSession.ReportDefinition,
                                                        fragmentsManager,
                                                        pagesManager,
                                                        cancelationStatus)
                {
                    PageSettings = pageSettings
                };

                // Read before the reset. The fragment whose Position equals this count is flagged
                // as the last. With 4 fragments, Position 4 gets true.
                int fragmentsCount = fragmentsManager.TotalFragments;

                // Subscribed before pages are cleared and rebuilt, so each new page is forwarded
                // to PageAvailable.
                paginator.PageCreatedHandler += this.PageCreated;

                // Reinitialize PageManager
                pagesManager.ClearAll();

                // Clear fragment Paginators
                fragmentsManager.Reset();
                Fragment currentFragment;
                int position;
                // The reset puts the fragment cursor back at the start, and the paginator then
                // gets every fragment in order.
                while (fragmentsManager.MoveNext())
                {
                    currentFragment = fragmentsManager.CurrentFragment;
                    position = currentFragment.Position;
                    paginator.ProcessFragment(currentFragment, position == fragmentsCount);
                }

                // Detached only on success. After an exception the handler stays on this local
                // paginator.
                paginator.PageCreatedHandler -= this.PageCreated;

                // The result goes out before ProcessingFinished and Globals.TotalPages are
                // updated, so a callback that checks those immediately can still see old values.
                if (_repaginateCallback != null && 
                    _repaginateCallback.Result != null)
                {
                    _repaginateCallback.Result(_reportInstanceSession.PagesManager.TotalPages);
                }

                _reportInstanceSession.ProcessingFinished = true;

                evaluationContext.Globals.TotalPages = _reportInstanceSession.PagesManager.TotalPages;
                evaluationContext.ActiveDataSource = null;
                evaluationContext.DataSourceAccessor = null;

                RaiseRepaginationCompletedEvent(null);
            }
            catch (Exception e)
            {
                // With an AsyncError handler the exception is handed over. Otherwise it is
                // rethrown, which on the threaded path happens on the worker thread.
                if (_repaginateCallback != null && 
                    _repaginateCallback.AsyncError != null)
                {
                    _repaginateCallback.AsyncError(e);
                }
                else
                {
                    throw;
                }
            }
        }
    }
}

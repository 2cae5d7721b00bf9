#region using Directives

using System;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Resources;
using System.IO;
using System.Diagnostics.CodeAnalysis;

using Synetors.Reports;
using System.Xml;
using Synetors.Models.Data.Serialization;
using System.Globalization;

#endregion // using Directives

namespace Synetors.Reports.Engine
{
    /// <summary>
    /// Provides functionality for loading report.
    /// </summary>
    internal class ReportLoader : IReportLoader, IDisposable
    {
        #region Fields

        /// <summary>
        /// The timer fires once, this many seconds after a server download starts; a response
        /// arriving later is dropped.
        /// </summary>
        private const int DownloadTimeoutInSeconds = 30;

        private bool _downloaded; // = false;

        private bool _timeoutOccurred; // = false;

        private readonly Uri _reportUri;

        private bool _disposed; // = false;

        private Timer _reportDownloadTimer; // = null;

        private readonly object _timeoutLock = new object();

        #endregion // Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the ReportLoader class.
        /// </summary>
        /// <param name="reportUri">Uri that should be used while loading the report.</param>
        public ReportLoader(Uri reportUri)
        {
            Synetors.Reports.DataContract.NotNull(reportUri, "reportUri");

            this._reportUri = reportUri;
        }

        #endregion // Constructor

        #region Events

        /// <summary>
        /// Occurs when report download completed.
        /// </summary>
        public event EventHandler<ReportDownloadCompletedEventArgs> DownloadCompleted;

        #endregion // Events

        #region Methods

        /// <summary>
        /// Loads report.
        /// </summary>
        public Report LoadReport()
        {
            // Application resources win over the server; the server is asked only when no resource
            // stream was found.
            this.GetReportFromContentOrResource();

            if (this._downloaded == false)
            {
                GetReportFromServer();
            }

            // Always null: the report, or the error, is delivered only through DownloadCompleted,
            // possibly before this returns.
            return null;
        }

        /// <summary>
        /// Loads report assembly.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Need to catch every possible error.")]
        public Assembly LoadAssemblyFromUri()
        {
            // Looks for a "name;component" segment, as in "/Reports;component/a.igr", and loads
            // "Reports.dll" from the package.
            string path = System.Uri.UnescapeDataString(this._reportUri.OriginalString);
            string[] parts = path.Split('/');
            string assemblyPath = null;
            foreach (string part in parts)
            {
                if (part.IndexOf(";component", StringComparison.OrdinalIgnoreCase) > -1)
                {
                    assemblyPath = part.Split(';')[0];
                    break;
                }
            }

            // No ";component" segment means the report is not inside an assembly, so there is
            // nothing to load.
            if (string.IsNullOrEmpty(assemblyPath)) return null;

            try
            {
                var sri = Application.GetResourceStream(new Uri(String.Format(CultureInfo.InvariantCulture, "{0}.dll", assemblyPath), UriKind.Relative));
                Assembly result = null;
                Action actionToDoInUiThread = () =>
                {
                    AssemblyPart part = new AssemblyPart();
                    // AssemblyPart.Load must run on the UI thread, so the result is captured in a
                    // closure.
                    result = part.Load(sri.Stream);
                };

                UiThreadHelper.DoInUiThread(actionToDoInUiThread, ex => ex);

                return result;
            }
            catch
            {
                // Any failure, including a missing dll stream, yields null rather than an
                // exception.
                return null;
            }
        }

        #endregion // Methods

        #region Disposer

        /// <summary>
        /// Releases unused resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion // Disposer

        #region Private Methods

        private void GetReportFromContentOrResource()
        {
            StreamResourceInfo sri = GetResourceStream(this._reportUri);

            if (sri == null)
            {
                // A leading slash can make the lookup fail, so the path is retried as a relative
                // uri without it (an absolute uri stays absolute).
                sri = GetResourceStream(new Uri(this._reportUri.ToString().TrimStart('/'), UriKind.RelativeOrAbsolute));
            }

            if (sri != null)
            {
                // Set before parsing, so LoadReport skips the server even when parsing fails and
                // raises an error.
                _downloaded = true;
                LoadReportFromStream(sri.Stream);
            }
            else
            {
                this._downloaded = false;
            }
        }

        /// <summary>
        /// The application's resource at the uri, or null where there is none: Silverlight answered
        /// null, WPF throws an IOException for a missing resource and an ArgumentException for an
        /// absolute uri that is not pack://application.
        /// </summary>
        private static StreamResourceInfo GetResourceStream(Uri uri)
        {
            try
            {
                return Application.GetResourceStream(uri);
            }
            catch (IOException)
            {
                return null;
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        private void GetReportFromServer()
        {
            // A relative uri is resolved against the application's address, as Silverlight's
            // WebClient did by itself.
            WebClient client = new WebClient { BaseAddress = Application.Current.Host.Source.AbsoluteUri };

            // attach async event.
            client.DownloadStringCompleted += new DownloadStringCompletedEventHandler(this.ClientDownloadStringCompleted);

            // start download.
            client.DownloadStringAsync(new Uri(this._reportUri.ToString().TrimStart('/'), UriKind.RelativeOrAbsolute));

            // start "timeout" timer.
            _timeoutOccurred = false;
            // One-shot timer: a due time with Timeout.Infinite as period.
            _reportDownloadTimer = new Timer(TimeoutOccurred, null, (int)TimeSpan.FromSeconds(DownloadTimeoutInSeconds).TotalMilliseconds, Timeout.Infinite);
        }

        private void TimeoutOccurred(object state)
        {
            lock (_timeoutLock)
            {
                // A download that already finished wins; the timer is only stopped here.
                if (_downloaded)
                {
                    _reportDownloadTimer.Change(Timeout.Infinite, Timeout.Infinite);
                    return;
                }

                Action actionToDoInUiThread = () =>
                {
                    // Set on the UI thread, so a completion handler running later discards its
                    // result.
                    this._timeoutOccurred = true;
                    EngineError error = new ReportDefinitionDownloadTimeoutEngineError(this._reportUri);

                    this.RaiseDownloadCompletedEvent(new ReportLoaderException(error.Message));
                };
                
                Synetors.Reports.UiThreadHelper.DoInUiThread(
                    actionToDoInUiThread,
                    delegate(Exception ex) { return ex; });
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Need to catch everything.")]
        private void LoadReportFromStream(Stream reportStream)
        {
            using (StreamReader streamReader = new StreamReader(reportStream))
            {
                try
                {
                    Report report = DataXmlReader.Load<Report>(
                        streamReader, 
                        new DataXmlReaderSettings(DataXmlFormat.XmlStream)
                    );
                    this.RaiseDownloadCompletedEvent(report);
                }
                catch (Exception ex)
                {
                    EngineError error = new CannotReadReportEngineError(this._reportUri, ex.Message);

                    // try to get version of the report definition
                    // check report version compatibility
                    reportStream.Seek(0, SeekOrigin.Begin);
                    XmlReader xmlReader = XmlReader.Create(reportStream);
                    // Read before the first Read call, so this may be empty; only a non-empty
                    // value that differs from the current version replaces the generic message.
                    string reportVersion = xmlReader.GetAttribute("Version");
                    if (!string.IsNullOrEmpty(reportVersion) && reportVersion != ReportVersion.CurrentVersion.ToString())
                    {
                        error = new CannotReadReportEngineError(this._reportUri, 
                            SR.ReportDefinitionLoadErrorMsg(reportVersion, ReportVersion.CurrentVersion));
                    }

                    ReportLoaderException exception = new ReportLoaderException(error.Message, ex);
                    this.RaiseDownloadCompletedEvent(exception);
                }
            }
        }

        private void ClientDownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            // Shares the lock with TimeoutOccurred so completion and timeout cannot both deliver a
            // result.
            lock (_timeoutLock)
            {
                try
                {
                    // The timer may already be disposed by Dispose; that case is ignored.
                    _reportDownloadTimer.Change(Timeout.Infinite, Timeout.Infinite);
                }
                catch (ObjectDisposedException)
                {
                }

                // After a timeout the error was already raised; the downloaded content is
                // discarded.
                if (_timeoutOccurred)
                {
                    this._downloaded = false;
                    return;
                }

                if (e.Error == null)
                {
                    // The downloaded string is re-encoded as UTF-8 so the same stream parser
                    // serves both sources.
                    Byte[] buffer = UTF8Encoding.UTF8.GetBytes(e.Result);

                    using (MemoryStream reportStream = new MemoryStream(buffer))
                    {
                        this._downloaded = true;

                        this.LoadReportFromStream(reportStream);
                    }
                }
                else
                {
                    this._downloaded = false;

                    EngineError error = new ReportDefinitionNotFoundEngineError(this._reportUri);
                    ReportLoaderException exception = new ReportLoaderException(error.Message);
                    this.RaiseDownloadCompletedEvent(exception);
                }
            }
        }

        private void RaiseDownloadCompletedEvent(Report report)
        {
            // With no subscribers the result is silently lost.
            if (this.DownloadCompleted != null)
            {
                this.DownloadCompleted(this, new ReportDownloadCompletedEventArgs(report, null));
            }
        }

        private void RaiseDownloadCompletedEvent(Exception error)
        {
            if (this.DownloadCompleted != null)
            {
                this.DownloadCompleted(this, new ReportDownloadCompletedEventArgs(null, error));
            }
        }

        private void Dispose(bool disposing)
        {
            // Repeated Dispose calls do nothing.
            if (this._disposed)
            {
                return;
            }

            if (disposing)
            {
                if (_reportDownloadTimer != null)
                {
                    _reportDownloadTimer.Dispose();
                }
            }

            this._disposed = true;
        }

        #endregion // Private Methods
    }

    /// <summary>
    /// Represents errors that occur during loader operations.
    /// </summary>
    public class ReportLoaderException : Exception
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportLoaderException"/> class.
        /// </summary>
        public ReportLoaderException()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportLoaderException"/> class with a specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public ReportLoaderException(String message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportLoaderException"/> class with a specified error message 
        /// and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="exception">The exception that is the cause of the current exception.</param>
        public ReportLoaderException(String message, Exception exception)
            : base(message, exception)
        {
        }

        #endregion // Constructors
    }
}

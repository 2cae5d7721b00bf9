// Stand-in for the report server that 003's ReportProcessorServerAdapter calls through its generated
// WCF client (ReportProcessorService.IReportProcessorService); the server is not in the repo. It
// serves the same contract with the binding the adapter builds (SOAP in WCF's binary encoding over
// HTTP), on this machine only, at the address its caller gives, and does the work with the 007
// engine: one session for each report, processed on the server; pages and fragments written as the
// report writes them and deflated, with the serialized data sources of their charts; parameter
// values, cancel and repagination. A failure goes back as a fault carrying
// ReportProcessorServiceErrorData with the engine errors. Reports named by a URI or path are read
// from the folder it is given.
// Mono's ServiceHost serves this binding, but one request at a time, so that the page count polled
// while a report is processed, or a cancel, would wait for the processing to end: the messages are
// read and written here with WCF's own binary encoder and data contract serializer, and an
// HttpListener answers each request on a thread of its own. The engine asks "the UI thread" for the
// application's assemblies when it loads a type (UiThreadHelper), a thread that a server has not:
// the server's engine thread stands for it, and the engine's work runs there, one operation after
// another; the page count, whether processing has ended, and cancel answer at once.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text;
using System.Threading;
using System.Windows.Threading;
using System.Xml;
using Synetors.Models.Data;
using Synetors.Models.Data.Serialization;
using Synetors.Reports.Client;
using Synetors.Reports.Engine;
using Synetors.Reports.Instance;

namespace Synetors.Reports.Server
{
    /// <summary>
    /// The generated client's contract in the synchronous form a service implements: a request's
    /// action names the operation and its body holds the parameters by name.
    /// </summary>
    internal interface IReportProcessorServer
    {
        ObservableCollection<Engine.Parameter> GetParametersValues(ReportSource reportSource, Dictionary<string, string> selectedParametersValues);

        ReportData CreateSessionForReport(ReportSource reportSource, Dictionary<string, string> settings);

        int ProcessReport(string token, Dictionary<string, string> selectedParameterValues, PageSettingsData pageSettingsData);

        int PageCount(string token);

        ReportPageRange GetPageRange(string token, string range);

        bool HasEndedProcessing(string token);

        void Cancel(string token, bool cleanReportResources);

        int Repaginate(string token, PageSettingsData pageSettingsData);

        ReportFragments GetFragments(string token);
    }

    public sealed class ReportServer : IReportProcessorServer, IDisposable
    {
        private sealed class Session
        {
            public IReportInstanceSession Instance;
            public ReportProcessor Processor;
            public DataXmlWriterSettings WriterSettings;
        }

        private const string Contract = "http://tempuri.org/IReportProcessorService/";
        private const string Tempuri = "http://tempuri.org/";
        private readonly ConcurrentDictionary<string, Session> _sessions = new ConcurrentDictionary<string, Session>();
        private readonly string _reportsFolder;
        private readonly Assembly _reportAssembly;
        private readonly MessageEncoder _encoder = new BinaryMessageEncodingBindingElement().CreateMessageEncoderFactory().Encoder;
        private readonly HttpListener _listener = new HttpListener();
        private readonly BlockingCollection<Action> _engineWork = new BlockingCollection<Action>();
        private readonly Dispatcher _engineDispatcher;

        /// <summary>
        /// Starts serving at a loopback address; reports named by a relative URI or a path are read
        /// from the reports folder, and their object data sources come from the report assembly.
        /// </summary>
        public ReportServer(Uri address, string reportsFolder, Assembly reportAssembly)
        {
            if (!address.IsLoopback)
            {
                throw new ArgumentException("The report server listens on this machine only.", "address");
            }

            _reportsFolder = reportsFolder;
            _reportAssembly = reportAssembly;
            var engine = new Thread(() =>
            {
                foreach (var work in _engineWork.GetConsumingEnumerable())
                {
                    work();
                }
            }) { IsBackground = true, Name = "ReportServerEngine" };
            engine.Start();
            _engineDispatcher = this.OnEngineThread(() => Dispatcher.CurrentDispatcher);
            UiThreadHelper.UiThreadDispatcher = _engineDispatcher;
            _listener.Prefixes.Add(address.GetLeftPart(UriPartial.Authority) + "/");
            _listener.Start();
            this.Accept();
        }

        public void Dispose()
        {
            _listener.Close();
            _engineWork.CompleteAdding();
            if (UiThreadHelper.UiThreadDispatcher == _engineDispatcher)
            {
                UiThreadHelper.UiThreadDispatcher = null;
            }
        }

        private void Accept()
        {
            _listener.BeginGetContext(result =>
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.EndGetContext(result);
                }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    return;
                }

                this.Accept();
                this.Answer(context);
            }, null);
        }

        /// <summary>
        /// Calls the operation that the request's action names with the parameters of its body,
        /// and answers its result, or its fault with the error data, as the client reads them.
        /// </summary>
        private void Answer(HttpListenerContext context)
        {
            var request = _encoder.ReadMessage(context.Request.InputStream, int.MaxValue, context.Request.ContentType);
            var operation = request.Headers.Action.Substring(Contract.Length);
            var method = typeof(IReportProcessorServer).GetMethod(operation);
            Message reply;
            try
            {
                object[] arguments;
                using (var body = request.GetReaderAtBodyContents())
                {
                    body.ReadStartElement(operation, Tempuri);
                    arguments = method.GetParameters().Select(p => new DataContractSerializer(p.ParameterType, p.Name, Tempuri).ReadObject(body)).ToArray();
                }

                var result = method.Invoke(this, arguments);
                reply = Message.CreateMessage(_encoder.MessageVersion, Contract + operation + "Response", new ResultWriter(operation, method.ReturnType, result));
            }
            catch (TargetInvocationException e)
            {
                var fault = (FaultException<ReportProcessorServiceErrorData>)e.InnerException;
                reply = Message.CreateMessage(_encoder.MessageVersion, fault.CreateMessageFault(), Contract + operation + "ReportProcessorServiceErrorDataFault");
            }

            reply.Headers.RelatesTo = request.Headers.MessageId;
            using (var content = new MemoryStream())
            {
                _encoder.WriteMessage(reply, content);
                context.Response.ContentType = _encoder.ContentType;
                context.Response.ContentLength64 = content.Length;
                content.WriteTo(context.Response.OutputStream);
            }

            context.Response.Close();
        }

        /// <summary>
        /// The body of an operation's reply: its result by the operation's name.
        /// </summary>
        private sealed class ResultWriter : BodyWriter
        {
            private readonly string _operation;
            private readonly Type _type;
            private readonly object _result;

            public ResultWriter(string operation, Type type, object result)
                : base(true)
            {
                _operation = operation;
                _type = type;
                _result = result;
            }

            protected override void OnWriteBodyContents(XmlDictionaryWriter writer)
            {
                writer.WriteStartElement(_operation + "Response", Tempuri);
                if (_type != typeof(void))
                {
                    new DataContractSerializer(_type, _operation + "Result", Tempuri).WriteObject(writer, _result);
                }

                writer.WriteEndElement();
            }
        }

        public ObservableCollection<Engine.Parameter> GetParametersValues(ReportSource reportSource, Dictionary<string, string> selectedParametersValues)
        {
            return this.ServeOnEngineThread(() =>
            {
                var processor = new ReportProcessor(ReportInstanceSessionManager.CreateNewLocalSession(this.Load(reportSource), _reportAssembly, null));
                return new ObservableCollection<Engine.Parameter>(Call<IEnumerable<Engine.Parameter>>(cb => processor.GetParametersValues(selectedParametersValues, cb)));
            }, e => new GetParametersEngineError(e));
        }

        public ReportData CreateSessionForReport(ReportSource reportSource, Dictionary<string, string> settings)
        {
            return this.ServeOnEngineThread(() =>
            {
                var report = this.Load(reportSource);
                var instance = ReportInstanceSessionManager.CreateNewLocalSession(report, _reportAssembly, null);
                string dpi;
                if (settings != null && settings.TryGetValue("systemDpi", out dpi))
                {
                    ((ReportInstanceSession)instance).SystemDpi = double.Parse(dpi, CultureInfo.InvariantCulture);
                }

                // Pages point at the report's objects by their ids instead of copying them, as the
                // engine's own page storage writes them; the definition goes with every object's id,
                // so that the client reads the pages against its copy.
                var writerSettings = new DataXmlWriterSettings { ExternalDocuments = new[] { new DataDocument(report) } };
                _sessions[instance.SessionId] = new Session { Instance = instance, Processor = new ReportProcessor(instance), WriterSettings = writerSettings };
                return new ReportData { Token = instance.SessionId, ReportDefinition = DataXmlWriter.SaveToString(report, new DataXmlWriterSettings { GenerateId = true }) };
            }, e => new CreateNewSessionEngineError(e, ErrorSeverity.Fatal));
        }

        /// <summary>
        /// Processes the report to its end and answers its page count; meanwhile the client polls
        /// the count of the pages made so far.
        /// </summary>
        public int ProcessReport(string token, Dictionary<string, string> selectedParameterValues, PageSettingsData pageSettingsData)
        {
            return this.ServeOnEngineThread(() =>
            {
                var session = this.Find(token);
                session.Processor.ProcessReport(selectedParameterValues, pageSettingsData);
                return session.Instance.PagesManager.TotalPages;
            }, e => new ProcessingReportEngineError(e));
        }

        public int PageCount(string token)
        {
            return Serve(() => Call<int>(this.Find(token).Processor.PageCount), e => new GetPageCountEngineError(e, ErrorSeverity.Fatal));
        }

        public ReportPageRange GetPageRange(string token, string range)
        {
            return this.ServeOnEngineThread(() =>
            {
                var session = this.Find(token);
                var result = new ReportPageRange { Pages = new List<byte[]>(), SerializedReportDataSources = new List<SerializedReportDataSource>() };

                // The client's prefetch window may reach past the last page made so far: the
                // range's pages that exist are answered.
                int from, to;
                if (Utilities.RetrieveFromAndToBoundariesFromPageRange(range, int.MaxValue, out from, out to))
                {
                    range = string.Format(CultureInfo.InvariantCulture, "{0}-{1}", from, Math.Min(to, session.Instance.PagesManager.TotalPages));
                }

                // A canceled session answers no pages.
                foreach (var page in Call<IEnumerable<Page>>(cb => session.Processor.GetPageRange(range, cb)) ?? Enumerable.Empty<Page>())
                {
                    result.Pages.Add(Deflate(Encoding.UTF8.GetBytes(DataXmlWriter.SaveToString(page, session.WriterSettings))));
                    AddDataSources(session, page, result.SerializedReportDataSources);
                }

                return result;
            }, e => new GetPageRangeEngineError(e));
        }

        public bool HasEndedProcessing(string token)
        {
            return Serve(() => this.Find(token).Processor.HasEndedProcessing(), e => new ProcessingReportEngineError(e));
        }

        public void Cancel(string token, bool cleanReportResources)
        {
            Serve(() =>
            {
                Call<bool>(cb => this.Find(token).Processor.CancelProcessing(cleanReportResources, cb));
                Session removed;
                return !cleanReportResources || _sessions.TryRemove(token, out removed);
            }, e => new CancelExecutionEngineError(e, ErrorSeverity.Fatal));
        }

        public int Repaginate(string token, PageSettingsData pageSettingsData)
        {
            return this.ServeOnEngineThread(() =>
            {
                var session = this.Find(token);
                session.Processor.Repaginate(pageSettingsData, null);
                return session.Instance.PagesManager.TotalPages;
            }, e => new RepaginateEngineError(e));
        }

        public ReportFragments GetFragments(string token)
        {
            return this.ServeOnEngineThread(() =>
            {
                var session = this.Find(token);
                var result = new ReportFragments { Fragments = new List<byte[]>(), SerializedReportDataSources = new List<SerializedReportDataSource>() };
                foreach (var fragment in Call<IEnumerable<Fragment>>(cb => session.Processor.GetFragments(cb)) ?? Enumerable.Empty<Fragment>())
                {
                    result.Fragments.Add(Deflate(Encoding.UTF8.GetBytes(DataXmlWriter.SaveToString(fragment, session.WriterSettings))));
                    AddDataSources(session, fragment, result.SerializedReportDataSources);
                }

                return result;
            }, e => new GetFragmentsEngineError(e, ErrorSeverity.Fatal));
        }

        private Session Find(string token)
        {
            Session session;
            if (token == null || !_sessions.TryGetValue(token, out session))
            {
                throw new InternalEngineException(new InvalidSessionEngineError(ErrorSeverity.Fatal));
            }

            return session;
        }

        /// <summary>
        /// A report in the request itself, or the file that its URI or path names.
        /// </summary>
        private Report Load(ReportSource reportSource)
        {
            var model = reportSource as ModelReportSource;
            if (model != null)
            {
                return DataXmlReader.LoadFromString<Report>(model.SerializedReport);
            }

            var resource = reportSource as ResourceReportSource;
            var uri = resource != null ? new Uri(resource.ReportPath, UriKind.RelativeOrAbsolute) : ((UriReportSource)reportSource).ReportUri;
            var path = uri.IsAbsoluteUri ? uri.LocalPath : Path.Combine(_reportsFolder, Uri.UnescapeDataString(uri.OriginalString));
            if (!File.Exists(path))
            {
                throw new InternalEngineException(new ReportDefinitionNotFoundEngineError(uri));
            }

            using (var reader = new StreamReader(path))
            {
                return DataXmlReader.Load<Report>(reader, new DataXmlReaderSettings(DataXmlFormat.XmlStream));
            }
        }

        /// <summary>
        /// The serialized data sources of the item's charts that the reply does not hold yet.
        /// </summary>
        private static void AddDataSources(Session session, Instance.ReportItem item, IList<SerializedReportDataSource> dataSources)
        {
            var collector = new PostProcessorVisitor(session.Instance);
            item.Process(collector);
            foreach (var dataSource in collector.SerializedDataSourcesInCurrentPage.Where(d => dataSources.All(s => s.ReportDataSourceId != d.Key)))
            {
                dataSources.Add(new SerializedReportDataSource { ReportDataSourceId = dataSource.Key, ReportDataSource = Deflate(dataSource.Value) });
            }
        }

        private static byte[] Deflate(byte[] data)
        {
            using (var result = new MemoryStream())
            {
                using (var deflate = new DeflateStream(result, CompressionMode.Compress))
                {
                    deflate.Write(data, 0, data.Length);
                }

                return result.ToArray();
            }
        }

        /// <summary>
        /// The engine answers these calls on the caller's thread: the result, or its failure thrown.
        /// </summary>
        private static T Call<T>(Action<IAsyncReportProcessorAction<T>> call)
        {
            T result = default(T);
            Exception error = null;
            call(new AsyncReportProcessorAction<T> { Result = r => result = r, AsyncError = e => error = e });
            if (error != null)
            {
                throw error;
            }

            return result;
        }

        private T OnEngineThread<T>(Func<T> work)
        {
            T result = default(T);
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                _engineWork.Add(() =>
                {
                    try
                    {
                        result = work();
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }

                    done.Set();
                });
                done.Wait();
            }

            if (error != null)
            {
                throw error;
            }

            return result;
        }

        private T ServeOnEngineThread<T>(Func<T> operation, Func<Exception, EngineError> operationError)
        {
            return Serve(() => this.OnEngineThread(operation), operationError);
        }

        /// <summary>
        /// Runs an operation; a failure becomes a fault with the engine's errors, or with the
        /// operation's own error when the engine gave none.
        /// </summary>
        private static T Serve<T>(Func<T> operation, Func<Exception, EngineError> operationError)
        {
            try
            {
                return operation();
            }
            catch (Exception ex)
            {
                var engineException = ex as InternalEngineException ?? new InternalEngineException(operationError(ex));
                throw new FaultException<ReportProcessorServiceErrorData>(new ReportProcessorServiceErrorData(engineException, true), engineException.Message);
            }
        }
    }
}

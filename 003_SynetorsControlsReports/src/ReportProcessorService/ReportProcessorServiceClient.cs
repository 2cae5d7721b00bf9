namespace Synetors.Controls.Reports.ReportProcessorService {
    using System.Net;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class ReportProcessorServiceClient : System.ServiceModel.ClientBase<IReportProcessorService>, IReportProcessorService {
        
        private System.ServiceModel.ClientBase<IReportProcessorService>.BeginOperationDelegate onBeginGetParametersValuesDelegate;

        private System.ServiceModel.ClientBase<IReportProcessorService>.EndOperationDelegate onEndGetParametersValuesDelegate;

        private System.Threading.SendOrPostCallback onGetParametersValuesCompletedDelegate;

        private System.ServiceModel.ClientBase<IReportProcessorService>.BeginOperationDelegate onBeginCreateSessionForReportDelegate;

        private System.ServiceModel.ClientBase<IReportProcessorService>.EndOperationDelegate onEndCreateSessionForReportDelegate;

        private System.Threading.SendOrPostCallback onCreateSessionForReportCompletedDelegate;

        private System.ServiceModel.ClientBase<IReportProcessorService>.BeginOperationDelegate onBeginProcessReportDelegate;

        private System.ServiceModel.ClientBase<IReportProcessorService>.EndOperationDelegate onEndProcessReportDelegate;

        private System.Threading.SendOrPostCallback onProcessReportCompletedDelegate;

        private System.ServiceModel.ClientBase<IReportProcessorService>.BeginOperationDelegate onBeginPageCountDelegate;

        private System.ServiceModel.ClientBase<IReportProcessorService>.EndOperationDelegate onEndPageCountDelegate;

        private System.Threading.SendOrPostCallback onPageCountCompletedDelegate;

        private System.ServiceModel.ClientBase<IReportProcessorService>.BeginOperationDelegate onBeginGetPageRangeDelegate;

        private System.ServiceModel.ClientBase<IReportProcessorService>.EndOperationDelegate onEndGetPageRangeDelegate;

        private System.Threading.SendOrPostCallback onGetPageRangeCompletedDelegate;

        private System.ServiceModel.ClientBase<IReportProcessorService>.BeginOperationDelegate onBeginHasEndedProcessingDelegate;

        private System.ServiceModel.ClientBase<IReportProcessorService>.EndOperationDelegate onEndHasEndedProcessingDelegate;

        private System.Threading.SendOrPostCallback onHasEndedProcessingCompletedDelegate;

        private System.ServiceModel.ClientBase<IReportProcessorService>.BeginOperationDelegate onBeginCancelDelegate;

        private System.ServiceModel.ClientBase<IReportProcessorService>.EndOperationDelegate onEndCancelDelegate;

        private System.Threading.SendOrPostCallback onCancelCompletedDelegate;

        private System.ServiceModel.ClientBase<IReportProcessorService>.BeginOperationDelegate onBeginRepaginateDelegate;

        private System.ServiceModel.ClientBase<IReportProcessorService>.EndOperationDelegate onEndRepaginateDelegate;

        private System.Threading.SendOrPostCallback onRepaginateCompletedDelegate;

        private System.ServiceModel.ClientBase<IReportProcessorService>.BeginOperationDelegate onBeginGetFragmentsDelegate;

        private System.ServiceModel.ClientBase<IReportProcessorService>.EndOperationDelegate onEndGetFragmentsDelegate;

        private System.Threading.SendOrPostCallback onGetFragmentsCompletedDelegate;

        private System.ServiceModel.ClientBase<IReportProcessorService>.BeginOperationDelegate onBeginOpenDelegate;

        private System.ServiceModel.ClientBase<IReportProcessorService>.EndOperationDelegate onEndOpenDelegate;

        private System.Threading.SendOrPostCallback onOpenCompletedDelegate;

        private System.ServiceModel.ClientBase<IReportProcessorService>.BeginOperationDelegate onBeginCloseDelegate;

        private System.ServiceModel.ClientBase<IReportProcessorService>.EndOperationDelegate onEndCloseDelegate;

        private System.Threading.SendOrPostCallback onCloseCompletedDelegate;

        public ReportProcessorServiceClient() {
        }

        public ReportProcessorServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }

        public ReportProcessorServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }

        public ReportProcessorServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }

        public ReportProcessorServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }

        public System.Net.CookieContainer CookieContainer {
            get {
                System.ServiceModel.Channels.IHttpCookieContainerManager httpCookieContainerManager = this.InnerChannel.GetProperty<System.ServiceModel.Channels.IHttpCookieContainerManager>();
                if ((httpCookieContainerManager != null)) {
                    return httpCookieContainerManager.CookieContainer;
                }
                else {
                    return null;
                }
            }
            set {
                System.ServiceModel.Channels.IHttpCookieContainerManager httpCookieContainerManager = this.InnerChannel.GetProperty<System.ServiceModel.Channels.IHttpCookieContainerManager>();
                if ((httpCookieContainerManager != null)) {
                    httpCookieContainerManager.CookieContainer = value;
                }
                else {
                    throw new System.InvalidOperationException("Unable to set the CookieContainer. Please make sure the binding contains an HttpC" +
                            "ookieContainerBindingElement.");
                }
            }
        }

        public event System.EventHandler<GetParametersValuesCompletedEventArgs> GetParametersValuesCompleted;

        public event System.EventHandler<CreateSessionForReportCompletedEventArgs> CreateSessionForReportCompleted;

        public event System.EventHandler<ProcessReportCompletedEventArgs> ProcessReportCompleted;

        public event System.EventHandler<PageCountCompletedEventArgs> PageCountCompleted;

        public event System.EventHandler<GetPageRangeCompletedEventArgs> GetPageRangeCompleted;

        public event System.EventHandler<HasEndedProcessingCompletedEventArgs> HasEndedProcessingCompleted;

        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> CancelCompleted;

        public event System.EventHandler<RepaginateCompletedEventArgs> RepaginateCompleted;

        public event System.EventHandler<GetFragmentsCompletedEventArgs> GetFragmentsCompleted;

        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> OpenCompleted;

        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> CloseCompleted;

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IReportProcessorService.BeginGetParametersValues(Synetors.Reports.Client.ReportSource reportSource, System.Collections.Generic.Dictionary<string, string> selectedParametersValues, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetParametersValues(reportSource, selectedParametersValues, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Collections.ObjectModel.ObservableCollection<Synetors.Reports.Engine.Parameter> IReportProcessorService.EndGetParametersValues(System.IAsyncResult result) {
            return base.Channel.EndGetParametersValues(result);
        }
        
        private System.IAsyncResult OnBeginGetParametersValues(object[] inValues, System.AsyncCallback callback, object asyncState) {
            Synetors.Reports.Client.ReportSource reportSource = ((Synetors.Reports.Client.ReportSource)(inValues[0]));
            System.Collections.Generic.Dictionary<string, string> selectedParametersValues = ((System.Collections.Generic.Dictionary<string, string>)(inValues[1]));
            return ((IReportProcessorService)(this)).BeginGetParametersValues(reportSource, selectedParametersValues, callback, asyncState);
        }
        
        private object[] OnEndGetParametersValues(System.IAsyncResult result) {
            System.Collections.ObjectModel.ObservableCollection<Synetors.Reports.Engine.Parameter> retVal = ((IReportProcessorService)(this)).EndGetParametersValues(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetParametersValuesCompleted(object state) {
            if ((this.GetParametersValuesCompleted != null)) {
                System.ServiceModel.ClientBase<IReportProcessorService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IReportProcessorService>.InvokeAsyncCompletedEventArgs)(state));
                this.GetParametersValuesCompleted(this, new GetParametersValuesCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetParametersValuesAsync(Synetors.Reports.Client.ReportSource reportSource, System.Collections.Generic.Dictionary<string, string> selectedParametersValues) {
            this.GetParametersValuesAsync(reportSource, selectedParametersValues, null);
        }
        
        public void GetParametersValuesAsync(Synetors.Reports.Client.ReportSource reportSource, System.Collections.Generic.Dictionary<string, string> selectedParametersValues, object userState) {
            if ((this.onBeginGetParametersValuesDelegate == null)) {
                this.onBeginGetParametersValuesDelegate = new System.ServiceModel.ClientBase<IReportProcessorService>.BeginOperationDelegate(this.OnBeginGetParametersValues);
            }
            if ((this.onEndGetParametersValuesDelegate == null)) {
                this.onEndGetParametersValuesDelegate = new System.ServiceModel.ClientBase<IReportProcessorService>.EndOperationDelegate(this.OnEndGetParametersValues);
            }
            if ((this.onGetParametersValuesCompletedDelegate == null)) {
                this.onGetParametersValuesCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetParametersValuesCompleted);
            }
            base.InvokeAsync(this.onBeginGetParametersValuesDelegate, new object[] {
                        reportSource,
                        selectedParametersValues}, this.onEndGetParametersValuesDelegate, this.onGetParametersValuesCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IReportProcessorService.BeginCreateSessionForReport(Synetors.Reports.Client.ReportSource reportSource, System.Collections.Generic.Dictionary<string, string> settings, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginCreateSessionForReport(reportSource, settings, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Synetors.Reports.Server.ReportData IReportProcessorService.EndCreateSessionForReport(System.IAsyncResult result) {
            return base.Channel.EndCreateSessionForReport(result);
        }
        
        private System.IAsyncResult OnBeginCreateSessionForReport(object[] inValues, System.AsyncCallback callback, object asyncState) {
            Synetors.Reports.Client.ReportSource reportSource = ((Synetors.Reports.Client.ReportSource)(inValues[0]));
            System.Collections.Generic.Dictionary<string, string> settings = ((System.Collections.Generic.Dictionary<string, string>)(inValues[1]));
            return ((IReportProcessorService)(this)).BeginCreateSessionForReport(reportSource, settings, callback, asyncState);
        }
        
        private object[] OnEndCreateSessionForReport(System.IAsyncResult result) {
            Synetors.Reports.Server.ReportData retVal = ((IReportProcessorService)(this)).EndCreateSessionForReport(result);
            return new object[] {
                    retVal};
        }
        
        private void OnCreateSessionForReportCompleted(object state) {
            if ((this.CreateSessionForReportCompleted != null)) {
                System.ServiceModel.ClientBase<IReportProcessorService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IReportProcessorService>.InvokeAsyncCompletedEventArgs)(state));
                this.CreateSessionForReportCompleted(this, new CreateSessionForReportCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void CreateSessionForReportAsync(Synetors.Reports.Client.ReportSource reportSource, System.Collections.Generic.Dictionary<string, string> settings) {
            this.CreateSessionForReportAsync(reportSource, settings, null);
        }
        
        public void CreateSessionForReportAsync(Synetors.Reports.Client.ReportSource reportSource, System.Collections.Generic.Dictionary<string, string> settings, object userState) {
            if ((this.onBeginCreateSessionForReportDelegate == null)) {
                this.onBeginCreateSessionForReportDelegate = new System.ServiceModel.ClientBase<IReportProcessorService>.BeginOperationDelegate(this.OnBeginCreateSessionForReport);
            }
            if ((this.onEndCreateSessionForReportDelegate == null)) {
                this.onEndCreateSessionForReportDelegate = new System.ServiceModel.ClientBase<IReportProcessorService>.EndOperationDelegate(this.OnEndCreateSessionForReport);
            }
            if ((this.onCreateSessionForReportCompletedDelegate == null)) {
                this.onCreateSessionForReportCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnCreateSessionForReportCompleted);
            }
            base.InvokeAsync(this.onBeginCreateSessionForReportDelegate, new object[] {
                        reportSource,
                        settings}, this.onEndCreateSessionForReportDelegate, this.onCreateSessionForReportCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IReportProcessorService.BeginProcessReport(string token, System.Collections.Generic.Dictionary<string, string> selectedParameterValues, Synetors.Reports.Client.PageSettingsData pageSettingsData, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginProcessReport(token, selectedParameterValues, pageSettingsData, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        int IReportProcessorService.EndProcessReport(System.IAsyncResult result) {
            return base.Channel.EndProcessReport(result);
        }
        
        private System.IAsyncResult OnBeginProcessReport(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string token = ((string)(inValues[0]));
            System.Collections.Generic.Dictionary<string, string> selectedParameterValues = ((System.Collections.Generic.Dictionary<string, string>)(inValues[1]));
            Synetors.Reports.Client.PageSettingsData pageSettingsData = ((Synetors.Reports.Client.PageSettingsData)(inValues[2]));
            return ((IReportProcessorService)(this)).BeginProcessReport(token, selectedParameterValues, pageSettingsData, callback, asyncState);
        }
        
        private object[] OnEndProcessReport(System.IAsyncResult result) {
            int retVal = ((IReportProcessorService)(this)).EndProcessReport(result);
            return new object[] {
                    retVal};
        }
        
        private void OnProcessReportCompleted(object state) {
            if ((this.ProcessReportCompleted != null)) {
                System.ServiceModel.ClientBase<IReportProcessorService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IReportProcessorService>.InvokeAsyncCompletedEventArgs)(state));
                this.ProcessReportCompleted(this, new ProcessReportCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void ProcessReportAsync(string token, System.Collections.Generic.Dictionary<string, string> selectedParameterValues, Synetors.Reports.Client.PageSettingsData pageSettingsData) {
            this.ProcessReportAsync(token, selectedParameterValues, pageSettingsData, null);
        }
        
        public void ProcessReportAsync(string token, System.Collections.Generic.Dictionary<string, string> selectedParameterValues, Synetors.Reports.Client.PageSettingsData pageSettingsData, object userState) {
            if ((this.onBeginProcessReportDelegate == null)) {
                this.onBeginProcessReportDelegate = new System.ServiceModel.ClientBase<IReportProcessorService>.BeginOperationDelegate(this.OnBeginProcessReport);
            }
            if ((this.onEndProcessReportDelegate == null)) {
                this.onEndProcessReportDelegate = new System.ServiceModel.ClientBase<IReportProcessorService>.EndOperationDelegate(this.OnEndProcessReport);
            }
            if ((this.onProcessReportCompletedDelegate == null)) {
                this.onProcessReportCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnProcessReportCompleted);
            }
            base.InvokeAsync(this.onBeginProcessReportDelegate, new object[] {
                        token,
                        selectedParameterValues,
                        pageSettingsData}, this.onEndProcessReportDelegate, this.onProcessReportCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IReportProcessorService.BeginPageCount(string token, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginPageCount(token, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        int IReportProcessorService.EndPageCount(System.IAsyncResult result) {
            return base.Channel.EndPageCount(result);
        }
        
        private System.IAsyncResult OnBeginPageCount(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string token = ((string)(inValues[0]));
            return ((IReportProcessorService)(this)).BeginPageCount(token, callback, asyncState);
        }
        
        private object[] OnEndPageCount(System.IAsyncResult result) {
            int retVal = ((IReportProcessorService)(this)).EndPageCount(result);
            return new object[] {
                    retVal};
        }
        
        private void OnPageCountCompleted(object state) {
            if ((this.PageCountCompleted != null)) {
                System.ServiceModel.ClientBase<IReportProcessorService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IReportProcessorService>.InvokeAsyncCompletedEventArgs)(state));
                this.PageCountCompleted(this, new PageCountCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void PageCountAsync(string token) {
            this.PageCountAsync(token, null);
        }
        
        public void PageCountAsync(string token, object userState) {
            if ((this.onBeginPageCountDelegate == null)) {
                this.onBeginPageCountDelegate = new System.ServiceModel.ClientBase<IReportProcessorService>.BeginOperationDelegate(this.OnBeginPageCount);
            }
            if ((this.onEndPageCountDelegate == null)) {
                this.onEndPageCountDelegate = new System.ServiceModel.ClientBase<IReportProcessorService>.EndOperationDelegate(this.OnEndPageCount);
            }
            if ((this.onPageCountCompletedDelegate == null)) {
                this.onPageCountCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnPageCountCompleted);
            }
            base.InvokeAsync(this.onBeginPageCountDelegate, new object[] {
                        token}, this.onEndPageCountDelegate, this.onPageCountCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IReportProcessorService.BeginGetPageRange(string token, string range, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetPageRange(token, range, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Synetors.Reports.Server.ReportPageRange IReportProcessorService.EndGetPageRange(System.IAsyncResult result) {
            return base.Channel.EndGetPageRange(result);
        }
        
        private System.IAsyncResult OnBeginGetPageRange(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string token = ((string)(inValues[0]));
            string range = ((string)(inValues[1]));
            return ((IReportProcessorService)(this)).BeginGetPageRange(token, range, callback, asyncState);
        }
        
        private object[] OnEndGetPageRange(System.IAsyncResult result) {
            Synetors.Reports.Server.ReportPageRange retVal = ((IReportProcessorService)(this)).EndGetPageRange(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetPageRangeCompleted(object state) {
            if ((this.GetPageRangeCompleted != null)) {
                System.ServiceModel.ClientBase<IReportProcessorService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IReportProcessorService>.InvokeAsyncCompletedEventArgs)(state));
                this.GetPageRangeCompleted(this, new GetPageRangeCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetPageRangeAsync(string token, string range) {
            this.GetPageRangeAsync(token, range, null);
        }
        
        public void GetPageRangeAsync(string token, string range, object userState) {
            if ((this.onBeginGetPageRangeDelegate == null)) {
                this.onBeginGetPageRangeDelegate = new System.ServiceModel.ClientBase<IReportProcessorService>.BeginOperationDelegate(this.OnBeginGetPageRange);
            }
            if ((this.onEndGetPageRangeDelegate == null)) {
                this.onEndGetPageRangeDelegate = new System.ServiceModel.ClientBase<IReportProcessorService>.EndOperationDelegate(this.OnEndGetPageRange);
            }
            if ((this.onGetPageRangeCompletedDelegate == null)) {
                this.onGetPageRangeCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetPageRangeCompleted);
            }
            base.InvokeAsync(this.onBeginGetPageRangeDelegate, new object[] {
                        token,
                        range}, this.onEndGetPageRangeDelegate, this.onGetPageRangeCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IReportProcessorService.BeginHasEndedProcessing(string token, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginHasEndedProcessing(token, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        bool IReportProcessorService.EndHasEndedProcessing(System.IAsyncResult result) {
            return base.Channel.EndHasEndedProcessing(result);
        }
        
        private System.IAsyncResult OnBeginHasEndedProcessing(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string token = ((string)(inValues[0]));
            return ((IReportProcessorService)(this)).BeginHasEndedProcessing(token, callback, asyncState);
        }
        
        private object[] OnEndHasEndedProcessing(System.IAsyncResult result) {
            bool retVal = ((IReportProcessorService)(this)).EndHasEndedProcessing(result);
            return new object[] {
                    retVal};
        }
        
        private void OnHasEndedProcessingCompleted(object state) {
            if ((this.HasEndedProcessingCompleted != null)) {
                System.ServiceModel.ClientBase<IReportProcessorService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IReportProcessorService>.InvokeAsyncCompletedEventArgs)(state));
                this.HasEndedProcessingCompleted(this, new HasEndedProcessingCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void HasEndedProcessingAsync(string token) {
            this.HasEndedProcessingAsync(token, null);
        }
        
        public void HasEndedProcessingAsync(string token, object userState) {
            if ((this.onBeginHasEndedProcessingDelegate == null)) {
                this.onBeginHasEndedProcessingDelegate = new System.ServiceModel.ClientBase<IReportProcessorService>.BeginOperationDelegate(this.OnBeginHasEndedProcessing);
            }
            if ((this.onEndHasEndedProcessingDelegate == null)) {
                this.onEndHasEndedProcessingDelegate = new System.ServiceModel.ClientBase<IReportProcessorService>.EndOperationDelegate(this.OnEndHasEndedProcessing);
            }
            if ((this.onHasEndedProcessingCompletedDelegate == null)) {
                this.onHasEndedProcessingCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnHasEndedProcessingCompleted);
            }
            base.InvokeAsync(this.onBeginHasEndedProcessingDelegate, new object[] {
                        token}, this.onEndHasEndedProcessingDelegate, this.onHasEndedProcessingCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IReportProcessorService.BeginCancel(string token, bool cleanReportResources, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginCancel(token, cleanReportResources, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        void IReportProcessorService.EndCancel(System.IAsyncResult result) {
            base.Channel.EndCancel(result);
        }
        
        private System.IAsyncResult OnBeginCancel(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string token = ((string)(inValues[0]));
            bool cleanReportResources = ((bool)(inValues[1]));
            return ((IReportProcessorService)(this)).BeginCancel(token, cleanReportResources, callback, asyncState);
        }
        
        private object[] OnEndCancel(System.IAsyncResult result) {
            ((IReportProcessorService)(this)).EndCancel(result);
            return null;
        }
        
        private void OnCancelCompleted(object state) {
            if ((this.CancelCompleted != null)) {
                System.ServiceModel.ClientBase<IReportProcessorService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IReportProcessorService>.InvokeAsyncCompletedEventArgs)(state));
                this.CancelCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void CancelAsync(string token, bool cleanReportResources) {
            this.CancelAsync(token, cleanReportResources, null);
        }
        
        public void CancelAsync(string token, bool cleanReportResources, object userState) {
            if ((this.onBeginCancelDelegate == null)) {
                this.onBeginCancelDelegate = new System.ServiceModel.ClientBase<IReportProcessorService>.BeginOperationDelegate(this.OnBeginCancel);
            }
            if ((this.onEndCancelDelegate == null)) {
                this.onEndCancelDelegate = new System.ServiceModel.ClientBase<IReportProcessorService>.EndOperationDelegate(this.OnEndCancel);
            }
            if ((this.onCancelCompletedDelegate == null)) {
                this.onCancelCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnCancelCompleted);
            }
            base.InvokeAsync(this.onBeginCancelDelegate, new object[] {
                        token,
                        cleanReportResources}, this.onEndCancelDelegate, this.onCancelCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IReportProcessorService.BeginRepaginate(string token, Synetors.Reports.Client.PageSettingsData pageSettingsData, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginRepaginate(token, pageSettingsData, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        int IReportProcessorService.EndRepaginate(System.IAsyncResult result) {
            return base.Channel.EndRepaginate(result);
        }
        
        private System.IAsyncResult OnBeginRepaginate(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string token = ((string)(inValues[0]));
            Synetors.Reports.Client.PageSettingsData pageSettingsData = ((Synetors.Reports.Client.PageSettingsData)(inValues[1]));
            return ((IReportProcessorService)(this)).BeginRepaginate(token, pageSettingsData, callback, asyncState);
        }
        
        private object[] OnEndRepaginate(System.IAsyncResult result) {
            int retVal = ((IReportProcessorService)(this)).EndRepaginate(result);
            return new object[] {
                    retVal};
        }
        
        private void OnRepaginateCompleted(object state) {
            if ((this.RepaginateCompleted != null)) {
                System.ServiceModel.ClientBase<IReportProcessorService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IReportProcessorService>.InvokeAsyncCompletedEventArgs)(state));
                this.RepaginateCompleted(this, new RepaginateCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void RepaginateAsync(string token, Synetors.Reports.Client.PageSettingsData pageSettingsData) {
            this.RepaginateAsync(token, pageSettingsData, null);
        }
        
        public void RepaginateAsync(string token, Synetors.Reports.Client.PageSettingsData pageSettingsData, object userState) {
            if ((this.onBeginRepaginateDelegate == null)) {
                this.onBeginRepaginateDelegate = new System.ServiceModel.ClientBase<IReportProcessorService>.BeginOperationDelegate(this.OnBeginRepaginate);
            }
            if ((this.onEndRepaginateDelegate == null)) {
                this.onEndRepaginateDelegate = new System.ServiceModel.ClientBase<IReportProcessorService>.EndOperationDelegate(this.OnEndRepaginate);
            }
            if ((this.onRepaginateCompletedDelegate == null)) {
                this.onRepaginateCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnRepaginateCompleted);
            }
            base.InvokeAsync(this.onBeginRepaginateDelegate, new object[] {
                        token,
                        pageSettingsData}, this.onEndRepaginateDelegate, this.onRepaginateCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IReportProcessorService.BeginGetFragments(string token, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetFragments(token, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Synetors.Reports.Server.ReportFragments IReportProcessorService.EndGetFragments(System.IAsyncResult result) {
            return base.Channel.EndGetFragments(result);
        }
        
        private System.IAsyncResult OnBeginGetFragments(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string token = ((string)(inValues[0]));
            return ((IReportProcessorService)(this)).BeginGetFragments(token, callback, asyncState);
        }
        
        private object[] OnEndGetFragments(System.IAsyncResult result) {
            Synetors.Reports.Server.ReportFragments retVal = ((IReportProcessorService)(this)).EndGetFragments(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetFragmentsCompleted(object state) {
            if ((this.GetFragmentsCompleted != null)) {
                System.ServiceModel.ClientBase<IReportProcessorService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IReportProcessorService>.InvokeAsyncCompletedEventArgs)(state));
                this.GetFragmentsCompleted(this, new GetFragmentsCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetFragmentsAsync(string token) {
            this.GetFragmentsAsync(token, null);
        }
        
        public void GetFragmentsAsync(string token, object userState) {
            if ((this.onBeginGetFragmentsDelegate == null)) {
                this.onBeginGetFragmentsDelegate = new System.ServiceModel.ClientBase<IReportProcessorService>.BeginOperationDelegate(this.OnBeginGetFragments);
            }
            if ((this.onEndGetFragmentsDelegate == null)) {
                this.onEndGetFragmentsDelegate = new System.ServiceModel.ClientBase<IReportProcessorService>.EndOperationDelegate(this.OnEndGetFragments);
            }
            if ((this.onGetFragmentsCompletedDelegate == null)) {
                this.onGetFragmentsCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetFragmentsCompleted);
            }
            base.InvokeAsync(this.onBeginGetFragmentsDelegate, new object[] {
                        token}, this.onEndGetFragmentsDelegate, this.onGetFragmentsCompletedDelegate, userState);
        }
        
        private System.IAsyncResult OnBeginOpen(object[] inValues, System.AsyncCallback callback, object asyncState) {
            return ((System.ServiceModel.ICommunicationObject)(this)).BeginOpen(callback, asyncState);
        }
        
        private object[] OnEndOpen(System.IAsyncResult result) {
            ((System.ServiceModel.ICommunicationObject)(this)).EndOpen(result);
            return null;
        }
        
        private void OnOpenCompleted(object state) {
            if ((this.OpenCompleted != null)) {
                System.ServiceModel.ClientBase<IReportProcessorService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IReportProcessorService>.InvokeAsyncCompletedEventArgs)(state));
                this.OpenCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void OpenAsync() {
            this.OpenAsync(null);
        }
        
        public void OpenAsync(object userState) {
            if ((this.onBeginOpenDelegate == null)) {
                this.onBeginOpenDelegate = new System.ServiceModel.ClientBase<IReportProcessorService>.BeginOperationDelegate(this.OnBeginOpen);
            }
            if ((this.onEndOpenDelegate == null)) {
                this.onEndOpenDelegate = new System.ServiceModel.ClientBase<IReportProcessorService>.EndOperationDelegate(this.OnEndOpen);
            }
            if ((this.onOpenCompletedDelegate == null)) {
                this.onOpenCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnOpenCompleted);
            }
            base.InvokeAsync(this.onBeginOpenDelegate, null, this.onEndOpenDelegate, this.onOpenCompletedDelegate, userState);
        }
        
        private System.IAsyncResult OnBeginClose(object[] inValues, System.AsyncCallback callback, object asyncState) {
            return ((System.ServiceModel.ICommunicationObject)(this)).BeginClose(callback, asyncState);
        }
        
        private object[] OnEndClose(System.IAsyncResult result) {
            ((System.ServiceModel.ICommunicationObject)(this)).EndClose(result);
            return null;
        }
        
        private void OnCloseCompleted(object state) {
            if ((this.CloseCompleted != null)) {
                System.ServiceModel.ClientBase<IReportProcessorService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IReportProcessorService>.InvokeAsyncCompletedEventArgs)(state));
                this.CloseCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void CloseAsync() {
            this.CloseAsync(null);
        }
        
        public void CloseAsync(object userState) {
            if ((this.onBeginCloseDelegate == null)) {
                this.onBeginCloseDelegate = new System.ServiceModel.ClientBase<IReportProcessorService>.BeginOperationDelegate(this.OnBeginClose);
            }
            if ((this.onEndCloseDelegate == null)) {
                this.onEndCloseDelegate = new System.ServiceModel.ClientBase<IReportProcessorService>.EndOperationDelegate(this.OnEndClose);
            }
            if ((this.onCloseCompletedDelegate == null)) {
                this.onCloseCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnCloseCompleted);
            }
            base.InvokeAsync(this.onBeginCloseDelegate, null, this.onEndCloseDelegate, this.onCloseCompletedDelegate, userState);
        }
        
        protected override IReportProcessorService CreateChannel() {
            return new ReportProcessorServiceClientChannel(this);
        }
        
        private class ReportProcessorServiceClientChannel : System.ServiceModel.ClientBase<IReportProcessorService>.ChannelBase<IReportProcessorService>, IReportProcessorService {
            
            public ReportProcessorServiceClientChannel(System.ServiceModel.ClientBase<IReportProcessorService> client) : 
                    base(client) {
            }
            
            public System.IAsyncResult BeginGetParametersValues(Synetors.Reports.Client.ReportSource reportSource, System.Collections.Generic.Dictionary<string, string> selectedParametersValues, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[2];
                _args[0] = reportSource;
                _args[1] = selectedParametersValues;
                System.IAsyncResult _result = base.BeginInvoke("GetParametersValues", _args, callback, asyncState);
                return _result;
            }
            
            public System.Collections.ObjectModel.ObservableCollection<Synetors.Reports.Engine.Parameter> EndGetParametersValues(System.IAsyncResult result) {
                object[] _args = new object[0];
                System.Collections.ObjectModel.ObservableCollection<Synetors.Reports.Engine.Parameter> _result = ((System.Collections.ObjectModel.ObservableCollection<Synetors.Reports.Engine.Parameter>)(base.EndInvoke("GetParametersValues", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginCreateSessionForReport(Synetors.Reports.Client.ReportSource reportSource, System.Collections.Generic.Dictionary<string, string> settings, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[2];
                _args[0] = reportSource;
                _args[1] = settings;
                System.IAsyncResult _result = base.BeginInvoke("CreateSessionForReport", _args, callback, asyncState);
                return _result;
            }
            
            public Synetors.Reports.Server.ReportData EndCreateSessionForReport(System.IAsyncResult result) {
                object[] _args = new object[0];
                Synetors.Reports.Server.ReportData _result = ((Synetors.Reports.Server.ReportData)(base.EndInvoke("CreateSessionForReport", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginProcessReport(string token, System.Collections.Generic.Dictionary<string, string> selectedParameterValues, Synetors.Reports.Client.PageSettingsData pageSettingsData, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[3];
                _args[0] = token;
                _args[1] = selectedParameterValues;
                _args[2] = pageSettingsData;
                System.IAsyncResult _result = base.BeginInvoke("ProcessReport", _args, callback, asyncState);
                return _result;
            }
            
            public int EndProcessReport(System.IAsyncResult result) {
                object[] _args = new object[0];
                int _result = ((int)(base.EndInvoke("ProcessReport", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginPageCount(string token, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = token;
                System.IAsyncResult _result = base.BeginInvoke("PageCount", _args, callback, asyncState);
                return _result;
            }
            
            public int EndPageCount(System.IAsyncResult result) {
                object[] _args = new object[0];
                int _result = ((int)(base.EndInvoke("PageCount", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginGetPageRange(string token, string range, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[2];
                _args[0] = token;
                _args[1] = range;
                System.IAsyncResult _result = base.BeginInvoke("GetPageRange", _args, callback, asyncState);
                return _result;
            }
            
            public Synetors.Reports.Server.ReportPageRange EndGetPageRange(System.IAsyncResult result) {
                object[] _args = new object[0];
                Synetors.Reports.Server.ReportPageRange _result = ((Synetors.Reports.Server.ReportPageRange)(base.EndInvoke("GetPageRange", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginHasEndedProcessing(string token, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = token;
                System.IAsyncResult _result = base.BeginInvoke("HasEndedProcessing", _args, callback, asyncState);
                return _result;
            }
            
            public bool EndHasEndedProcessing(System.IAsyncResult result) {
                object[] _args = new object[0];
                bool _result = ((bool)(base.EndInvoke("HasEndedProcessing", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginCancel(string token, bool cleanReportResources, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[2];
                _args[0] = token;
                _args[1] = cleanReportResources;
                System.IAsyncResult _result = base.BeginInvoke("Cancel", _args, callback, asyncState);
                return _result;
            }
            
            public void EndCancel(System.IAsyncResult result) {
                object[] _args = new object[0];
                base.EndInvoke("Cancel", _args, result);
            }
            
            public System.IAsyncResult BeginRepaginate(string token, Synetors.Reports.Client.PageSettingsData pageSettingsData, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[2];
                _args[0] = token;
                _args[1] = pageSettingsData;
                System.IAsyncResult _result = base.BeginInvoke("Repaginate", _args, callback, asyncState);
                return _result;
            }
            
            public int EndRepaginate(System.IAsyncResult result) {
                object[] _args = new object[0];
                int _result = ((int)(base.EndInvoke("Repaginate", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginGetFragments(string token, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = token;
                System.IAsyncResult _result = base.BeginInvoke("GetFragments", _args, callback, asyncState);
                return _result;
            }
            
            public Synetors.Reports.Server.ReportFragments EndGetFragments(System.IAsyncResult result) {
                object[] _args = new object[0];
                Synetors.Reports.Server.ReportFragments _result = ((Synetors.Reports.Server.ReportFragments)(base.EndInvoke("GetFragments", _args, result)));
                return _result;
            }
        }
    }
}

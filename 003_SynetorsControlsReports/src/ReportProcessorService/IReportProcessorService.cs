namespace Synetors.Controls.Reports.ReportProcessorService {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ReportProcessorService.IReportProcessorService")]
    public interface IReportProcessorService {
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IReportProcessorService/GetParametersValues", ReplyAction="http://tempuri.org/IReportProcessorService/GetParametersValuesResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Synetors.Reports.Server.ReportProcessorServiceErrorData), Action="http://tempuri.org/IReportProcessorService/GetParametersValuesReportProcessorServiceErrorDa" +
            "taFault", Name="ReportProcessorServiceErrorData", Namespace="http://schemas.datacontract.org/2004/07/Synetors.Reports.Server")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Synetors.Reports.Client.ResourceReportSource))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Synetors.Reports.Client.ModelReportSource))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Synetors.Reports.Client.UriReportSource))]
        System.IAsyncResult BeginGetParametersValues(Synetors.Reports.Client.ReportSource reportSource, System.Collections.Generic.Dictionary<string, string> selectedParametersValues, System.AsyncCallback callback, object asyncState);
        
        System.Collections.ObjectModel.ObservableCollection<Synetors.Reports.Engine.Parameter> EndGetParametersValues(System.IAsyncResult result);
        
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Synetors.Reports.Client.UriReportSource))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Synetors.Reports.Client.ResourceReportSource))]
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IReportProcessorService/CreateSessionForReport", ReplyAction="http://tempuri.org/IReportProcessorService/CreateSessionForReportResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Synetors.Reports.Client.ModelReportSource))]
        [System.ServiceModel.FaultContractAttribute(typeof(Synetors.Reports.Server.ReportProcessorServiceErrorData), Action="http://tempuri.org/IReportProcessorService/CreateSessionForReportReportProcessor" +
            "ServiceErrorDataFault", Name="ReportProcessorServiceErrorData", Namespace="http://schemas.datacontract.org/2004/07/Synetors.Reports.Server")]
        System.IAsyncResult BeginCreateSessionForReport(Synetors.Reports.Client.ReportSource reportSource, System.Collections.Generic.Dictionary<string, string> settings, System.AsyncCallback callback, object asyncState);
        
        Synetors.Reports.Server.ReportData EndCreateSessionForReport(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IReportProcessorService/ProcessReport", ReplyAction="http://tempuri.org/IReportProcessorService/ProcessReportResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Synetors.Reports.Server.ReportProcessorServiceErrorData), Action="http://tempuri.org/IReportProcessorService/ProcessReportReportProcessorServiceErrorDataFa" +
            "ult", Name="ReportProcessorServiceErrorData", Namespace="http://schemas.datacontract.org/2004/07/Synetors.Reports.Server")]
        System.IAsyncResult BeginProcessReport(string token, System.Collections.Generic.Dictionary<string, string> selectedParameterValues, Synetors.Reports.Client.PageSettingsData pageSettingsData, System.AsyncCallback callback, object asyncState);
        
        int EndProcessReport(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IReportProcessorService/PageCount", ReplyAction="http://tempuri.org/IReportProcessorService/PageCountResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Synetors.Reports.Server.ReportProcessorServiceErrorData), Action="http://tempuri.org/IReportProcessorService/PageCountReportProcessorServiceErrorData" +
            "Fault", Name="ReportProcessorServiceErrorData", Namespace="http://schemas.datacontract.org/2004/07/Synetors.Reports.Server")]
        System.IAsyncResult BeginPageCount(string token, System.AsyncCallback callback, object asyncState);
        
        int EndPageCount(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IReportProcessorService/GetPageRange", ReplyAction="http://tempuri.org/IReportProcessorService/GetPageRangeResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Synetors.Reports.Server.ReportProcessorServiceErrorData), Action="http://tempuri.org/IReportProcessorService/GetPageRangeReportProcessorServiceErrorD" +
            "ataFault", Name="ReportProcessorServiceErrorData", Namespace="http://schemas.datacontract.org/2004/07/Synetors.Reports.Server")]
        System.IAsyncResult BeginGetPageRange(string token, string range, System.AsyncCallback callback, object asyncState);
        
        Synetors.Reports.Server.ReportPageRange EndGetPageRange(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IReportProcessorService/HasEndedProcessing", ReplyAction="http://tempuri.org/IReportProcessorService/HasEndedProcessingResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Synetors.Reports.Server.ReportProcessorServiceErrorData), Action="http://tempuri.org/IReportProcessorService/HasEndedProcessingReportProcessorS" +
            "erviceErrorDataFault", Name="ReportProcessorServiceErrorData", Namespace="http://schemas.datacontract.org/2004/07/Synetors.Reports.Server")]
        System.IAsyncResult BeginHasEndedProcessing(string token, System.AsyncCallback callback, object asyncState);
        
        bool EndHasEndedProcessing(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IReportProcessorService/Cancel", ReplyAction="http://tempuri.org/IReportProcessorService/CancelResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Synetors.Reports.Server.ReportProcessorServiceErrorData), Action="http://tempuri.org/IReportProcessorService/CancelReportProcessorServiceErrorDataFaul" +
            "t", Name="ReportProcessorServiceErrorData", Namespace="http://schemas.datacontract.org/2004/07/Synetors.Reports.Server")]
        System.IAsyncResult BeginCancel(string token, bool cleanReportResources, System.AsyncCallback callback, object asyncState);
        
        void EndCancel(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IReportProcessorService/Repaginate", ReplyAction="http://tempuri.org/IReportProcessorService/RepaginateResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Synetors.Reports.Server.ReportProcessorServiceErrorData), Action="http://tempuri.org/IReportProcessorService/RepaginateReportProcessorServiceErr" +
            "orDataFault", Name="ReportProcessorServiceErrorData", Namespace="http://schemas.datacontract.org/2004/07/Synetors.Reports.Server")]
        System.IAsyncResult BeginRepaginate(string token, Synetors.Reports.Client.PageSettingsData pageSettingsData, System.AsyncCallback callback, object asyncState);
        
        int EndRepaginate(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IReportProcessorService/GetFragments", ReplyAction="http://tempuri.org/IReportProcessorService/GetFragmentsResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Synetors.Reports.Server.ReportProcessorServiceErrorData), Action="http://tempuri.org/IReportProcessorService/GetFragmentsReportProcessorServ" +
            "iceErrorDataFault", Name="ReportProcessorServiceErrorData", Namespace="http://schemas.datacontract.org/2004/07/Synetors.Reports.Server")]
        System.IAsyncResult BeginGetFragments(string token, System.AsyncCallback callback, object asyncState);
        
        Synetors.Reports.Server.ReportFragments EndGetFragments(System.IAsyncResult result);
    }
}

namespace Synetors.Reports.Engine
{
    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Naming", "CA1724:TypeNamesShouldNotMatchNamespaces")]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("DMKSoftware.CodeGenerators.Tools.StronglyTypedResourceBuilderEx", "2.6.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class SR
    {
        private static global::System.Resources.ResourceManager _resourceManager;
        private static object _internalSyncObject;
        private static global::System.Globalization.CultureInfo _resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public SR()
        {
        }

        public static object InternalSyncObject
        {
            get
            {
                if (object.ReferenceEquals(_internalSyncObject, null))
                {
                    global::System.Threading.Interlocked.CompareExchange(ref _internalSyncObject, new object(), null);
                }
                return _internalSyncObject;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(_resourceManager, null))
                {
                    global::System.Threading.Monitor.Enter(InternalSyncObject);
                    try
                    {
                        if (object.ReferenceEquals(_resourceManager, null))
                        {
                            global::System.Threading.Interlocked.Exchange(ref _resourceManager, new global::System.Resources.ResourceManager("Synetors.Reports.Engine.SR", typeof(SR).Assembly));
                        }
                    }
                    finally
                    {
                        global::System.Threading.Monitor.Exit(InternalSyncObject);
                    }
                }
                return _resourceManager;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return _resourceCulture;
            }
            set
            {
                _resourceCulture = value;
            }
        }

        public static string BadSplittedSequence
        {
            get
            {
                return ResourceManager.GetString("BadSplittedSequence", _resourceCulture);
            }
        }

        public static string CancelErrorMsg
        {
            get
            {
                return ResourceManager.GetString("CancelErrorMsg", _resourceCulture);
            }
        }

        public static string CannotChangePropertyErrorMsg
        {
            get
            {
                return ResourceManager.GetString("CannotChangePropertyErrorMsg", _resourceCulture);
            }
        }

        public static string CannotCreateRecordsCollectionErrorMsg
        {
            get
            {
                return ResourceManager.GetString("CannotCreateRecordsCollectionErrorMsg", _resourceCulture);
            }
        }

        public static string CannotPrintAndExportAtTheSameTime
        {
            get
            {
                return ResourceManager.GetString("CannotPrintAndExportAtTheSameTime", _resourceCulture);
            }
        }

        public static string CannotRepaginateAndExportAtTheSameTime
        {
            get
            {
                return ResourceManager.GetString("CannotRepaginateAndExportAtTheSameTime", _resourceCulture);
            }
        }

        public static string CannotRepaginateAndPrintAtTheSameTime
        {
            get
            {
                return ResourceManager.GetString("CannotRepaginateAndPrintAtTheSameTime", _resourceCulture);
            }
        }

        public static string ChartProcessingErrorMsg
        {
            get
            {
                return ResourceManager.GetString("ChartProcessingErrorMsg", _resourceCulture);
            }
        }

        public static string CustomReportItemProcessingErrorMsg
        {
            get
            {
                return ResourceManager.GetString("CustomReportItemProcessingErrorMsg", _resourceCulture);
            }
        }

        public static string DataSourceNotFoundErrorMsg
        {
            get
            {
                return ResourceManager.GetString("DataSourceNotFoundErrorMsg", _resourceCulture);
            }
        }

        public static string EmptyExportFormatErrorMsg
        {
            get
            {
                return ResourceManager.GetString("EmptyExportFormatErrorMsg", _resourceCulture);
            }
        }

        public static string ErrorParsingExpressionErrorMsg
        {
            get
            {
                return ResourceManager.GetString("ErrorParsingExpressionErrorMsg", _resourceCulture);
            }
        }

        public static string ExportAlreadyInProgressErrorMsg
        {
            get
            {
                return ResourceManager.GetString("ExportAlreadyInProgressErrorMsg", _resourceCulture);
            }
        }

        public static string ExportComponentErrorMsg
        {
            get
            {
                return ResourceManager.GetString("ExportComponentErrorMsg", _resourceCulture);
            }
        }

        public static string ExporterErrorMsg
        {
            get
            {
                return ResourceManager.GetString("ExporterErrorMsg", _resourceCulture);
            }
        }

        public static string ExportingReportErrorMsg
        {
            get
            {
                return ResourceManager.GetString("ExportingReportErrorMsg", _resourceCulture);
            }
        }

        public static string GetPageCountErrorMsg
        {
            get
            {
                return ResourceManager.GetString("GetPageCountErrorMsg", _resourceCulture);
            }
        }

        public static string GetPageErrorMsg
        {
            get
            {
                return ResourceManager.GetString("GetPageErrorMsg", _resourceCulture);
            }
        }

        public static string GetPageRangeErrorMsg
        {
            get
            {
                return ResourceManager.GetString("GetPageRangeErrorMsg", _resourceCulture);
            }
        }

        public static string ImageProcessingErrorMsg
        {
            get
            {
                return ResourceManager.GetString("ImageProcessingErrorMsg", _resourceCulture);
            }
        }

        public static string InitializePlannerErrorMsg
        {
            get
            {
                return ResourceManager.GetString("InitializePlannerErrorMsg", _resourceCulture);
            }
        }

        public static string InvalidDataSourceNamesErrorMsg
        {
            get
            {
                return ResourceManager.GetString("InvalidDataSourceNamesErrorMsg", _resourceCulture);
            }
        }

        public static string InvalidDataStoreLoaderTypeErrorMsg
        {
            get
            {
                return ResourceManager.GetString("InvalidDataStoreLoaderTypeErrorMsg", _resourceCulture);
            }
        }

        public static string InvalidExportFormatErrorMsg
        {
            get
            {
                return ResourceManager.GetString("InvalidExportFormatErrorMsg", _resourceCulture);
            }
        }

        public static string InvalidFieldNameErrorMsg
        {
            get
            {
                return ResourceManager.GetString("InvalidFieldNameErrorMsg", _resourceCulture);
            }
        }

        public static string InvalidPageRangeErrorMsg
        {
            get
            {
                return ResourceManager.GetString("InvalidPageRangeErrorMsg", _resourceCulture);
            }
        }

        public static string InvalidPaginationStateErrorMsg
        {
            get
            {
                return ResourceManager.GetString("InvalidPaginationStateErrorMsg", _resourceCulture);
            }
        }

        public static string InvalidResourceFormatErrorMsg
        {
            get
            {
                return ResourceManager.GetString("InvalidResourceFormatErrorMsg", _resourceCulture);
            }
        }

        public static string LabelProcessingErrorMsg
        {
            get
            {
                return ResourceManager.GetString("LabelProcessingErrorMsg", _resourceCulture);
            }
        }

        public static string MissingDataSourceErrorMsg
        {
            get
            {
                return ResourceManager.GetString("MissingDataSourceErrorMsg", _resourceCulture);
            }
        }

        public static string NoDataRegionItemsCannotRequestCursorErrorMsg
        {
            get
            {
                return ResourceManager.GetString("NoDataRegionItemsCannotRequestCursorErrorMsg", _resourceCulture);
            }
        }

        public static string NotEnoughSpaceForContentErrorMsg
        {
            get
            {
                return ResourceManager.GetString("NotEnoughSpaceForContentErrorMsg", _resourceCulture);
            }
        }

        public static string ProcessingReportErrorMsg
        {
            get
            {
                return ResourceManager.GetString("ProcessingReportErrorMsg", _resourceCulture);
            }
        }

        public static string RecordsListErrorMsg
        {
            get
            {
                return ResourceManager.GetString("RecordsListErrorMsg", _resourceCulture);
            }
        }

        public static string ReportDataErrorErrorMsg
        {
            get
            {
                return ResourceManager.GetString("ReportDataErrorErrorMsg", _resourceCulture);
            }
        }

        public static string ReportDataManagerErrorMsg
        {
            get
            {
                return ResourceManager.GetString("ReportDataManagerErrorMsg", _resourceCulture);
            }
        }

        public static string ReportProcessingUnknownErrorErrorMsg
        {
            get
            {
                return ResourceManager.GetString("ReportProcessingUnknownErrorErrorMsg", _resourceCulture);
            }
        }

        public static string RIAServicesConnectionTimeOutErrorMsg
        {
            get
            {
                return ResourceManager.GetString("RIAServicesConnectionTimeOutErrorMsg", _resourceCulture);
            }
        }

        public static string RIAServicesGeneralErrorErrorMsg
        {
            get
            {
                return ResourceManager.GetString("RIAServicesGeneralErrorErrorMsg", _resourceCulture);
            }
        }

        public static string ScenarioNotImplementedErrorMsg
        {
            get
            {
                return ResourceManager.GetString("ScenarioNotImplementedErrorMsg", _resourceCulture);
            }
        }

        public static string SeeOverridesErrorMsg
        {
            get
            {
                return ResourceManager.GetString("SeeOverridesErrorMsg", _resourceCulture);
            }
        }

        public static string TableProcessingErrorMsg
        {
            get
            {
                return ResourceManager.GetString("TableProcessingErrorMsg", _resourceCulture);
            }
        }

        public static string TextBoxProcessingErrorMsg
        {
            get
            {
                return ResourceManager.GetString("TextBoxProcessingErrorMsg", _resourceCulture);
            }
        }

        public static string UnknownDataProviderErrorMsg
        {
            get
            {
                return ResourceManager.GetString("UnknownDataProviderErrorMsg", _resourceCulture);
            }
        }

        public static string UnknownReportItemTypeErrorMsg
        {
            get
            {
                return ResourceManager.GetString("UnknownReportItemTypeErrorMsg", _resourceCulture);
            }
        }

        public static string ValidationErrorsErrorMsg
        {
            get
            {
                return ResourceManager.GetString("ValidationErrorsErrorMsg", _resourceCulture);
            }
        }

        public static string XmlWriterCreateErrorMsg
        {
            get
            {
                return ResourceManager.GetString("XmlWriterCreateErrorMsg", _resourceCulture);
            }
        }

        public static string AssemblyNotFoundErrorMsg(object arg0)
        {
            return string.Format(_resourceCulture, ResourceManager.GetString("AssemblyNotFoundErrorMsg", _resourceCulture), arg0);
        }

        public static string ConnectionNotFoundErrorMsg(object arg0)
        {
            return string.Format(_resourceCulture, ResourceManager.GetString("ConnectionNotFoundErrorMsg", _resourceCulture), arg0);
        }

        public static string CouldNotFindInformationForTypeErrorMsg(object arg0)
        {
            return string.Format(_resourceCulture, ResourceManager.GetString("CouldNotFindInformationForTypeErrorMsg", _resourceCulture), arg0);
        }

        public static string CouldNotFindMethodForTypeErrorMsg(object arg0, object arg1)
        {
            return string.Format(_resourceCulture, ResourceManager.GetString("CouldNotFindMethodForTypeErrorMsg", _resourceCulture), arg0, arg1);
        }

        public static string CouldNotLoadTypeErrorMsg(object arg0)
        {
            return string.Format(_resourceCulture, ResourceManager.GetString("CouldNotLoadTypeErrorMsg", _resourceCulture), arg0);
        }

        public static string RuntimeDataSourceContractMissmatchErrorMsg(object arg0)
        {
            return string.Format(_resourceCulture, ResourceManager.GetString("RuntimeDataSourceContractMissmatchErrorMsg", _resourceCulture), arg0);
        }

        public static string MissingSqlParameterErrorMsg(object arg0, object arg1)
        {
            return string.Format(_resourceCulture, ResourceManager.GetString("MissingSqlParameterErrorMsg", _resourceCulture), arg0, arg1);
        }

        public static string ObjectDisposedErrorMsg(object arg0)
        {
            return string.Format(_resourceCulture, ResourceManager.GetString("ObjectDisposedErrorMsg", _resourceCulture), arg0);
        }

        public static string ParameterlessConstructorMissingErrorMsg(object arg0)
        {
            return string.Format(_resourceCulture, ResourceManager.GetString("ParameterlessConstructorMissingErrorMsg", _resourceCulture), arg0);
        }

        public static string ReportDefinitionLoadErrorMsg(object arg0, object arg1)
        {
            return string.Format(_resourceCulture, ResourceManager.GetString("ReportDefinitionLoadErrorMsg", _resourceCulture), arg0, arg1);
        }

        public static string ReportNotFoundErrorMsg(object arg0)
        {
            return string.Format(_resourceCulture, ResourceManager.GetString("ReportNotFoundErrorMsg", _resourceCulture), arg0);
        }

        public static string ReportStorageLoadErrorMsg(object arg0)
        {
            return string.Format(_resourceCulture, ResourceManager.GetString("ReportStorageLoadErrorMsg", _resourceCulture), arg0);
        }

        public static string ReportStorageRestoreErrorMsg(object arg0, object arg1, object arg2)
        {
            return string.Format(_resourceCulture, ResourceManager.GetString("ReportStorageRestoreErrorMsg", _resourceCulture), arg0, arg1, arg2);
        }

        public static string ReportStorageSaveError(object arg0, object arg1, object arg2)
        {
            return string.Format(_resourceCulture, ResourceManager.GetString("ReportStorageSaveError", _resourceCulture), arg0, arg1, arg2);
        }

        public static string ReportStorageStoreErrorMsg(object arg0)
        {
            return string.Format(_resourceCulture, ResourceManager.GetString("ReportStorageStoreErrorMsg", _resourceCulture), arg0);
        }

        public static string SessionExpired(object arg0)
        {
            return string.Format(_resourceCulture, ResourceManager.GetString("SessionExpired", _resourceCulture), arg0);
        }

        public static string UnknownDataSourceTypeErrorMsg(object arg0, object arg1)
        {
            return string.Format(_resourceCulture, ResourceManager.GetString("UnknownDataSourceTypeErrorMsg", _resourceCulture), arg0, arg1);
        }

        public class ResourceNames
        {
            public const string AssemblyNotFoundErrorMsg = "AssemblyNotFoundErrorMsg";

            public const string BadSplittedSequence = "BadSplittedSequence";

            public const string CancelErrorMsg = "CancelErrorMsg";

            public const string CannotChangePropertyErrorMsg = "CannotChangePropertyErrorMsg";

            public const string CannotCreateRecordsCollectionErrorMsg = "CannotCreateRecordsCollectionErrorMsg";

            public const string CannotPrintAndExportAtTheSameTime = "CannotPrintAndExportAtTheSameTime";

            public const string CannotRepaginateAndExportAtTheSameTime = "CannotRepaginateAndExportAtTheSameTime";

            public const string CannotRepaginateAndPrintAtTheSameTime = "CannotRepaginateAndPrintAtTheSameTime";

            public const string ChartProcessingErrorMsg = "ChartProcessingErrorMsg";

            public const string ConnectionNotFoundErrorMsg = "ConnectionNotFoundErrorMsg";

            public const string CouldNotFindInformationForTypeErrorMsg = "CouldNotFindInformationForTypeErrorMsg";

            public const string CouldNotFindMethodForTypeErrorMsg = "CouldNotFindMethodForTypeErrorMsg";

            public const string CouldNotLoadTypeErrorMsg = "CouldNotLoadTypeErrorMsg";

            public const string CustomReportItemProcessingErrorMsg = "CustomReportItemProcessingErrorMsg";

            public const string DataSourceNotFoundErrorMsg = "DataSourceNotFoundErrorMsg";

            public const string EmptyExportFormatErrorMsg = "EmptyExportFormatErrorMsg";

            public const string ErrorParsingExpressionErrorMsg = "ErrorParsingExpressionErrorMsg";

            public const string ExportAlreadyInProgressErrorMsg = "ExportAlreadyInProgressErrorMsg";

            public const string ExportComponentErrorMsg = "ExportComponentErrorMsg";

            public const string ExporterErrorMsg = "ExporterErrorMsg";

            public const string ExportingReportErrorMsg = "ExportingReportErrorMsg";

            public const string GetPageCountErrorMsg = "GetPageCountErrorMsg";

            public const string GetPageErrorMsg = "GetPageErrorMsg";

            public const string GetPageRangeErrorMsg = "GetPageRangeErrorMsg";

            public const string ImageProcessingErrorMsg = "ImageProcessingErrorMsg";

            public const string InitializePlannerErrorMsg = "InitializePlannerErrorMsg";

            public const string InvalidDataSourceNamesErrorMsg = "InvalidDataSourceNamesErrorMsg";

            public const string InvalidDataStoreLoaderTypeErrorMsg = "InvalidDataStoreLoaderTypeErrorMsg";

            public const string InvalidExportFormatErrorMsg = "InvalidExportFormatErrorMsg";

            public const string InvalidFieldNameErrorMsg = "InvalidFieldNameErrorMsg";

            public const string InvalidPageRangeErrorMsg = "InvalidPageRangeErrorMsg";

            public const string InvalidPaginationStateErrorMsg = "InvalidPaginationStateErrorMsg";

            public const string InvalidResourceFormatErrorMsg = "InvalidResourceFormatErrorMsg";

            public const string LabelProcessingErrorMsg = "LabelProcessingErrorMsg";

            public const string MissingDataSourceErrorMsg = "MissingDataSourceErrorMsg";

            public const string MissingSqlParameterErrorMsg = "MissingSqlParameterErrorMsg";

            public const string NoDataRegionItemsCannotRequestCursorErrorMsg = "NoDataRegionItemsCannotRequestCursorErrorMsg";

            public const string NotEnoughSpaceForContentErrorMsg = "NotEnoughSpaceForContentErrorMsg";

            public const string ObjectDisposedErrorMsg = "ObjectDisposedErrorMsg";

            public const string ParameterlessConstructorMissingErrorMsg = "ParameterlessConstructorMissingErrorMsg";

            public const string ProcessingReportErrorMsg = "ProcessingReportErrorMsg";

            public const string RecordsListErrorMsg = "RecordsListErrorMsg";

            public const string ReportDataErrorErrorMsg = "ReportDataErrorErrorMsg";

            public const string ReportDataManagerErrorMsg = "ReportDataManagerErrorMsg";

            public const string ReportDefinitionLoadErrorMsg = "ReportDefinitionLoadErrorMsg";

            public const string ReportNotFoundErrorMsg = "ReportNotFoundErrorMsg";

            public const string ReportProcessingUnknownErrorErrorMsg = "ReportProcessingUnknownErrorErrorMsg";

            public const string ReportStorageLoadErrorMsg = "ReportStorageLoadErrorMsg";

            public const string ReportStorageRestoreErrorMsg = "ReportStorageRestoreErrorMsg";

            public const string ReportStorageSaveError = "ReportStorageSaveError";

            public const string ReportStorageStoreErrorMsg = "ReportStorageStoreErrorMsg";

            public const string RIAServicesConnectionTimeOutErrorMsg = "RIAServicesConnectionTimeOutErrorMsg";

            public const string RIAServicesGeneralErrorErrorMsg = "RIAServicesGeneralErrorErrorMsg";

            public const string ScenarioNotImplementedErrorMsg = "ScenarioNotImplementedErrorMsg";

            public const string SeeOverridesErrorMsg = "SeeOverridesErrorMsg";

            public const string SessionExpired = "SessionExpired";

            public const string TableProcessingErrorMsg = "TableProcessingErrorMsg";

            public const string TextBoxProcessingErrorMsg = "TextBoxProcessingErrorMsg";

            public const string UnknownDataProviderErrorMsg = "UnknownDataProviderErrorMsg";

            public const string UnknownDataSourceTypeErrorMsg = "UnknownDataSourceTypeErrorMsg";

            public const string UnknownReportItemTypeErrorMsg = "UnknownReportItemTypeErrorMsg";

            public const string ValidationErrorsErrorMsg = "ValidationErrorsErrorMsg";

            public const string XmlWriterCreateErrorMsg = "XmlWriterCreateErrorMsg";
        }
    }
}

namespace Synetors.Controls.Reports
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
                            global::System.Threading.Interlocked.Exchange(ref _resourceManager, new global::System.Resources.ResourceManager("Synetors.Controls.Reports.SR", typeof(SR).Assembly));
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

        public static string CannotChangePropertyErrorMsg
        {
            get
            {
                return ResourceManager.GetString("CannotChangePropertyErrorMsg", _resourceCulture);
            }
        }

        public static string CannotCloseStreamErrorMsg
        {
            get
            {
                return ResourceManager.GetString("CannotCloseStreamErrorMsg", _resourceCulture);
            }
        }

        public static string CannotFindReportErrorMsg
        {
            get
            {
                return ResourceManager.GetString("CannotFindReportErrorMsg", _resourceCulture);
            }
        }

        public static string ConfirmationTitle
        {
            get
            {
                return ResourceManager.GetString("ConfirmationTitle", _resourceCulture);
            }
        }

        public static string ControlNotInVisualTreeErrorMsg
        {
            get
            {
                return ResourceManager.GetString("ControlNotInVisualTreeErrorMsg", _resourceCulture);
            }
        }

        public static string CustomPaperSize
        {
            get
            {
                return ResourceManager.GetString("CustomPaperSize", _resourceCulture);
            }
        }

        public static string EmptyExportFormatErrorMsg
        {
            get
            {
                return ResourceManager.GetString("EmptyExportFormatErrorMsg", _resourceCulture);
            }
        }

        public static string Excel2003FilesFilter
        {
            get
            {
                return ResourceManager.GetString("Excel2003FilesFilter", _resourceCulture);
            }
        }

        public static string Excel2007FilesFilter
        {
            get
            {
                return ResourceManager.GetString("Excel2007FilesFilter", _resourceCulture);
            }
        }

        public static string ExportAlreadyInProgressErrorMsg
        {
            get
            {
                return ResourceManager.GetString("ExportAlreadyInProgressErrorMsg", _resourceCulture);
            }
        }

        public static string ExportNotAvailableErrorMsg
        {
            get
            {
                return ResourceManager.GetString("ExportNotAvailableErrorMsg", _resourceCulture);
            }
        }

        public static string ExporterErrorMsg
        {
            get
            {
                return ResourceManager.GetString("ExporterErrorMsg", _resourceCulture);
            }
        }

        public static string ExternalDataSourceTargetNameNullErrorMsg
        {
            get
            {
                return ResourceManager.GetString("ExternalDataSourceTargetNameNullErrorMsg", _resourceCulture);
            }
        }

        public static string GetFragmentsErrorMsg
        {
            get
            {
                return ResourceManager.GetString("GetFragmentsErrorMsg", _resourceCulture);
            }
        }

        public static string GetPageRangeErrorMsg
        {
            get
            {
                return ResourceManager.GetString("GetPageRangeErrorMsg", _resourceCulture);
            }
        }

        public static string ImageNotFoundErrorMsg
        {
            get
            {
                return ResourceManager.GetString("ImageNotFoundErrorMsg", _resourceCulture);
            }
        }

        public static string InvalidDataSourceNamesErrorMsg
        {
            get
            {
                return ResourceManager.GetString("InvalidDataSourceNamesErrorMsg", _resourceCulture);
            }
        }

        public static string InvalidEndpointErrorMsg
        {
            get
            {
                return ResourceManager.GetString("InvalidEndpointErrorMsg", _resourceCulture);
            }
        }

        public static string InvalidExportFormatErrorMsg
        {
            get
            {
                return ResourceManager.GetString("InvalidExportFormatErrorMsg", _resourceCulture);
            }
        }

        public static string InvalidPageRangeErrorMsg
        {
            get
            {
                return ResourceManager.GetString("InvalidPageRangeErrorMsg", _resourceCulture);
            }
        }

        public static string InvalidPageSettingsErrorMsg
        {
            get
            {
                return ResourceManager.GetString("InvalidPageSettingsErrorMsg", _resourceCulture);
            }
        }

        public static string MissingCloseButtonErrorMsg
        {
            get
            {
                return ResourceManager.GetString("MissingCloseButtonErrorMsg", _resourceCulture);
            }
        }

        public static string MissingConfirmationCancelButton
        {
            get
            {
                return ResourceManager.GetString("MissingConfirmationCancelButton", _resourceCulture);
            }
        }

        public static string MissingConfirmationMessageTextBlock
        {
            get
            {
                return ResourceManager.GetString("MissingConfirmationMessageTextBlock", _resourceCulture);
            }
        }

        public static string MissingConfirmationOkButton
        {
            get
            {
                return ResourceManager.GetString("MissingConfirmationOkButton", _resourceCulture);
            }
        }

        public static string MissingDetailsScrollViewerErrorMsg
        {
            get
            {
                return ResourceManager.GetString("MissingDetailsScrollViewerErrorMsg", _resourceCulture);
            }
        }

        public static string MissingErrorDetailHolderErrorMsg
        {
            get
            {
                return ResourceManager.GetString("MissingErrorDetailHolderErrorMsg", _resourceCulture);
            }
        }

        public static string MissingErrorHolderErrorMsg
        {
            get
            {
                return ResourceManager.GetString("MissingErrorHolderErrorMsg", _resourceCulture);
            }
        }

        public static string MissingErrorsControlErrorMsg
        {
            get
            {
                return ResourceManager.GetString("MissingErrorsControlErrorMsg", _resourceCulture);
            }
        }

        public static string MissingImageControlErrorMsg
        {
            get
            {
                return ResourceManager.GetString("MissingImageControlErrorMsg", _resourceCulture);
            }
        }

        public static string MissingMainPanelErrorMsg
        {
            get
            {
                return ResourceManager.GetString("MissingMainPanelErrorMsg", _resourceCulture);
            }
        }

        public static string MissingPagePanelErrorMsg
        {
            get
            {
                return ResourceManager.GetString("MissingPagePanelErrorMsg", _resourceCulture);
            }
        }

        public static string MissingPageScrollBarErrorMsg
        {
            get
            {
                return ResourceManager.GetString("MissingPageScrollBarErrorMsg", _resourceCulture);
            }
        }

        public static string MissingParametersPaneErrorMsg
        {
            get
            {
                return ResourceManager.GetString("MissingParametersPaneErrorMsg", _resourceCulture);
            }
        }

        public static string MissingShowDetailsErrorMsg
        {
            get
            {
                return ResourceManager.GetString("MissingShowDetailsErrorMsg", _resourceCulture);
            }
        }

        public static string PageSettingsConfirmationTitle
        {
            get
            {
                return ResourceManager.GetString("PageSettingsConfirmationTitle", _resourceCulture);
            }
        }

        public static string PageSettingsScalingConfirmationMsg
        {
            get
            {
                return ResourceManager.GetString("PageSettingsScalingConfirmationMsg", _resourceCulture);
            }
        }

        public static string PageSettingsTitle
        {
            get
            {
                return ResourceManager.GetString("PageSettingsTitle", _resourceCulture);
            }
        }

        public static string ParameterNameNotSetErrorMsg
        {
            get
            {
                return ResourceManager.GetString("ParameterNameNotSetErrorMsg", _resourceCulture);
            }
        }

        public static string ParameterNamesMustBeUniqueErrorMsg
        {
            get
            {
                return ResourceManager.GetString("ParameterNamesMustBeUniqueErrorMsg", _resourceCulture);
            }
        }

        public static string ParameterValueNotSetErrorMsg
        {
            get
            {
                return ResourceManager.GetString("ParameterValueNotSetErrorMsg", _resourceCulture);
            }
        }

        public static string ParametersErrorCaption
        {
            get
            {
                return ResourceManager.GetString("ParametersErrorCaption", _resourceCulture);
            }
        }

        public static string ParametersValidationBlankValue
        {
            get
            {
                return ResourceManager.GetString("ParametersValidationBlankValue", _resourceCulture);
            }
        }

        public static string ParametersValidationInvalidDateTime
        {
            get
            {
                return ResourceManager.GetString("ParametersValidationInvalidDateTime", _resourceCulture);
            }
        }

        public static string ParametersValidationInvalidFloat
        {
            get
            {
                return ResourceManager.GetString("ParametersValidationInvalidFloat", _resourceCulture);
            }
        }

        public static string ParametersValidationInvalidInt
        {
            get
            {
                return ResourceManager.GetString("ParametersValidationInvalidInt", _resourceCulture);
            }
        }

        public static string ParametersValueMustBeSelected
        {
            get
            {
                return ResourceManager.GetString("ParametersValueMustBeSelected", _resourceCulture);
            }
        }

        public static string PdfFilesFilter
        {
            get
            {
                return ResourceManager.GetString("PdfFilesFilter", _resourceCulture);
            }
        }

        public static string PrintConfirmationMessage
        {
            get
            {
                return ResourceManager.GetString("PrintConfirmationMessage", _resourceCulture);
            }
        }

        public static string PrintInProgressErrorMsg
        {
            get
            {
                return ResourceManager.GetString("PrintInProgressErrorMsg", _resourceCulture);
            }
        }

        public static string ProcessingReportErrorMsg
        {
            get
            {
                return ResourceManager.GetString("ProcessingReportErrorMsg", _resourceCulture);
            }
        }

        public static string ReportHasNotFinishedLoadingErrorMsg
        {
            get
            {
                return ResourceManager.GetString("ReportHasNotFinishedLoadingErrorMsg", _resourceCulture);
            }
        }

        public static string ReportProcessingNotStartedErrorMsg
        {
            get
            {
                return ResourceManager.GetString("ReportProcessingNotStartedErrorMsg", _resourceCulture);
            }
        }

        public static string ReportProcessingUnknownErrorErrorMsg
        {
            get
            {
                return ResourceManager.GetString("ReportProcessingUnknownErrorErrorMsg", _resourceCulture);
            }
        }

        public static string ServerConnectionErrorMsg
        {
            get
            {
                return ResourceManager.GetString("ServerConnectionErrorMsg", _resourceCulture);
            }
        }

        public static string TimeoutDownloadingImageErrorMsg
        {
            get
            {
                return ResourceManager.GetString("TimeoutDownloadingImageErrorMsg", _resourceCulture);
            }
        }

        public static string Zero
        {
            get
            {
                return ResourceManager.GetString("Zero", _resourceCulture);
            }
        }

        public static string ExternalDataSourceNullErrorMsg(object arg0)
        {
            return string.Format(_resourceCulture, ResourceManager.GetString("ExternalDataSourceNullErrorMsg", _resourceCulture), arg0);
        }

        public static string ExternalDataSourceUnknownTypeErrorMsg(object arg0, object arg1)
        {
            return string.Format(_resourceCulture, ResourceManager.GetString("ExternalDataSourceUnknownTypeErrorMsg", _resourceCulture), arg0, arg1);
        }

        public static string ParameterBindingsDependencyErrorMsg(object arg0)
        {
            return string.Format(_resourceCulture, ResourceManager.GetString("ParameterBindingsDependencyErrorMsg", _resourceCulture), arg0);
        }

        public static string PreparingToPrintMsg(object arg0)
        {
            return string.Format(_resourceCulture, ResourceManager.GetString("PreparingToPrintMsg", _resourceCulture), arg0);
        }
    }
}

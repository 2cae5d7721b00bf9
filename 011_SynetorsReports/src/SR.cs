using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.CodeDom.Compiler;
using System.Globalization;
using System.Resources;
using System.Threading;

namespace Synetors.Reports
{
	#region SR Class
	/// <summary>
	///   A strongly-typed resource class, for looking up localized strings, etc.
	/// </summary>
	[SuppressMessage("Microsoft.Naming", "CA1724:TypeNamesShouldNotMatchNamespaces")]
	[GeneratedCodeAttribute("DMKSoftware.CodeGenerators.Tools.StronglyTypedResourceBuilderEx", "2.6.0.0")]
	[DebuggerNonUserCode]
	public class SR
	{
		private static ResourceManager _resourceManager;
		private static object _internalSyncObject;
		private static CultureInfo _resourceCulture;

		[SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		public SR()
		{
		}

		/// <summary>
		/// Returns the object used to synchronize the creation of the ResourceManager.
		/// </summary>
		public static object InternalSyncObject
		{
			get
			{
				if (object.ReferenceEquals(_internalSyncObject, null))
					Interlocked.CompareExchange(ref _internalSyncObject, new object(), null);

				return _internalSyncObject;
			}
		}

		/// <summary>
		/// Returns the cached ResourceManager instance used by this class.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)] 
		public static ResourceManager ResourceManager
		{
			get
			{
				if (object.ReferenceEquals(_resourceManager, null))
				{
					Monitor.Enter(InternalSyncObject);
					try
					{
						if (object.ReferenceEquals(_resourceManager, null))
							Interlocked.Exchange(ref _resourceManager, new ResourceManager("Synetors.Reports.SR", typeof(SR).Assembly));
					}
					finally { Monitor.Exit(InternalSyncObject); }
				}

				return _resourceManager;
			}
		}

		/// <summary>
		/// Overrides the current thread's CurrentCulture property for all
		/// resource lookups using this strongly typed resource class.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)] 
		public static CultureInfo Culture
		{
			get { return _resourceCulture; }
			set { _resourceCulture = value; }
		}

		public static string BindingErrorMsg
		{
			get { return ResourceManager.GetString("BindingErrorMsg", _resourceCulture); }
		}

		public static string CancelExecutionErrorMsg
		{
			get { return ResourceManager.GetString("CancelExecutionErrorMsg", _resourceCulture); }
		}

		public static string CannotCloseStreamErrorMsg
		{
			get { return ResourceManager.GetString("CannotCloseStreamErrorMsg", _resourceCulture); }
		}

		public static string CannotDeleteAssociatedGroupErrorMsg
		{
			get { return ResourceManager.GetString("CannotDeleteAssociatedGroupErrorMsg", _resourceCulture); }
		}

		public static string CannotFindReportErrorMsg
		{
			get { return ResourceManager.GetString("CannotFindReportErrorMsg", _resourceCulture); }
		}

		public static string ControlNotInVisualTreeErrorMsg
		{
			get { return ResourceManager.GetString("ControlNotInVisualTreeErrorMsg", _resourceCulture); }
		}

		public static string CreateNewSessionErrorMsg
		{
			get { return ResourceManager.GetString("CreateNewSessionErrorMsg", _resourceCulture); }
		}

		public static string CustomPaperSize
		{
			get { return ResourceManager.GetString("CustomPaperSize", _resourceCulture); }
		}

		public static string Excel2003FilesFilter
		{
			get { return ResourceManager.GetString("Excel2003FilesFilter", _resourceCulture); }
		}

		public static string Excel2007FilesFilter
		{
			get { return ResourceManager.GetString("Excel2007FilesFilter", _resourceCulture); }
		}

		public static string ExceptionMessage
		{
			get { return ResourceManager.GetString("ExceptionMessage", _resourceCulture); }
		}

		public static string ExporterErrorMsg
		{
			get { return ResourceManager.GetString("ExporterErrorMsg", _resourceCulture); }
		}

		public static string ExpressionEvaluatorBuildErrorMsg
		{
			get { return ResourceManager.GetString("ExpressionEvaluatorBuildErrorMsg", _resourceCulture); }
		}

		public static string ExpressionsErrorResult
		{
			get { return ResourceManager.GetString("ExpressionsErrorResult", _resourceCulture); }
		}

		public static string ExpressionsIncompatibleOperands
		{
			get { return ResourceManager.GetString("ExpressionsIncompatibleOperands", _resourceCulture); }
		}

		public static string ExpressionsOperandsCannotBeCompared
		{
			get { return ResourceManager.GetString("ExpressionsOperandsCannotBeCompared", _resourceCulture); }
		}

		public static string ExpressionsPostProcessingRequired
		{
			get { return ResourceManager.GetString("ExpressionsPostProcessingRequired", _resourceCulture); }
		}

		public static string FontNotTrueTypeCollectionErrorMsg
		{
			get { return ResourceManager.GetString("FontNotTrueTypeCollectionErrorMsg", _resourceCulture); }
		}

		public static string GeneralValidationErrorMsg
		{
			get { return ResourceManager.GetString("GeneralValidationErrorMsg", _resourceCulture); }
		}

		public static string GetFragmentsErrorMsg
		{
			get { return ResourceManager.GetString("GetFragmentsErrorMsg", _resourceCulture); }
		}

		public static string GetPageCountErrorMsg
		{
			get { return ResourceManager.GetString("GetPageCountErrorMsg", _resourceCulture); }
		}

		public static string GetPageErrorMsg
		{
			get { return ResourceManager.GetString("GetPageErrorMsg", _resourceCulture); }
		}

		public static string GetPageRangeErrorMsg
		{
			get { return ResourceManager.GetString("GetPageRangeErrorMsg", _resourceCulture); }
		}

		public static string GetParametersErrorMsg
		{
			get { return ResourceManager.GetString("GetParametersErrorMsg", _resourceCulture); }
		}

		public static string GlobalContainerAlreadyInitializedErrorMsg
		{
			get { return ResourceManager.GetString("GlobalContainerAlreadyInitializedErrorMsg", _resourceCulture); }
		}

		public static string ImageNotFoundErrorMsg
		{
			get { return ResourceManager.GetString("ImageNotFoundErrorMsg", _resourceCulture); }
		}

		public static string InnerExceptionMessage
		{
			get { return ResourceManager.GetString("InnerExceptionMessage", _resourceCulture); }
		}

		public static string InvalidPageRangeErrorMsg
		{
			get { return ResourceManager.GetString("InvalidPageRangeErrorMsg", _resourceCulture); }
		}

		public static string InvalidRowTypeErrorMsg
		{
			get { return ResourceManager.GetString("InvalidRowTypeErrorMsg", _resourceCulture); }
		}

		public static string InvalidSessionErrorMsg
		{
			get { return ResourceManager.GetString("InvalidSessionErrorMsg", _resourceCulture); }
		}

		public static string MarginIsNegativeErrorMsg
		{
			get { return ResourceManager.GetString("MarginIsNegativeErrorMsg", _resourceCulture); }
		}

		public static string MarginIsTooHighErrorMsg
		{
			get { return ResourceManager.GetString("MarginIsTooHighErrorMsg", _resourceCulture); }
		}

		public static string MarginIsTooWideErrorMsg
		{
			get { return ResourceManager.GetString("MarginIsTooWideErrorMsg", _resourceCulture); }
		}

		public static string MissingMainPanelErrorMsg
		{
			get { return ResourceManager.GetString("MissingMainPanelErrorMsg", _resourceCulture); }
		}

		public static string PageSettingsTitle
		{
			get { return ResourceManager.GetString("PageSettingsTitle", _resourceCulture); }
		}

		public static string PaperSizeName12x18
		{
			get { return ResourceManager.GetString("PaperSizeName12x18", _resourceCulture); }
		}

		public static string PaperSizeName16K
		{
			get { return ResourceManager.GetString("PaperSizeName16K", _resourceCulture); }
		}

		public static string PaperSizeName85x13
		{
			get { return ResourceManager.GetString("PaperSizeName85x13", _resourceCulture); }
		}

		public static string PaperSizeName8K
		{
			get { return ResourceManager.GetString("PaperSizeName8K", _resourceCulture); }
		}

		public static string PaperSizeNameA3
		{
			get { return ResourceManager.GetString("PaperSizeNameA3", _resourceCulture); }
		}

		public static string PaperSizeNameA4
		{
			get { return ResourceManager.GetString("PaperSizeNameA4", _resourceCulture); }
		}

		public static string PaperSizeNameA5
		{
			get { return ResourceManager.GetString("PaperSizeNameA5", _resourceCulture); }
		}

		public static string PaperSizeNameB4JIS
		{
			get { return ResourceManager.GetString("PaperSizeNameB4JIS", _resourceCulture); }
		}

		public static string PaperSizeNameB5JIS
		{
			get { return ResourceManager.GetString("PaperSizeNameB5JIS", _resourceCulture); }
		}

		public static string PaperSizeNameDoubleJapanPostcardRotated
		{
			get { return ResourceManager.GetString("PaperSizeNameDoubleJapanPostcardRotated", _resourceCulture); }
		}

		public static string PaperSizeNameEnvelope10
		{
			get { return ResourceManager.GetString("PaperSizeNameEnvelope10", _resourceCulture); }
		}

		public static string PaperSizeNameEnvelopeB5
		{
			get { return ResourceManager.GetString("PaperSizeNameEnvelopeB5", _resourceCulture); }
		}

		public static string PaperSizeNameEnvelopeC5
		{
			get { return ResourceManager.GetString("PaperSizeNameEnvelopeC5", _resourceCulture); }
		}

		public static string PaperSizeNameEnvelopeDL
		{
			get { return ResourceManager.GetString("PaperSizeNameEnvelopeDL", _resourceCulture); }
		}

		public static string PaperSizeNameEnvelopeMonarch
		{
			get { return ResourceManager.GetString("PaperSizeNameEnvelopeMonarch", _resourceCulture); }
		}

		public static string PaperSizeNameExecutive
		{
			get { return ResourceManager.GetString("PaperSizeNameExecutive", _resourceCulture); }
		}

		public static string PaperSizeNameExecutiveJIS
		{
			get { return ResourceManager.GetString("PaperSizeNameExecutiveJIS", _resourceCulture); }
		}

		public static string PaperSizeNameLegal
		{
			get { return ResourceManager.GetString("PaperSizeNameLegal", _resourceCulture); }
		}

		public static string PaperSizeNameLetter
		{
			get { return ResourceManager.GetString("PaperSizeNameLetter", _resourceCulture); }
		}

		public static string PaperSizeNameStatement
		{
			get { return ResourceManager.GetString("PaperSizeNameStatement", _resourceCulture); }
		}

		public static string PdfFilesFilter
		{
			get { return ResourceManager.GetString("PdfFilesFilter", _resourceCulture); }
		}

		public static string PlannerErrorMsg
		{
			get { return ResourceManager.GetString("PlannerErrorMsg", _resourceCulture); }
		}

		public static string ProcessingReportErrorMsg
		{
			get { return ResourceManager.GetString("ProcessingReportErrorMsg", _resourceCulture); }
		}

		public static string ReadPageErrorMsg
		{
			get { return ResourceManager.GetString("ReadPageErrorMsg", _resourceCulture); }
		}

		public static string RepaginateErrorMsg
		{
			get { return ResourceManager.GetString("RepaginateErrorMsg", _resourceCulture); }
		}

		public static string ReportDefinitionErrorMsg
		{
			get { return ResourceManager.GetString("ReportDefinitionErrorMsg", _resourceCulture); }
		}

		public static string ReportNotFoundErrorMsg
		{
			get { return ResourceManager.GetString("ReportNotFoundErrorMsg", _resourceCulture); }
		}

		public static string ReportVersionInvalidArgumentErrorMsg
		{
			get { return ResourceManager.GetString("ReportVersionInvalidArgumentErrorMsg", _resourceCulture); }
		}

		public static string RuntimeDataSourceErrorMsg
		{
			get { return ResourceManager.GetString("RuntimeDataSourceErrorMsg", _resourceCulture); }
		}

		public static string StackTrace
		{
			get { return ResourceManager.GetString("StackTrace", _resourceCulture); }
		}

		public static string StringToCharConversionErrorMsg
		{
			get { return ResourceManager.GetString("StringToCharConversionErrorMsg", _resourceCulture); }
		}

		public static string TableColumnCanNotBeMoved
		{
			get { return ResourceManager.GetString("TableColumnCanNotBeMoved", _resourceCulture); }
		}

		public static string TimeoutDownloadingImageErrorMsg
		{
			get { return ResourceManager.GetString("TimeoutDownloadingImageErrorMsg", _resourceCulture); }
		}

		public static string TrialVersion
		{
			get { return ResourceManager.GetString("TrialVersion", _resourceCulture); }
		}

		public static string UnexpectedEndStackErrorMsg
		{
			get { return ResourceManager.GetString("UnexpectedEndStackErrorMsg", _resourceCulture); }
		}

		public static string WritePageErrorMsg
		{
			get { return ResourceManager.GetString("WritePageErrorMsg", _resourceCulture); }
		}

		public static string Zero
		{
			get { return ResourceManager.GetString("Zero", _resourceCulture); }
		}

		public static string AmbiguousScopeErrorMsg(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("AmbiguousScopeErrorMsg", _resourceCulture), arg0);
		}

		public static string CannotCreateRecordsErrorMsg(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("CannotCreateRecordsErrorMsg", _resourceCulture), arg0);
		}

		public static string CannotReadReportErrorMsg(Object arg0, Object arg1)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("CannotReadReportErrorMsg", _resourceCulture), arg0, arg1);
		}

		public static string ChartInvalidValueMemberPathErrorMsg(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("ChartInvalidValueMemberPathErrorMsg", _resourceCulture), arg0);
		}

		public static string ChartMemberPathErrorMsg(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("ChartMemberPathErrorMsg", _resourceCulture), arg0);
		}

		public static string ColorIsInvalidErrorMsg(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("ColorIsInvalidErrorMsg", _resourceCulture), arg0);
		}

		public static string CouldNotLoadTypeErrorMsg(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("CouldNotLoadTypeErrorMsg", _resourceCulture), arg0);
		}

		public static string DataErrorMsg(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("DataErrorMsg", _resourceCulture), arg0);
		}

		public static string DataSourceNotFoundErrorMsg(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("DataSourceNotFoundErrorMsg", _resourceCulture), arg0);
		}

		public static string EmptyDataSourceErrorMsg(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("EmptyDataSourceErrorMsg", _resourceCulture), arg0);
		}

		public static string ExpressionsAmbiguousFunctionCall(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("ExpressionsAmbiguousFunctionCall", _resourceCulture), arg0);
		}

		public static string ExpressionsFunctionNotFound(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("ExpressionsFunctionNotFound", _resourceCulture), arg0);
		}

		public static string InvalidDataSourceReferenceErrorMsg(Object arg0, Object arg1)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("InvalidDataSourceReferenceErrorMsg", _resourceCulture), arg0, arg1);
		}

		public static string InvalidFilterErrorMsg(Object arg0, Object arg1)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("InvalidFilterErrorMsg", _resourceCulture), arg0, arg1);
		}

		public static string InvalidGroupReferenceErrorMsg(Object arg0, Object arg1)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("InvalidGroupReferenceErrorMsg", _resourceCulture), arg0, arg1);
		}

		public static string InvalidGroupWithoutGroupExpressions(Object arg0, Object arg1)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("InvalidGroupWithoutGroupExpressions", _resourceCulture), arg0, arg1);
		}

		public static string InvalidMeasureUnitErrorMsg(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("InvalidMeasureUnitErrorMsg", _resourceCulture), arg0);
		}

		public static string InvalidMeasureValueErrorMsg(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("InvalidMeasureValueErrorMsg", _resourceCulture), arg0);
		}

		public static string MeasureIsNanErrorMsg(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("MeasureIsNanErrorMsg", _resourceCulture), arg0);
		}

		public static string MeasureIsNegativeErrorMsg(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("MeasureIsNegativeErrorMsg", _resourceCulture), arg0);
		}

		public static string MeasureIsNotGreaterThanErrorMsg(Object arg0, Object arg1)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("MeasureIsNotGreaterThanErrorMsg", _resourceCulture), arg0, arg1);
		}

		public static string MeasureIsNotPositiveErrorMsg(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("MeasureIsNotPositiveErrorMsg", _resourceCulture), arg0);
		}

		public static string ParameterNamedDoesNotExistErrorMsg(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("ParameterNamedDoesNotExistErrorMsg", _resourceCulture), arg0);
		}

		public static string ParameterRecursionErrorMsg(Object arg0, Object arg1)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("ParameterRecursionErrorMsg", _resourceCulture), arg0, arg1);
		}

		public static string ParameterValueErrorMsg(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("ParameterValueErrorMsg", _resourceCulture), arg0);
		}

		public static string ParseExpressionErrorMsg(Object arg0, Object arg1, Object arg2)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("ParseExpressionErrorMsg", _resourceCulture), arg0, arg1, arg2);
		}

		public static string ParsingErrorMsg(Object arg0, Object arg1)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("ParsingErrorMsg", _resourceCulture), arg0, arg1);
		}

		public static string PostProcessingExpressionLocationErrorMsg(Object arg0, Object arg1, Object arg2)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("PostProcessingExpressionLocationErrorMsg", _resourceCulture), arg0, arg1, arg2);
		}

		public static string ReportItemProcessorErrorMsg(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("ReportItemProcessorErrorMsg", _resourceCulture), arg0);
		}

		public static string ReportNotFoundErrorUriMsg(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("ReportNotFoundErrorUriMsg", _resourceCulture), arg0);
		}

		public static string ReportVersionInvalidFormatErrorMsg(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("ReportVersionInvalidFormatErrorMsg", _resourceCulture), arg0);
		}

		public static string ThicknessIsNanErrorMsg(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("ThicknessIsNanErrorMsg", _resourceCulture), arg0);
		}

		public static string ThicknessIsNegativeErrorMsg(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("ThicknessIsNegativeErrorMsg", _resourceCulture), arg0);
		}

		public static string TimeoutDownloadingReportErrorMsg(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("TimeoutDownloadingReportErrorMsg", _resourceCulture), arg0);
		}

		public static string TypeHasExportsErrorMsg(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("TypeHasExportsErrorMsg", _resourceCulture), arg0);
		}

		public static string UnableToFindScopeErrorMsg(Object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("UnableToFindScopeErrorMsg", _resourceCulture), arg0);
		}
	}
	#endregion
}

/*
 * Creates a processor for each report item and resolves that item's data context. Every processor
 * gets a fresh child host whose parent is this host, and a child reaches its parent's current data
 * source cursor through that link. GetReportDataSourceCursor sets a host's current cursor, and
 * RemoveDataSource clears it. ResolveBindings points the shared evaluation context at the parent's
 * cursor for nested items that are not data regions, then resolves their bindings. Table and chart
 * processors are wrapped in a data storage proxy when their type carries
 * RequireDataStoreAttribute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Synetors.Reports.Expressions;

namespace Synetors.Reports.Engine
{
    internal class ReportItemProcessorHost : IReportItemProcessorHost
    {
        private readonly IReportDataSourceManager _reportDataSourceManager;
        private readonly ISerializedDataSourcesManager _serializedDataSourcesManager;
        private readonly IMappedImagesManager _mappedImagesManager;
        private readonly IReportStorage _reportStorage;
        private readonly bool _isServerProcessing;

        /// <summary>
        /// Set only on child hosts created by GetReportItemProcessorFor. It decides whether
        /// ResolveBindings uses the parent's cursor.
        /// </summary>
        private bool _isNestedItem;
        private ProcessingCursor _currentProcessingCursor;
        private IReportDataSourceCursor _currentReportDataSourceCursor;
        /// <summary>
        /// Null for a host built directly, such as the one the model builder creates. Each child
        /// host points back to the host that created its processor.
        /// </summary>
        private ReportItemProcessorHost _parent;
        /// <summary>
        /// Group path of the parent's cursor, captured in invoice mode. The children of this host
        /// read it when building their data source accessor.
        /// </summary>
        private IEnumerable<object> _rootGroupPath;

        /// <summary>
        /// fragmentsManager and reportStorage are stored without a null check.
        /// </summary>
        public ReportItemProcessorHost(Report reportDefinition, IEvaluationContext evaluationContext, IPlanner planner, IFragmentsManager fragmentsManager, IReportDataSourceManager reportDataSourceManager, IMappedImagesManager mappedImagesManager, ISerializedDataSourcesManager serializedDataSourcesManager, IReportStorage reportStorage, bool isServerProcessing)
        {
            DataContract.NotNull(reportDefinition, "reportDefinition");
            DataContract.NotNull(evaluationContext, "evaluationContext");
            DataContract.NotNull(planner, "planner");
            DataContract.NotNull(reportDataSourceManager, "reportDataSourceManager");
            DataContract.NotNull(serializedDataSourcesManager, "serializedDataSourcesManager");
            DataContract.NotNull(mappedImagesManager, "mappedImagesManager");

            ReportDefinition = reportDefinition;
            DataEvaluationContext = evaluationContext;
            Planner = planner;
            FragmentsManager = fragmentsManager;
            _reportDataSourceManager = reportDataSourceManager;
            _serializedDataSourcesManager = serializedDataSourcesManager;
            _mappedImagesManager = mappedImagesManager;
            _isServerProcessing = isServerProcessing;
            _reportStorage = reportStorage;
        }

        public Report ReportDefinition { get; set; }

        public IEvaluationContext DataEvaluationContext
        {
            private get;
            set;
        }

        public IPlanner Planner
        {
            private get;
            set;
        }

        public IFragmentsManager FragmentsManager
        {
            get;
            set;
        }

        /// <summary>
        /// Fixed at 96 regardless of the actual display.
        /// </summary>
        public double SystemDpi
        {
            get
            {
                return 96;
            }
        }

        /// <summary>
        /// In invoice mode with a parent cursor, the data source tied to the parent's cursor
        /// location is removed. Otherwise the region's data source is removed without a location.
        /// Both current cursors are cleared either way.
        /// </summary>
        public void RemoveDataSource(IDataRegion dataRegion)
        {
            if (dataRegion.InvoiceMode && _parent != null && _parent._currentReportDataSourceCursor != null)
            {
                Planner.RemoveDataSourceFor(dataRegion, _parent._currentReportDataSourceCursor.CursorLocation);
            }
            else
            {
                Planner.RemoveDataSourceFor(dataRegion);
            }
            _currentProcessingCursor = null;
            _currentReportDataSourceCursor = null;
        }

        /// <summary>
        /// A new child host is made for each call. Types are tested in order: label, image, table,
        /// chart, horizontal line. Any other item type throws NotImplementedException.
        /// </summary>
        public IReportItemProcessor GetReportItemProcessorFor(ReportItem reportItem, bool isNestedItem)
        {
            var host = new ReportItemProcessorHost(ReportDefinition, DataEvaluationContext, Planner, FragmentsManager, _reportDataSourceManager, _mappedImagesManager, _serializedDataSourcesManager, _reportStorage, _isServerProcessing)
                           {
                               _parent = this,
                               _isNestedItem = isNestedItem
                           };

            var label = reportItem as Label;
            if (label != null)
            {
                return new Controls.LabelProcessor(label, host);
            }
            var image = reportItem as Image;
            if (image != null)
            {
                return new Controls.ImageProcessor(image, host, _mappedImagesManager, _reportStorage, _isServerProcessing);
            }
            var table = reportItem as Table;
            if (table != null)
            {
                return CheckForReportItemProcessorDataStorageProxy(new Controls.TableProcessor(table, host), _serializedDataSourcesManager);
            }
            var chart = reportItem as Chart;
            if (chart != null)
            {
                return CheckForReportItemProcessorDataStorageProxy(new Controls.ChartProcessor(chart, host), _serializedDataSourcesManager);
            }

            var hl = reportItem as HorizontalLine;
            if (hl != null)
                return new Controls.HorizontalLineProcessor(hl, host);

            throw new NotImplementedException(SR.UnknownReportItemTypeErrorMsg);
        }

        /// <summary>
        /// _parent is dereferenced without a check, so this needs a child host. It returns
        /// Guid.Empty when the planner finds no data source.
        /// </summary>
        public Guid GetReportDataSourceId(IDataRegion dataRegionItem)
        {
            IReportDataSource reportDataSource = Planner.GetDataSourceFor(dataRegionItem, _parent._currentReportDataSourceCursor);
            return reportDataSource != null ? reportDataSource.ReportDataSourceId : Guid.Empty;
        }

        /// <summary>
        /// Throws for items that are not data regions. When the planner returns no data source, the
        /// cursor from a previous call is returned, or null if there was none.
        /// </summary>
        public IDataSourceCursor GetReportDataSourceCursor(ReportItem reportItem)
        {
            var dataRegionItem = reportItem as IDataRegion;
            if (dataRegionItem == null)
            {
                throw new InvalidOperationException(SR.NoDataRegionItemsCannotRequestCursorErrorMsg);
            }

            //In InvoiceMode the root cursor's GroupPath is taken
            if (dataRegionItem.InvoiceMode && _parent != null && _parent._currentReportDataSourceCursor != null)
            {
                _rootGroupPath = _parent._currentReportDataSourceCursor.CurrentGroupPath;
            }

            IReportDataSource reportDataSource = Planner.GetDataSourceFor(dataRegionItem, _parent == null ? null : _parent._currentReportDataSourceCursor);
            var processingScheme = Planner.GetDataProcessingSchemeFor(reportItem);
            if (reportDataSource != null)
            {
                _currentReportDataSourceCursor = reportDataSource.GetCursor();
                // The new cursor's Parent is the parent host's cursor, or null on a root host.
                // This links nested regions for cross-grouping.
                _currentReportDataSourceCursor.Parent = _parent == null ? null : _parent._currentReportDataSourceCursor; //set parent in cross-grouping
                _currentProcessingCursor = new ProcessingCursor(_currentReportDataSourceCursor, processingScheme);
            }
            return _currentProcessingCursor;
        }

        /// <summary>
        /// Only nested items that are neither tables nor charts bind against the parent's cursor,
        /// with the parent's root group path when one was captured. Otherwise a manager-only
        /// accessor is installed only if none exists yet, so an accessor set earlier stays in
        /// place. The binding manager's post-processing flag is copied onto instance items, and the
        /// returned error list is always empty.
        /// </summary>
        public IEnumerable<BindingEngineError> ResolveBindings(IBindable bindable)
        {
            IReportDataSourceCursor reportDataSource = null;
            if (_isNestedItem && !(bindable is Table) && !(bindable is Chart) && _parent != null)
                reportDataSource = _parent._currentReportDataSourceCursor;
            if (reportDataSource != null)
            {
                DataEvaluationContext.DataSourceAccessor = _parent._rootGroupPath != null ? new ReportDataSourceAccessor(reportDataSource, _reportDataSourceManager, _parent._rootGroupPath) : new ReportDataSourceAccessor(reportDataSource, _reportDataSourceManager);
                DataEvaluationContext.ActiveDataSource = reportDataSource.CurrentModelDataSource; //pass the ReportDataSource of the (Sub)Report
            }
            else if (DataEvaluationContext.DataSourceAccessor == null)
                DataEvaluationContext.DataSourceAccessor = new ReportDataSourceAccessor(_reportDataSourceManager);

            var bindingManager = new BindingManager(DataEvaluationContext);
            bool requiresPostProcessing = bindingManager.ResolveBindings(bindable);
            var inst = bindable as Instance.ReportItem;
            if (inst != null)
                inst.RequiresPostProcessing = requiresPostProcessing;

            return Enumerable.Empty<BindingEngineError>();
        }

        /// <summary>
        /// Only the first RequireDataStoreAttribute found is used, inherited ones included. Without
        /// one, the processor is returned unwrapped.
        /// </summary>
        private IReportItemProcessor CheckForReportItemProcessorDataStorageProxy(IReportItemProcessor reportItemProcessor, ISerializedDataSourcesManager serializedDataSourcesManager)
        {
            Type processorType = reportItemProcessor.GetType();

            object[] requireDataStore = processorType.GetCustomAttributes(typeof(RequireDataStoreAttribute), true);

            if (requireDataStore.Length > 0)
            {
                var dataStoreAttribute = requireDataStore[0] as RequireDataStoreAttribute;

                if (dataStoreAttribute != null)
                {
                    return new ReportItemProcessorDataStorageProxy(reportItemProcessor, dataStoreAttribute.DataStoreRequirementsType, dataStoreAttribute.DataStoreLoaderType, Planner, serializedDataSourcesManager);
                }
            }

            return reportItemProcessor;
        }
    }
}

/*
 * Wraps another report item processor so that, once it finishes, the produced item is tagged with
 * what its data store needs. After a Done result it creates the requirements type with the item as
 * constructor argument and gives each data requirement a fresh id. When the planner serializes
 * data sources, it stores each referenced source's required fields as bytes under that id, then
 * drops those sources from the planner. The item then receives the deserialization flag, the
 * loader type's full name and a string listing every id with its expression. Cancel and both
 * properties go straight to the wrapped processor.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Synetors.Reports.Engine
{
    internal class ReportItemProcessorDataStorageProxy : IReportItemProcessor
    {
        private readonly IReportItemProcessor _reportItemProcessor;
        private readonly Type _dataStoreRequirementsType;
        private readonly Type _dataStoreLoaderType;
        private readonly IPlanner _planner;
        private readonly ISerializedDataSourcesManager _serializedDataSourcesManager;
        /// <summary>
        /// Set anew on each completed ProcessItem call; nothing in this class reads it after that
        /// call.
        /// </summary>
        private IDataStoreRequirements _dataStoreRequirements;

        public ReportItemProcessorDataStorageProxy(IReportItemProcessor reportItemProcessor, Type dataStoreRequirementsType, Type dataStoreLoaderType, IPlanner planner, ISerializedDataSourcesManager serializedDataSourcesManager)
        {
            _reportItemProcessor = reportItemProcessor;
            _dataStoreRequirementsType = dataStoreRequirementsType;
            _dataStoreLoaderType = dataStoreLoaderType;
            _planner = planner;
            _serializedDataSourcesManager = serializedDataSourcesManager;
        }

        public Instance.ReportItem ProcessItem(Rectangle boundaries)
        {
            try
            {
                var reportItem = _reportItemProcessor.ProcessItem(boundaries);

                // Any other status returns the item untouched, with no requirement data attached.
                if (ProcessingStatus == ProcessingStatus.Done)
                {
                    // The type needs a constructor taking the item; if the instance is not an
                    // IDataStoreRequirements, the as cast gives null and the item is returned
                    // without tagging.
                    _dataStoreRequirements = Activator.CreateInstance(this._dataStoreRequirementsType, reportItem) as IDataStoreRequirements;
                    if (_dataStoreRequirements != null)
                    {
                        var dataReqs = _dataStoreRequirements.GetDataRequirements();
                        var sb = new StringBuilder();
                        var serializedSourceIds = new HashSet<Guid>();
                        foreach (var requirement in dataReqs)
                        {
                            // The same id keys the serialized bytes and opens the requirement's
                            // entry in the string, linking the two.
                            var requirementId = Guid.NewGuid();

                            if (_planner.SerializeDataSources && requirement.ReportDataSourceId != Guid.Empty)
                            {
                                var dataSource = _planner.GetDataSourceById(requirement.ReportDataSourceId);

                                using (var ms = new MemoryStream())
                                {
                                    Data.DataSourceSerializerHelper.Serialize(ms, dataSource, requirement.RequiredFields);
                                    // ToArray returns only the written bytes.
                                    _serializedDataSourcesManager.AddDataSource(requirementId, ms.ToArray());
                                }

                                // Data sources are taken off the planner once every requirement
                                // has been serialized, so a later requirement naming the same id
                                // can still look it up.
                                serializedSourceIds.Add(requirement.ReportDataSourceId);
                            }

                            // Each entry is id;expression#, so two requirements give
                            // id1;expr1#id2;expr2# with a trailing #.
                            sb.Append(requirementId);
                            sb.Append(";");
                            sb.Append(requirement.Expression);
                            sb.Append("#");
                        }

                        foreach (var sourceId in serializedSourceIds)
                        {
                            _planner.RemoveDataSourceById(sourceId);
                        }

                        // Runs even when there were no requirements, leaving an empty requirements
                        // string.
                        Instance.ReportItem.SetRequiresDeserialization(reportItem, _planner.SerializeDataSources);
                        Instance.ReportItem.SetDataStoreLoaderTypeString(reportItem, _dataStoreLoaderType.FullName);
                        Instance.ReportItem.SetDataRequirementsProperties(reportItem, sb.ToString());
                    }
                }
                return reportItem;
            }
            catch (InternalEngineException)
            {
                throw;
            }
            catch (Exception ex)
            {
                var error = new ReportItemProcessorEngineError(_reportItemProcessor.ReportItemDefinition, ErrorSeverity.Severe);

                throw new InternalProcessorException(error.Message, ex);
            }
        }

        public void Cancel()
        {
            _reportItemProcessor.Cancel();
        }

        public ReportItem ReportItemDefinition
        {
            get { return _reportItemProcessor.ReportItemDefinition; }
        }

        public ProcessingStatus ProcessingStatus
        {
            get { return _reportItemProcessor.ProcessingStatus; }
        }
    }
}

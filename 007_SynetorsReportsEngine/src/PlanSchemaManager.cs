/*
 * Builds the data processing scheme for a report item on first request and caches it per item, so
 * later requests for the same item return the same scheme object.
 */
using System.Collections.Generic;
using System.Linq;
using Synetors.Reports;


namespace Synetors.Reports.Engine
{
    internal class PlanSchemaManager : IPlanSchemaManager
    {
        private readonly Report _report;
        private readonly IDictionary<ReportItem, IDataProcessingScheme> _processingSchemes = new Dictionary<ReportItem, IDataProcessingScheme>();

        public PlanSchemaManager(Report report)
        {
            DataContract.NotNull(report, "report");

            _report = report;
        }

        public IEnumerable<IDataProcessingScheme> GetAllSchemas()
        {
            // Contains only schemes already requested through GetSchema.
            return _processingSchemes.Values;
        }

        public IDataProcessingScheme GetSchema(ReportItem item)
        {
            if (!_processingSchemes.ContainsKey(item))
            {
                var factory = new DataProcessingSchemeBuilderFactory();
                // Each miss gets a planner from a new factory, given every data source of the
                // report.
                var planner = factory.GetProcessingPlannerForItem(item, _report.DataSources.ToArray());
                var plannedScheme = planner.GetProcessingPlan();

                _processingSchemes.Add(item, plannedScheme);
            }

            return _processingSchemes[item];
        }
    }
}

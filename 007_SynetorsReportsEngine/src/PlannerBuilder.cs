/*
 * Creates a Planner from the given report, schema manager, data source manager, evaluation
 * contexts and cancellation status, and initializes it before returning, so callers receive a
 * planner whose schemes are already built unless cancellation stopped initialization.
 */
#region Using directives

using Synetors.Reports.Expressions;

#endregion


namespace Synetors.Reports.Engine
{
	internal class PlannerBuilder
	{
		public static IPlanner GetPlanner( Report report, IPlanSchemaManager schemaManager, IReportDataSourceManager reportDataSourceManager, IEvaluationContext dataEvaluationContext, IEvaluationContext parserEvaluationContext, CancelationStatus cancelationStatus )
		{
			Planner planner = new Planner(
				report,
				schemaManager,
				reportDataSourceManager,
				dataEvaluationContext,
                parserEvaluationContext,
                cancelationStatus );

            planner.InitializePlanner();
            return planner;
        }
	}
}

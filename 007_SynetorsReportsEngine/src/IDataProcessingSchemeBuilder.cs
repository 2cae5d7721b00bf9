/*
 * Contract for producing a data processing scheme through GetProcessingPlan.
 */
namespace Synetors.Reports.Engine
{
	interface IDataProcessingSchemeBuilder
	{
		IDataProcessingScheme GetProcessingPlan();

    }
}

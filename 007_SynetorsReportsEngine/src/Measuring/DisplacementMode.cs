/*
 * Int-backed displacement modes numbered from Processing at zero to SplittingTail at four.
 */
namespace Synetors.Reports.Engine.Measuring
{
	internal enum DisplacementMode : int
	{
		Processing,
		Measuring,
		Joining,
		SplittingHead,
		SplittingTail
	}
}

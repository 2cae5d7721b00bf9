/*
 * Single-method contract that measures and re-lays out, returning a bool result.
 */
namespace Synetors.Reports.Engine.Measuring
{
    internal interface IControlMeasurer
    {
        bool MeasureAndRelayout();
    }
}

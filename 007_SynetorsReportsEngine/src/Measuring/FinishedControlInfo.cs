/*
 * Pairs a control instance's rectangle with its accumulated instance progress value.
 */
using System.Windows;

namespace Synetors.Reports.Engine.Measuring
{
    internal struct FinishedControlInfo
    {
        public double AccumulatedInstanceProgress;

        public Rect InstanceRect;
    }
}

namespace Synetors.Controls.Reports
{
    using System.Globalization;
    using Synetors.Reports;

    /// <summary>
    /// The region of the current user: it tells whether measures are shown in metric units.
    /// </summary>
    internal sealed class CurrentRegionInfo : IRegionInfo
    {
        public bool IsMetric
        {
            get { return RegionInfo.CurrentRegion.IsMetric; }
        }
    }
}

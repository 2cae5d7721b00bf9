namespace Synetors.Reports.Instance
{
    /// <summary>
    /// Tells a walk over rendered items whether it has been canceled.
    /// </summary>
    internal interface IReportItemVisitorCancelationProvider
    {
        bool Canceled { get; }
    }
}

namespace Synetors.Reports.Engine
{
    /// <summary>
    /// A visitor over rendered items that is told the number of pages before the walk.
    /// </summary>
    internal interface IReportItemVisitorWithTotalPages : Synetors.Reports.Instance.IReportItemVisitor
    {
        int TotalPages { get; set; }
    }
}

namespace Synetors.Reports.Instance
{
    /// <summary>
    /// One visitor covers every rendered item kind, each with enter and leave callbacks; the
    /// cancelation provider lets the code that drives the walk stop it.
    /// </summary>
    internal interface IReportItemVisitor : IVisitor<Fragment>, IVisitor<Page>, IVisitor<Section>, IVisitor<Label>, IVisitor<Table>, IVisitor<TableRecord>, IVisitor<TableRecordField>, IVisitor<Image>, IVisitor<HorizontalLine>, IVisitor<Chart>
    {
        IReportItemVisitorCancelationProvider CancelationProvider { get; set; }

        void VisitEnter();

        void VisitLeave();
    }
}

namespace Synetors.Reports.Instance
{
    /// <summary>
    /// Enter and leave callbacks bracket each rendered item, letting visitors track nesting depth.
    /// </summary>
    internal interface IVisitor<T> where T : ReportItem
    {
        void VisitEnter(T reportItem);

        void VisitLeave(T reportItem);
    }
}

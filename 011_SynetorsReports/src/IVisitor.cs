/*
 * Enter and leave callbacks for one report item type, constrained to ReportItem.
 */
namespace Synetors.Reports
{
    internal interface IVisitor<T> where T : ReportItem
    {
        void VisitEnter(T reportItem);

        void VisitLeave(T reportItem);
    }
}

/*
 * Visits report, section, tabular, label, line, chart and image items, and adds parameterless
 * enter and leave hooks.
 */
namespace Synetors.Reports
{
    internal interface IReportItemVisitor : IVisitor<Report>, IVisitor<Section>, IVisitor<Tabular>, IVisitor<Label>, IVisitor<HorizontalLine>, IVisitor<Chart>, IVisitor<Image>
    {
        void VisitEnter();
        void VisitLeave();
    }
}

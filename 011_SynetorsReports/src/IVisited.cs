/*
 * Visited side of the visitor pattern. It has one Accept overload per report item type, chosen at
 * compile time by the argument's static type.
 */
namespace Synetors.Reports
{
    internal interface IVisited
    {
        void Accept(ReportItem reportItem);

        void Accept(Section section);

        void Accept(Label label);

        void Accept(Tabular tabular);

        void Accept(Image image);

        void Accept(HorizontalLine horizontalLine);

        void Accept(Chart chart);
    }
}

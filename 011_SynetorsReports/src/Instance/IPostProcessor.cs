namespace Synetors.Reports.Instance
{
    /// <summary>
    /// Receives each rendered item from Process; labels, charts and pages have their own
    /// overloads, every other item comes through the ReportItem one.
    /// </summary>
    internal interface IPostProcessor
    {
        void PostProcessReportItem(Label label);

        void PostProcessReportItem(Chart chart);

        void PostProcessReportItem(Page page);

        void PostProcessReportItem(ReportItem reportItem);
    }
}

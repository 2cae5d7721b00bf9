namespace Synetors.Reports.Instance
{
    /// <summary>
    /// One Accept overload per rendered item kind; Accept(ReportItem) picks the overload of the
    /// item's runtime type.
    /// </summary>
    internal interface IVisited
    {
        void Accept(ReportItem reportItem);

        void Accept(Fragment fragment);

        void Accept(Page page);

        void Accept(Section section);

        void Accept(Label label);

        void Accept(Table table);

        void Accept(TableRecord tableRecord);

        void Accept(TableRecordField tableRecordField);

        void Accept(Image image);

        void Accept(HorizontalLine horizontalLine);

        void Accept(Chart chart);
    }
}

namespace Synetors.Reports.Engine
{
    /// <summary>
    /// Where a report is processed: in this process by the engine, or on a report server. The
    /// viewer, the exporter and the processing session name each place in their own words, so the
    /// names of one place share its value.
    /// </summary>
    public enum ReportProcessingMode
    {
        Local = 0,
        InMemory = Local,
        ClientSide = Local,
        UseLocalSettings = Local,
        Server = 1,
        ServerSide = Server,
        UsePublishedSettings = Server
    }
}

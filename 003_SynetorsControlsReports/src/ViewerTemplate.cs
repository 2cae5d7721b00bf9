namespace Synetors.Controls.Reports
{
    /// <summary>
    /// The names of the viewer template's visual states, as the state machine moves the viewer
    /// between them.
    /// </summary>
    internal static class ViewerTemplate
    {
        internal static class States
        {
            internal const string Empty = XamReportViewer.VisualEmptyState;
            internal const string Loading = XamReportViewer.VisualLoadingState;
            internal const string Loaded = XamReportViewer.VisualLoadedState;
            internal const string ExportingCollapsed = XamReportViewer.VisualExportingCollapsedState;
            internal const string ExportingExpanded = XamReportViewer.VisualExportingExpandedState;
            internal const string FatalErrorOccurred = XamReportViewer.VisualFatalErrorOccurredState;
            internal const string NonFatalErrorOccurred = XamReportViewer.VisualNonFatalErrorOccurredState;
        }
    }
}

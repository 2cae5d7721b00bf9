namespace Synetors.Controls.Reports
{
    /// <summary>
    /// Specifies how a page is fitted into the view.
    /// </summary>
    public enum PageFit
    {
        /// <summary>
        /// ZoomScale is the first member and so the default value.
        /// </summary>
        ZoomScale,
        Width,
        Page
    }
}

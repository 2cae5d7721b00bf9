namespace Synetors.Controls.Reports
{
    /// <summary>
    /// Specifies the orientation of a page.
    /// </summary>
    public enum PageOrientation
    {
        /// <summary>
        /// Portrait is the first member and so the default value.
        /// </summary>
        Portrait,
        Landscape
    }
}

namespace Synetors.Reports.Model
{
    using System.Windows.Media.Imaging;
    using Synetors.Reports.Instance;

    /// <summary>
    /// Renders a report item into a bitmap, for the exporters that place items as images.
    /// </summary>
    internal interface IModelBitmapRenderer
    {
        BitmapSource Render(ReportItem item);
    }
}

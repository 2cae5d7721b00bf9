/*
 * Contract for turning a report instance item into a WPF bitmap, plus a flag saying whether
 * rendering needs the UI thread.
 */
using System.Windows.Media.Imaging;

namespace Synetors.Reports.Controls
{
    internal interface IBitmapRenderingService
    {
        BitmapSource Render( Synetors.Reports.Instance.ReportItem item );

        bool RequiresUiThread
        {
            get;
        }
    }
}

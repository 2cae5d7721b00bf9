/*
 * Measures the rendered width of a string by building a TextBlock with the given family, size,
 * weight and style, then reading its ActualWidth. UI elements belong to the UI thread, so
 * SizeInPixels measures directly when already on it. From any other thread it queues the
 * measurement on the dispatcher and blocks until that finishes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Threading;

namespace Synetors.Documents.Reports.Utils
{

    class FontMeasure
    {
        private static TextBlock _textBlock = null;
        public static double SizeInPixels(string c,
                                          FontFamily fontFamily,
                                          int fontSize,
                                          FontWeight fw,
                                          FontStyle fs)
        {
            if (Deployment.Current.Dispatcher.CheckAccess() == true)
            {
                return SizeInPixelsInternal(fontFamily, fontSize, fw, fs, c);
            }
            else
            {
                // The queued delegate writes the result, which is read only after doneInUi is set.
                // The wait has no timeout, so the dispatcher must be free to run the delegate.
                ManualResetEvent doneInUi = new ManualResetEvent(false);
                double  result = 0.0;
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    result = SizeInPixelsInternal(fontFamily, fontSize, fw, fs, c);
                    doneInUi.Set();
                });
                doneInUi.WaitOne();
                return result;
            }
        }

        private static double SizeInPixelsInternal(FontFamily fontFamily,
                                                   int fontSize,
                                                   FontWeight fw,
                                                   FontStyle fs,
                                                   string c)
        {
            _textBlock = new TextBlock
            {
                FontFamily = fontFamily,
                FontSize = fontSize,
                FontWeight = fw,
                FontStyle = fs,
                Text = c
            };
            return _textBlock.ActualWidth;
 
        }
    }
}

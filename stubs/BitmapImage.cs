// Stand-in for Silverlight's BitmapImage as the report viewer's image download uses it: the
// ImageOpened and ImageFailed events, SetSource(Stream), UriSource and CreateOptions. WPF's
// BitmapImage is sealed and tells of its download with DownloadCompleted, DownloadFailed and
// DecodeFailed instead, and loads a stream with BeginInit/EndInit. This one is a BitmapSource that
// loads into a WPF BitmapImage and shows its pixels. It stands in the viewer's namespace so that
// the viewer's code finds it before WPF's class.
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using WpfBitmapImage = System.Windows.Media.Imaging.BitmapImage;

namespace Synetors.Controls.Reports
{
    public sealed class BitmapImage : BitmapSource
    {
        private WpfBitmapImage _image;
        private Uri _uriSource;

        public event EventHandler<RoutedEventArgs> ImageOpened;

        public event EventHandler<ExceptionRoutedEventArgs> ImageFailed;

        public BitmapCreateOptions CreateOptions { get; set; }

        public Uri UriSource
        {
            get { return _uriSource; }
            set
            {
                _uriSource = value;
                if (value != null)
                {
                    Load(image => { image.CreateOptions = CreateOptions; image.UriSource = value; });
                }
            }
        }

        public void SetSource(Stream streamSource)
        {
            Load(image => { image.CacheOption = BitmapCacheOption.OnLoad; image.StreamSource = streamSource; });
        }

        public override int PixelWidth
        {
            get { return _image == null ? 0 : _image.PixelWidth; }
        }

        public override int PixelHeight
        {
            get { return _image == null ? 0 : _image.PixelHeight; }
        }

        public override double DpiX
        {
            get { return _image == null ? 96 : _image.DpiX; }
        }

        public override double DpiY
        {
            get { return _image == null ? 96 : _image.DpiY; }
        }

        public override PixelFormat Format
        {
            get { return _image == null ? PixelFormats.Pbgra32 : _image.Format; }
        }

        public override BitmapPalette Palette
        {
            get { return _image == null ? null : _image.Palette; }
        }

        public override void CopyPixels(Int32Rect sourceRect, Array pixels, int stride, int offset)
        {
            _image.CopyPixels(sourceRect, pixels, stride, offset);
        }

        public override void CopyPixels(Array pixels, int stride, int offset)
        {
            _image.CopyPixels(pixels, stride, offset);
        }

        public override void CopyPixels(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            _image.CopyPixels(sourceRect, buffer, bufferSize, stride);
        }

        protected override Freezable CreateInstanceCore()
        {
            return new BitmapImage();
        }

        private void Load(Action<WpfBitmapImage> setSource)
        {
            var image = new WpfBitmapImage();
            try
            {
                image.BeginInit();
                setSource(image);
                image.EndInit();
            }
            catch (Exception exception)
            {
                RaiseImageFailed(exception);
                return;
            }

            _image = image;
            if (image.IsDownloading)
            {
                image.DownloadCompleted += (s, e) => ImageOpened?.Invoke(this, new RoutedEventArgs());
                image.DownloadFailed += (s, e) => RaiseImageFailed(e.ErrorException);
                image.DecodeFailed += (s, e) => RaiseImageFailed(e.ErrorException);
            }
            else
            {
                // As in Silverlight, the image tells it is open after the caller has set it up.
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => ImageOpened?.Invoke(this, new RoutedEventArgs())));
            }
        }

        private void RaiseImageFailed(Exception exception)
        {
            // WPF makes its ExceptionRoutedEventArgs only inside the framework.
            var args = (ExceptionRoutedEventArgs)Activator.CreateInstance(typeof(ExceptionRoutedEventArgs),
                BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { null, this, exception }, null);
            ImageFailed?.Invoke(this, args);
        }
    }
}

/*
 * Turns report images into bitmaps from one of three sources (a URL, an embedded image of the
 * owning report, or raw bytes), records one result per bitmap and raises DownloadCompleted for
 * each. DownloadImages hands DownloadImage for every image to UiThreadHelper, then polls
 * DownloadedImagesCount once a second until it reaches the image count or CancelPendingDownloads
 * sets the flag. URL loads finish later, through the ImageOpened or ImageFailed handlers or a
 * two-minute timer. Byte and embedded loads, and failures, record their result at once. The four
 * dictionaries are shared state, and CleanDownloadedImages empties them and resets the counter.
 */
using System;
using System.Collections.Generic;

using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Media.Imaging;

using Synetors.Reports;
using Synetors.Reports.Instance;

using Image = Synetors.Reports.Instance.Image;
namespace Synetors.Controls.Reports
{
    internal class ImagesDownloader : IImagesDownloader
    {
        /// <summary>
        /// Poll interval of the wait loop in DownloadImages, so the wait ends at most about one
        /// second after the count is reached or a cancel.
        /// </summary>
        private const int ImagesDownloadWaitCycleInMilliseconds = 1000;
        private const int DownloadTimeoutInSeconds = 2 * 60;   // 2 minutes

        /// <summary>
        /// Maps each model image to the bitmap that currently stands for it; the placeholder entry
        /// is overwritten once a source-specific bitmap is made.
        /// </summary>
        private readonly IDictionary<Image, BitmapSource> _modelImagesToResult = new Dictionary<Image, BitmapSource>();
        /// <summary>
        /// At most one result per bitmap; BuildAndRaiseImageDownloadResult treats an existing entry
        /// as "already finished" and ignores later outcomes.
        /// </summary>
        private readonly IDictionary<BitmapSource, ImageDownloadResult> _imageDownloadResults = new Dictionary<BitmapSource, ImageDownloadResult>();
        /// <summary>
        /// Every bitmap passed to BuildAndRaiseImageDownloadResult needs an entry here, since it
        /// indexes this dictionary directly and a missing key throws KeyNotFoundException.
        /// </summary>
        private readonly IDictionary<BitmapSource, object> _imageDownloadResultsLocks = new Dictionary<BitmapSource, object>();
        /// <summary>
        /// Timeout timers of URL loads only, removed again by DueDownloadTimer when the load ends.
        /// </summary>
        private readonly IDictionary<BitmapSource, Timer> _imageDownloadTimers = new Dictionary<BitmapSource, Timer>();

        /// <summary>
        /// Set by CancelPendingDownloads; it only ends the wait loop, not the loads themselves.
        /// </summary>
        private bool _cancelled;

        #region IImagesDownloader Members

        public event EventHandler<ImageDownloadEventArgs> DownloadCompleted;

        public void DownloadImages(IEnumerable<Image> imagesToDownload)
        {
            // Cleared first so a cancel from an earlier batch does not end this wait at once.
            this._cancelled = false;
            
            // Time to download the images
            foreach (Image imageToDownload in imagesToDownload)
            {
                // Gives each lambda its own variable, so every queued action downloads its own
                // image.
                Image localImageToDownload = imageToDownload;
                Action action = () => this.DownloadImage(localImageToDownload);

                // Make sure that download starts in UI thread. Otherwise,
                // Images won't be downloaded
                UiThreadHelper.DoInUiThread(action, ex => ex);
            }

            // Wait for all images to download
            int imagesCount = imagesToDownload.Count();

            // The enumerable is read twice, once to queue and once to count; e.g. 3 images exit
            // the loop once three completions, successes or failures, have been counted.
            while (this.DownloadedImagesCount < imagesCount && !this._cancelled)
            {
                Thread.Sleep(ImagesDownloadWaitCycleInMilliseconds);
            }
        }
        
        /// <summary>
        /// Sources are tried in order URL, embedded image name (not starting with "=" and with no
        /// bytes), then bytes; otherwise a failure is recorded. The placeholder bitmap and its lock
        /// are registered first so every early failure has something to record against. Registering
        /// an image that is already present throws from Dictionary.Add, so CleanDownloadedImages
        /// must run between batches that repeat images.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Handled by the BitmapImage.")]
        public void DownloadImage(Image imageToDownload)
        {
            BitmapSource bitmapSource = new BitmapImage();
            bool startTimeoutTimer = false;

            this._modelImagesToResult.Add(imageToDownload, bitmapSource);
            this._imageDownloadResultsLocks.Add(bitmapSource, new object());

            // Try to load Image
            if (!string.IsNullOrEmpty(imageToDownload.ImageUrl))
            {
                // Null here means the string could not be parsed as a URI.
                BitmapSource uriBitmapSource = this.CreateBitmapImageFromUri(imageToDownload.ImageUrl);

                if (uriBitmapSource == null)
                {
                    this.DownloadedImagesCount++;
                    this.BuildAndRaiseImageDownloadResult(bitmapSource, true, new InvalidOperationException(SR.ImageNotFoundErrorMsg));
                    return;
                }

                // The URI bitmap brought its own lock, so the placeholder's is dropped.
                this._imageDownloadResultsLocks.Remove(bitmapSource);
                bitmapSource = uriBitmapSource;

                this._modelImagesToResult[imageToDownload] = bitmapSource;
                // Only URL loads finish asynchronously, so only they get a timeout timer.
                startTimeoutTimer = true;
            }
            else if (!string.IsNullOrEmpty(imageToDownload.ImageName) && !imageToDownload.ImageName.StartsWith("=", StringComparison.Ordinal) && imageToDownload.ImageBytes == null)
            {
                EmbeddedImage embeddedImage;
                // Embedded images are looked up in the report the image belongs to; without a
                // report there is nothing to search.
                Report report = Utilities.GetReport(imageToDownload.RelatedImage);

                if (report == null)
                {
                    this.DownloadedImagesCount++;
                    this.BuildAndRaiseImageDownloadResult(bitmapSource, true, new InvalidOperationException(SR.CannotFindReportErrorMsg));
                    return;
                }

                // Try to load EmbeddedImage
                embeddedImage = report.EmbeddedImages.Where(i => i.Name.Equals(imageToDownload.ImageName, StringComparison.Ordinal)).FirstOrDefault();

                // The first ordinal name match is used; a match without data counts as not found.
                if (embeddedImage != null && embeddedImage.ImageData != null)
                {
                    this._imageDownloadResultsLocks.Remove(bitmapSource);
                    // Stream bitmaps have no UriSource, so BitmapImageImageOpened ignores them and
                    // the success must be recorded right here.
                    bitmapSource = this.CreateBitmapImageFromStream(new MemoryStream(embeddedImage.ImageData));
                    this._modelImagesToResult[imageToDownload] = bitmapSource;

                    this.DownloadedImagesCount++;
                    this.BuildAndRaiseImageDownloadResult(bitmapSource, false, null);
                }
                else
                {
                    // A missing embedded image is counted as done, with its error, so that
                    // DownloadImages does not wait for it.
                    this.DownloadedImagesCount++;
                    this.BuildAndRaiseImageDownloadResult(bitmapSource, true, new InvalidOperationException(SR.ImageNotFoundErrorMsg));
                    return;
                }
            }
            else if (imageToDownload.ImageBytes != null)
            {
                // Try to load ImageBytes
                this._imageDownloadResultsLocks.Remove(bitmapSource);
                bitmapSource = this.CreateBitmapImageFromStream(new MemoryStream(imageToDownload.ImageBytes));
                this._modelImagesToResult[imageToDownload] = bitmapSource;

                this.DownloadedImagesCount++;
                this.BuildAndRaiseImageDownloadResult(bitmapSource, false, null);
            }
            else
            {
                // Reached with no URL, no bytes and a name that is empty or starts with "=".
                this.DownloadedImagesCount++;
                this.BuildAndRaiseImageDownloadResult(bitmapSource, true, new InvalidOperationException(SR.ImageNotFoundErrorMsg));
                return;
            }

            if (startTimeoutTimer)
            {
                // One-shot timer: due after 120000 ms, no period, with the bitmap passed as its
                // state.
                var timer = new Timer(this.TimeoutOccurred, bitmapSource, DownloadTimeoutInSeconds * 1000, Timeout.Infinite);
                this._imageDownloadTimers.Add(bitmapSource, timer);
            }
        }

        public int DownloadedImagesCount { get; private set; }

        /// <summary>
        /// Two lookups, image to bitmap and bitmap to result; null if the image was never
        /// registered or its URL load has not finished.
        /// </summary>
        public ImageDownloadResult GetDownloadedImageResult(Image imageToDownload)
        {
            BitmapSource bitmap;
            ImageDownloadResult result;

            if (!this._modelImagesToResult.TryGetValue(imageToDownload, out bitmap))
                return null;

            if (this._imageDownloadResults.TryGetValue(bitmap, out result))
                return result;

            return null;
        }

        /// <summary>
        /// After this, a timer that fires later finds its bitmap missing from _modelImagesToResult
        /// and returns without doing anything.
        /// </summary>
        public void CleanDownloadedImages()
        {
            this._modelImagesToResult.Clear();
            this._imageDownloadResults.Clear();
            this._imageDownloadTimers.Clear();
            this._imageDownloadResultsLocks.Clear();
            this.DownloadedImagesCount = 0;
        }

        /// <summary>
        /// Loads already started keep running and may still raise DownloadCompleted.
        /// </summary>
        public void CancelPendingDownloads()
        {
            this._cancelled = true;
        }

        #endregion

        /// <summary>
        /// Does nothing for null or for bitmaps without a timer, such as stream-loaded ones.
        /// </summary>
        private void DueDownloadTimer(BitmapSource bitmapSource)
        {
            if (bitmapSource == null)
                return;

            Timer timer;
            if (!this._imageDownloadTimers.TryGetValue(bitmapSource, out timer))
                return;

            // Infinite due time and period stop any further callback before the entry is dropped.
            timer.Change(Timeout.Infinite, Timeout.Infinite);
            this._imageDownloadTimers.Remove(bitmapSource);
        }

        private BitmapSource CreateBitmapImageFromStream(Stream stream)
        {
            var retVal = new BitmapImage();
            // The lock is added before SetSource so the handlers can find it.
            this._imageDownloadResultsLocks.Add(retVal, new object());

            retVal.ImageOpened += this.BitmapImageImageOpened;
            retVal.ImageFailed += this.BitmapImageImageFailed;
            retVal.SetSource(stream);

            return retVal;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "In WPF, when an URI is not valid, an exception is thrown and we need to catch it.")]
        private BitmapSource CreateBitmapImageFromUri(string uri)
        {
            var retVal = new BitmapImage { CreateOptions = BitmapCreateOptions.None };
            this._imageDownloadResultsLocks.Add(retVal, new object());

            retVal.ImageOpened += this.BitmapImageImageOpened;
            retVal.ImageFailed += this.BitmapImageImageFailed;        

            // A string that is no URI gives null, which DownloadImage reports as a failed image.
            try
            {
                retVal.UriSource = new Uri(uri, UriKind.RelativeOrAbsolute);
            }
            catch (UriFormatException)
            {
                return null;
            }

            return retVal;
        }

        /// <summary>
        /// Stops the timeout, counts the image as done and records the failure with the exception
        /// WPF reports.
        /// </summary>
        private void BitmapImageImageFailed(object sender, System.Windows.ExceptionRoutedEventArgs e)
        {
            var bitmapSource = (BitmapSource)sender;

            this.DueDownloadTimer(bitmapSource);
            this.DownloadedImagesCount++;
            this.BuildAndRaiseImageDownloadResult(bitmapSource, true, e.ErrorException);
        }

        private void BitmapImageImageOpened(object sender, System.Windows.RoutedEventArgs e)
        {
            var bitmapSource = (BitmapSource)sender;
            var bitmapImage = bitmapSource as BitmapImage;

            // Image is being reseted
            if (bitmapImage != null && (bitmapImage.UriSource == null || string.IsNullOrEmpty(bitmapImage.UriSource.ToString())))
            {
                // Covers both a reset bitmap and stream-loaded bitmaps, which never get a
                // UriSource; their results were recorded at creation.
                return;
            }

            this.DueDownloadTimer(bitmapSource);
            this.DownloadedImagesCount++;
            this.BuildAndRaiseImageDownloadResult(bitmapSource, false, null);
        }

        private void RaiseDownloadCompletedEvent(ImageDownloadEventArgs downloadEventArgs)
        {
            if (this.DownloadCompleted != null)
            {
                this.DownloadCompleted(this, downloadEventArgs);
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread from System.Threading.Timer; bitmaps no longer tracked
        /// (after CleanDownloadedImages) are skipped before the work is sent to the UI thread.
        /// </summary>
        private void TimeoutOccurred(object state)
        {
            var bitmapSource = (BitmapSource)state;

            if (bitmapSource == null || !this._modelImagesToResult.Values.Any(x => ReferenceEquals(x, bitmapSource)))
                return;

            Action action = () =>
            {
                // Dispose eventhandlers
                ((BitmapImage)bitmapSource).ImageOpened -= this.BitmapImageImageOpened;
                ((BitmapImage)bitmapSource).ImageFailed -= this.BitmapImageImageFailed;

                // If a load result was already recorded, BuildAndRaiseImageDownloadResult adds
                // nothing and raises no event.
                this.DownloadedImagesCount++;
                this.BuildAndRaiseImageDownloadResult(bitmapSource, true, new InvalidOperationException(SR.TimeoutDownloadingImageErrorMsg));
            };

            // Change download state in the UI thread
            UiThreadHelper.DoInUiThread(action, ex => ex);
        }

        /// <summary>
        /// Under the bitmap's own lock the first outcome wins: a second call, e.g. timeout after
        /// success, returns early, and the event is raised while the lock is held.
        /// </summary>
        private void BuildAndRaiseImageDownloadResult(BitmapSource bitmapSource, bool errorDownloading, Exception downloadException)
        {
            ImageDownloadResult result;

            lock (this._imageDownloadResultsLocks[bitmapSource])
            {
                if (this._imageDownloadResults.TryGetValue(bitmapSource, out result))
                    return;

                result = new ImageDownloadResult(errorDownloading, downloadException, bitmapSource);
                this._imageDownloadResults.Add(bitmapSource, result);

                this.RaiseDownloadCompletedEvent(new ImageDownloadEventArgs(result));                
            }
        }
    }

    /// <summary>
    /// Carries only the error flag and exception; the bitmap itself is reached through
    /// GetDownloadedImageResult.
    /// </summary>
    internal class ImageDownloadEventArgs : EventArgs
    {
        public ImageDownloadEventArgs(ImageDownloadResult result)
        {
            this.ErrorDownloading = result.ErrorDownloading;
            this.DownloadException = result.DownloadException;
        }

        public bool ErrorDownloading { get; private set; }
        public Exception DownloadException { get; private set; }
    }

    /// <summary>
    /// Immutable outcome of one image load, stored per bitmap; BitmapSource is set for failures as
    /// well.
    /// </summary>
    internal class ImageDownloadResult
    {
        public ImageDownloadResult(bool errorDownloading, Exception downloadException, BitmapSource bitmapSource)
        {
            this.ErrorDownloading = errorDownloading;
            this.DownloadException = downloadException;
            this.BitmapSource = bitmapSource;
        }

        public bool ErrorDownloading { get; private set; }
        public Exception DownloadException { get; private set; }
        public BitmapSource BitmapSource { get; private set; }
    }
}

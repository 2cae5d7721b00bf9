using System.Collections.Generic;
using Synetors.Reports.Instance;

namespace Synetors.Controls.Reports
{
    /// <summary>
    /// Represents an entity that downloads images.
    /// </summary>
    internal interface IImagesDownloader
    {
        /// <summary>
        /// Occurs when all images are downloaded.
        /// </summary>
        event System.EventHandler<ImageDownloadEventArgs> DownloadCompleted;

        /// <summary>
        /// Starts the download process for the specified images.
        /// </summary>
        /// <param name="imagesToDownload">The images to download.</param>
        void DownloadImages(IEnumerable<Image> imagesToDownload);

        /// <summary>
        /// Downloads the image.
        /// </summary>
        /// <param name="imageToDownload">The image to download.</param>
        void DownloadImage(Image imageToDownload);

        /// <summary>
        /// Gets the count of already downloaded images.
        /// </summary>
        /// <returns>Count of already downloaded images.</returns>
        int DownloadedImagesCount { get; }

        /// <summary>
        /// Gets the result of the previous download attempt for the passed image.
        /// </summary>
        /// <param name="imageToDownload">The previously downloaded image.</param>
        /// <returns>The result of the previous download attempt</returns>
        ImageDownloadResult GetDownloadedImageResult(Image imageToDownload);

        /// <summary>
        /// Cleans all downloaded images.
        /// </summary>
        void CleanDownloadedImages();
    }
}

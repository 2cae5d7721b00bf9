/*
 * Converts image bytes and image files to URLs and URLs back to bytes, and can save image bytes to
 * a file.
 */
using Synetors.Reports.Instance;

namespace Synetors.Reports.Engine
{
    internal interface IMappedImagesManager
    {
        string ImageUrlFromImageBytes( byte[] imageBytes );

        string ImageUrlFromImageFile( string imageFilePath );

        byte[] ImageBytesFromImageUrl( string imageUrl );

        /// <summary>
        /// Check this before relying on local storage, for example before calling SaveImageToFile.
        /// </summary>
        bool CanUseLocalStorage
        {
            get;
        }

        string SaveImageToFile( byte[] imageBytes );
    }
}

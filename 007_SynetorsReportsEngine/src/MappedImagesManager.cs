/*
 * Resolves report images between file paths, urls and stored bytes. A rooted path to an existing
 * file is mapped to a url computed from the file's bytes, and that url is kept per path. A url's
 * last segment selects a byte array in the storage's IMAGES module under ITEM. Saving to a file
 * works only with a storage that also implements ILocalStorage.
 */
#region using Directives

using System;
using System.Collections.Generic;
using System.IO;

using Synetors.Reports;
using System.Globalization;

#endregion // using Directives

namespace Synetors.Reports.Engine
{
    /// <summary>
    /// Maps report images to urls and to image data kept in the report storage.
    /// </summary>
    internal class MappedImagesManager : IMappedImagesManager
    {
        /// <summary>
        /// Module and key under which image bytes are looked up; the image's number is the item
        /// index.
        /// </summary>
        private const String ModuleName = "IMAGES";
        private const String EntryKey = "ITEM";

        private readonly IReportStorage _storage;

        /// <summary>
        /// Url per rooted file path, filled on the first request for that path.
        /// </summary>
        private readonly IDictionary<String, String> _fileToId = new Dictionary<String, String>();

        public MappedImagesManager(IReportStorage storage)
        {
            Synetors.Reports.DataContract.NotNull(storage, "storage");
            this._storage = storage;
        }

        public String ImageUrlFromImageBytes(Byte[] imageBytes)
        {
            return String.Empty;
        }

        public String ImageUrlFromImageFile(String imageFilePath)
        {
            // A relative path is returned unchanged as its own url.
            if (Path.IsPathRooted(imageFilePath) == false) return imageFilePath;
            // A rooted path to a missing file gets an empty url, and nothing is cached for it.
            if (File.Exists(imageFilePath) == false) return String.Empty;

            if (!_fileToId.ContainsKey(imageFilePath))
            {
                lock (_fileToId)
                {
                    _fileToId[imageFilePath] = this.ImageUrlFromImageBytes(File.ReadAllBytes(imageFilePath));
                }
            }

            return _fileToId[imageFilePath];
        }

        public Byte[] ImageBytesFromImageUrl(String imageUrl)
        {
            Synetors.Reports.DataContract.NotNull(imageUrl, "imageUrl");

            // Takes the text after the last '/'; with no '/' the index is 0 and the whole url is
            // used.
            String idString = imageUrl.Substring(imageUrl.LastIndexOf('/') + 1);
            // The digits before the first dot are the index, so "images/12.png" gives 12; a name
            // without a dot or with a non-numeric stem throws.
            Int32 id = Int32.Parse(idString.Substring(0, idString.IndexOf('.')), CultureInfo.InvariantCulture);
            
            var result = this._storage.Restore<Byte[]>(ModuleName, EntryKey, id);
            return result;
        }

        public Boolean CanUseLocalStorage
        {
            // Callers check this before SaveImageToFile.
            get { return this._storage is ILocalStorage; }
        }

        public String SaveImageToFile(Byte[] imageBytes)
        {
            // The cast throws InvalidCastException when the storage is not an ILocalStorage.
            return ((ILocalStorage)this._storage).ToFile(imageBytes);
        }
    }
}

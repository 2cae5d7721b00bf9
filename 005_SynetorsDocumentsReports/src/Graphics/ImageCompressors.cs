#region Using directives
#endregion // Using directives

namespace Synetors.Documents.Reports.Graphics
{
    #region ImageCompressors
    /// <summary>
    /// Provides quick access to the ready to use <see cref="ImageCompressor"/> objects.
    /// </summary>
    public static class ImageCompressors
    {
        #region Member Variable Declarations

        /// <summary>
        /// Shared default instances: JPEG uses quality 75. Both live for the whole process.
        /// </summary>
        static JPEGCompressor _jpeg = new JPEGCompressor();
        static FlateCompressor _flate = new FlateCompressor();

        #endregion // Member Variable Declarations

        #region Public properties

        #region JPEG
        /// <summary>
        /// The <see cref="JPEGCompressor"/>.
        /// </summary>
        public static JPEGCompressor JPEG { get { return _jpeg; } }
        #endregion // JPEG

        #region Flate
        /// <summary>
        /// The <see cref="FlateCompressor"/>.
        /// </summary>
        public static FlateCompressor Flate { get { return _flate; } }
        #endregion // Flate

        #endregion // Public properties
    }
    #endregion // ImageCompressors
}

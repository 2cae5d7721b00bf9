#region Using directives
using System;
using System.IO;
#endregion // Using directives

namespace Synetors.Documents.Reports.Graphics
{
    /// <summary>
    /// <see cref="Image"/> compressor that use the RFC 1951 method.
    /// </summary>
    /// <seealso cref="JPEGCompressor"/>
    /// <seealso cref="FlateCompressor"/>
    /// <seealso cref="ImageCompressors"/>
    public class FlateCompressor : ImageCompressor
    {
        #region Member Variables
        /// <summary>
        /// Each instance owns its own deflater, but equality ignores it. Any two Flate compressors
        /// compare equal.
        /// </summary>
        Utils.FlateCompressor _compressor;
        #endregion // Member Variables

        #region Constructor

        /// <summary>
        /// Initializes new instance of <see cref="FlateCompressor"/> class.
        /// </summary>
        public FlateCompressor()
        {
            this._compressor = new Utils.FlateCompressor();
        }
        #endregion // Constructor

        #region Base class overrides

        #region Compress
        /// <summary>
        /// Compresses the contents of an <see cref="Image"/> object.
        /// </summary>
        /// <param name="image">The image to compress.</param>
        /// <param name="converter">An <see cref="ImageConverter"/> used to interpret the contents of the image.</param>
        /// <returns>A <see cref="MemoryStream"/> that is the compressed representation of the image.</returns>
        /// <exception cref="ArgumentNullException">Either image or converter is null.</exception>
        public override System.IO.MemoryStream Compress(Image image, ImageConverter converter)
        {
            if (image == null)
            {
                throw new ArgumentNullException("image");
            }
            if (converter == null)
            {
                throw new ArgumentNullException("converter");
            }

            // The converter decides the raw layout, for example 1bpp, 8bpp or 24bpp. Deflate then
            // compresses those bytes as they are.
            MemoryStream image_data = converter.ToStream(image);
            // ToStream returns a stream positioned at its end after writing. Without this rewind,
            // Deflate would read nothing.
            image_data.Position = 0;
            return this._compressor.Deflate(image_data);
        }
        #endregion // Compress

        #region Equals
        /// <summary>
        /// Checks whether the other <see cref="ImageCompressor"/> refer to a compressor that uses
        /// the same compression algorithm.
        /// </summary>
        /// <param name="compressor">The other <see cref="ImageCompressor"/>.</param>
        /// <returns>True if the other <see cref="ImageCompressor"/> is the same instance or
        /// if it refers to a <see cref="FlateCompressor"/>. Otherwise returns false.</returns>
        public override bool Equals(ImageCompressor compressor)
        {
            if (compressor == null)
            {
                return false;
            }
            if (compressor == this)
            {
                return true;
            }
            // Every FlateCompressor is equal to every other, since it carries no settings. This
            // matches the constant hash below.
            if (compressor.Type == CompressorType.Flate)
            {
                return true;
            }
            return false;
        }
        #endregion // Equals

        #region GetHashCode
        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>A 32-bit signed integer hash code.</returns>
        public override int GetHashCode()
        {
            return CompressorType.Flate.GetHashCode();
        }
        #endregion // GetHashCode

        #region Type
        /// <summary>
        /// Represents the compression type of the <see cref="FlateCompressor"/>.
        /// </summary>
        public override CompressorType Type
        {
            get { return CompressorType.Flate; }
        }

        #endregion // Type

        #endregion // Base class overrides
    }
}

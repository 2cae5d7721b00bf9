#region Using directives
using System;
#endregion // Using directives

namespace Synetors.Documents.Reports.Graphics
{
    /// <summary>
    /// <see cref="Image"/> compressor that use the JPEG Baseline DCT method.
    /// </summary>
    /// <seealso cref="JPEGCompressor"/>
    /// <seealso cref="FlateCompressor"/>
    /// <seealso cref="ImageCompressors"/>
    public class JPEGCompressor : ImageCompressor
    {
        #region Member Variables

        /// <summary>
        /// No range is enforced here. The value is stored as given, even outside 1 to 100.
        /// </summary>
        int _quality;

        #endregion // Member Variables

        #region Constructor
        /// <summary>
        /// Constructor. Initializes new instance of <see cref="JPEGCompressor"/> class.
        /// </summary>
        public JPEGCompressor()
            :this(75)
        { }

        /// <summary>
        /// Initializes new instance of <see cref="JPEGCompressor"/> class.
        /// </summary>
        /// <param name="quality">A number between 1 and 100 specifying the 
        /// quality of the compressed image. A smaller number will produce a
        /// smaller image, but the difference between the decompressed image
        /// and the original will be larger. Value 100 may increase the size of
        /// the compressed image.
        /// </param>
        public JPEGCompressor(int quality)
        {
            // Quality takes part in Equals and GetHashCode, so two compressors with different
            // quality never compare equal.
            this._quality = quality;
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

            // Return the ImageCodecInfo for the MimeType image/jpeg.
            System.Drawing.Imaging.ImageCodecInfo info = Image.GetEncoderInfo("image/jpeg");

            // The stream is left positioned at the end of the written data. Callers must rewind it
            // before reading.
            System.IO.MemoryStream stream = new System.IO.MemoryStream();

            System.Drawing.Bitmap bitmap = converter.ToNative(image);

            // The stored quality is passed to the encoder as its quality parameter.
            System.Drawing.Imaging.EncoderParameters parameters = new System.Drawing.Imaging.EncoderParameters(1);
            parameters.Param[0] = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)this._quality);
            bitmap.Save(stream, info, parameters);

            return stream;
        }

        #endregion // Compress

        #region Equals
        /// <summary>
        /// Checks whether the other <see cref="ImageCompressor"/> refer to a compressor that uses
        /// the same compression algorithm
        /// </summary>
        /// <param name="compressor">The other <see cref="ImageCompressor"/>.</param>
        /// <returns>True if the other <see cref="ImageCompressor"/> is the same instance or
        /// if it refers to a <see cref="JPEGCompressor"/>. Otherwise returns false.</returns>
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
            // The cast relies on every compressor that reports the JPEG type being a
            // JPEGCompressor. Any other class that reported JPEG would throw InvalidCastException
            // here.
            if (compressor.Type == CompressorType.JPEG)
            {
                JPEGCompressor c = (JPEGCompressor)compressor;
                if (this._quality == c.Quality)
                {
                    return true;
                }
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
            // Matches Equals: equal type and quality give equal hashes, so the pair can be used as
            // a dictionary key.
            return CompressorType.JPEG.GetHashCode() ^ this._quality.GetHashCode();
        }
        #endregion // GetHashCode

        public override CompressorType Type
        {
            get 
            {
                return CompressorType.JPEG;
            }
        }

        #endregion // Base class overrides

        #region Public Properties

        #region Quality
        /// <summary>
        /// Quality of the compression.
        /// </summary>
        public int Quality { get { return this._quality; } }

        #endregion // Quality

        #endregion // Public Properties
    }
}

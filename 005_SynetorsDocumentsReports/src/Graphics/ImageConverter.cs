#region Using directives

using System;
using System.IO;

#endregion // Using directives

namespace Synetors.Documents.Reports.Graphics
{
    /// <summary>
    /// Represents a class that can interpret the data of an <see cref="Image"/>.
    /// </summary>
    public abstract class ImageConverter
    {
        #region Constructor
        /// <summary>
        /// Protected constructor
        /// </summary>
        protected ImageConverter()
        {
        }
        #endregion

        #region Public properties

        #region Type
        /// <summary>
        /// Returns the type of the ImageConverter.
        /// </summary>
        public abstract ConverterType Type { get; }
        #endregion // Type

        #endregion // Public properties

        #region Public methods

        #region Equals
        /// <summary>
        /// Indicates whether the speciefied converter is equal to the current instance.
        /// </summary>
        /// <param name="converter">The other converter.</param>
        /// <returns>
        /// True if the other converter refers to the same instance or
        /// refers to a converter of the same type, but not an instance of <see cref="BWImageConverter"/>
        /// with different level or invert, and false otherwise.
        /// </returns>
        public abstract bool Equals(ImageConverter converter);
        #endregion // Equals

        #endregion // Public methods

        #region Internal methods

        #region ToImage
        /// <summary>
        /// Converts the 24bpp image to a new image.
        /// </summary>
        /// <param name="image">The image.</param>
        /// <returns>The new image.</returns>
        /// <exception cref="ArgumentNullException">image is null. </exception>
        public abstract Image ToImage(Image image);
        #endregion // ToImage

        #region ToStream
        /// <summary>
        /// Converts the 24bpp image to bit stream which represents an 1bpp image.
        /// </summary>
        /// <param name="image">The image.</param>
        /// <returns>The bit stream.</returns>
        internal abstract MemoryStream ToStream(Image image);
        #endregion // ToStream
       
        #region ToNative
        /// <summary>
        /// Converts 24bpp image to native image (System.Drawing.Bitmap).
        /// </summary>
        /// <param name="image">The image.</param>
        /// <returns>The native image.</returns>
        internal abstract System.Drawing.Bitmap ToNative(Image image);
        #endregion // ToNative

        #endregion // Internal methods
    }
}

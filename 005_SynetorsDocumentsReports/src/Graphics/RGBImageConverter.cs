#region Using directives

using System;
using System.Drawing.Imaging;
using System.IO;

#endregion // Using directives

namespace Synetors.Documents.Reports.Graphics
{
    /// <summary>
    /// An <see cref="ImageConverter"/> that converts 24bpp image to 24bpp image.
    /// </summary>
    /// <remarks>
    /// The source <see cref="Image"/> is interpreted as a 24bpp 24-bit RBG image with 
    /// 8 bits per pixel alocated for red, another 8 for green, and another for 8 for blue.
    /// </remarks>
    /// <seealso cref="BWImageConverter"/>
    /// <seealso cref="GreyImageConverter"/>
    /// <seealso cref="RGBImageConverter"/>
    /// <seealso cref="ImageConverters.BW"/>
    /// <seealso cref="ImageConverters.Grey"/>
    /// <seealso cref="ImageConverters.RGB"/>
    public class RGBImageConverter : ImageConverter
    {
        #region Base class overrides

        #region Equals
        /// <summary>
        /// Indicates whether the speciefied converter is equal to the current instance.
        /// </summary>
        /// <param name="converter">The other converter.</param>
        /// <returns>True if the other converter refers to the same instance or
        /// refers to a <see cref="RGBImageConverter"/>, and false otherwise.</returns>
        public override bool Equals(ImageConverter converter)
        {
            if (converter == null)
            {
                return false;
            }
            if (converter == this)
            {
                return true;
            }
            // Every RGB converter is equal to every other, because it has no settings.
            if (converter.Type == ConverterType.RGB)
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
            return ConverterType.RGB.GetHashCode();
        }
        #endregion // GetHashCode

        #region ToImage
        /// <summary>
        /// Converts the 24bpp image to a new image.
        /// </summary>
        /// <param name="image">The image.</param>
        /// <returns>The new image.</returns>
        /// <exception cref="ArgumentNullException">image is null. </exception>
        public override Image ToImage(Image image)
        {
            if (image == null)
            {
                throw new ArgumentNullException("image");
            }
            return ToImage(image.Width, image.Height, image.Data);
        }
        #endregion // ToImage

        #region ToNative
        /// <summary>
        /// Converts 24bpp image to native image (System.Drawing.Bitmap).
        /// </summary>
        /// <param name="image">The image.</param>
        /// <returns>The native image.</returns>
        internal override System.Drawing.Bitmap ToNative(Image image)
        {
            if (image == null)
            {
                throw new ArgumentNullException("image");
            }
            return ToNative(image.Width, image.Height, image.Data);
        }
        #endregion // ToNative

        #region ToStream
        /// <summary>
        /// Converts the 24bpp image to bit stream which represents a 24bpp image.
        /// </summary>
        /// <param name="image">The image.</param>
        /// <returns>The bit stream.</returns>
        internal override MemoryStream ToStream(Image image)
        {
            if (image == null)
            {
                throw new ArgumentNullException("image");
            }
            return ToStream(image.Width, image.Height, image.Data);
        }
        #endregion // ToStream

        #region Type
        /// <summary>
        /// Returns the type of the ImageConverter.
        /// </summary>
        public override ConverterType Type
        {
            get
            {
                return ConverterType.RGB;
            }
        }
        #endregion // Type

        #endregion // Base class overrides

        #region Private Methods

        /// <summary>
        /// Copies exactly width*height*3 bytes into a new array. Any extra bytes in data are
        /// dropped, and data that is too short throws.
        /// </summary>
        private static Image ToImage(int width, int height, byte[] data)
        {
            int length = width * height * 3;
            byte[] result = new byte[length];
            System.Array.Copy(data, result, length);
            return new Image(width, height, result);
        }

        private static System.Drawing.Bitmap ToNative(int width, int height, byte[] data)
        {
            // Always takes the SetPixel path. The LockBits version below is never called from
            // here.
            return ToNativeSafe(width, height, data);
        }

        [System.Security.SecurityCritical]
        private static System.Drawing.Bitmap ToNativeInterop(int width, int height, byte[] data)
        {
            System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(width, height);
            System.Drawing.Rectangle rectangle = new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height);
            System.Drawing.Imaging.BitmapData bitmapData = bitmap.LockBits(rectangle, System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            IntPtr buffer = bitmapData.Scan0;
            byte[] result = new byte[height * bitmapData.Stride];
            for (int i = 0; i < height; i++)
            {
                for (int j = 0; j < bitmapData.Width; j++)
                {
                    int index_original = i * width * 3 + (j * 3);
                    int index = (i * bitmapData.Stride) + (j * 3);
                    // Format24bppRgb stores each pixel in memory as B, G, R, so the channels are
                    // swapped here.
                    result[index] = data[index_original + 2];
                    result[index + 1] = data[index_original + 1];
                    result[index + 2] = data[index_original + 0];
                }
            }
            // The result buffer is never copied into the locked bits, so this path leaves the
            // bitmap blank.
            bitmap.UnlockBits(bitmapData);
            return bitmap;
        }

        private static System.Drawing.Bitmap ToNativeSafe(int width, int height, byte[] data)
        {
            System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(width, height, PixelFormat.Format24bppRgb);
            for (int i = 0; i < height; i++)
            {
                int index_original = i * width * 3;
                for (int j = 0; j < width; j++)
                {
                    byte r = data[index_original++];
                    byte g = data[index_original++];
                    byte b = data[index_original++];
                    bitmap.SetPixel(j, i, System.Drawing.Color.FromArgb(r, g, b));
                }
            }
            return bitmap;
        }

        /// <summary>
        /// Writes the packed RGB bytes as they are, and leaves the stream positioned at the end.
        /// </summary>
        private static MemoryStream ToStream(int width, int height, byte[] data)
        {
            MemoryStream result = new MemoryStream();
            int length = (width * height * 3);
            result.Write(data, 0, length);
            return result;
        }
        #endregion // Private Methods
    }

    #region ImageConverters

    /// <summary>
    /// Provides access to ready to use <see cref="ImageConverter"/> instances.
    /// </summary>
    public static class ImageConverters
    {
        #region Member Variables

        /// <summary>
        /// Shared defaults: BW uses a threshold of 120 with no inversion.
        /// </summary>
        static RGBImageConverter _rgb = new RGBImageConverter();
        static GreyImageConverter _grey = new GreyImageConverter();
        static BWImageConverter _bw = new BWImageConverter();

        #endregion // Member Variables

        #region Public Properties

        #region BW
        /// <summary>
        /// The <see cref="BWImageConverter"/>.
        /// </summary>
        public static BWImageConverter BW { get { return _bw; } }
        #endregion // BW

        #region Grey
        /// <summary>
        /// The <see cref="GreyImageConverter"/>.
        /// </summary>
        public static GreyImageConverter Grey { get { return _grey; } }
        #endregion // Gray

        #region RGB
        /// <summary>
        /// The <see cref="RGBImageConverter"/>.
        /// </summary>
        public static RGBImageConverter RGB { get { return _rgb; } }
        #endregion // RGB

        #endregion // Public Properties
    }
    #endregion // ImageConverters
}

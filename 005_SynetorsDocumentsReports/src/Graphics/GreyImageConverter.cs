using System;
using System.Drawing.Imaging;
using System.IO;

namespace Synetors.Documents.Reports.Graphics
{
    /// <summary>
    /// An <see cref="ImageConverter"/> that converts 24bpp image to 8 bits Grayscale image.
    /// </summary>
    /// <seealso cref="BWImageConverter"/>
    /// <seealso cref="GreyImageConverter"/>
    /// <seealso cref="RGBImageConverter"/>
    /// <seealso cref="ImageConverters.BW"/>
    /// <seealso cref="ImageConverters.Grey"/>
    /// <seealso cref="ImageConverters.RGB"/>
    public class GreyImageConverter : ImageConverter
    {
        #region Base class overrides

        #region Equals
        /// <summary>
        /// Indicates whether the speciefied converter is equal to the current instance.
        /// </summary>
        /// <param name="converter">The other converter.</param>
        /// <returns>True if the other converter refers to the same instance or
        /// refers to a <see cref="GreyImageConverter"/>, and false otherwise.</returns>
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
            // Every Grey converter is equal to every other, because it has no settings.
            if (converter.Type == ConverterType.Grey)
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
            return ConverterType.Grey.GetHashCode();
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
        /// Converts the 24bpp image to bit stream which represents an 8bpp image.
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
                return ConverterType.Grey;
            }
        }
        #endregion // Type

        #endregion // Base class overrides

        #region Private Methods

        /// <summary>
        /// Writes the grey value into all three channels, so the result is still a 24bpp Image.
        /// </summary>
        private static Image ToImage(int width, int height, byte[] data)
        {
            int length = width * height * 3;
            byte[] result = new byte[length];
            for (int i = 0; i < length; )
            {
                byte r = data[i++];
                byte g = data[i++];
                byte b = data[i++];
                // Uses the same 3:6:1 luminance weights as the BW converter. The maximum is 255,
                // so the byte cast never wraps.
                byte c = (byte)(((r * 3) + (g * 6) + (b)) / 10);
                i = i - 3;
                result[i++] = c;
                result[i++] = c;
                result[i++] = c;
            }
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
            System.Drawing.Imaging.BitmapData bitmapData = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, width, height), System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            IntPtr buffer = bitmapData.Scan0;
            byte[] result = new byte[height * bitmapData.Stride];
            int index = 0;
            for (int i = 0; i < height; i++)
            {
                int index_original = i * width * 3;
                for (int j = 0; j < bitmapData.Width; j++)
                {
                    byte r = data[index_original++];
                    byte g = data[index_original++];
                    byte b = data[index_original++];
                    byte c = (byte)((r * 3 + g * 6 + b) / 10);

                    // Output rows advance by Stride because of row padding; the source advances by
                    // width*3.
                    index = i * bitmapData.Stride + j * 3;
                    for (int k = index; k < index + 3; k++)
                    {
                        result[k] = c;
                    }
                }
            }
            System.Runtime.InteropServices.Marshal.Copy(result, 0, buffer, result.Length);
            bitmap.UnlockBits(bitmapData);
            return bitmap;
        }

        private static System.Drawing.Bitmap ToNativeSafe(int width, int height, byte[] data)
        {
            System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(width, height);

            for (int i = 0; i < height; i++)
            {
                int index_original = i * width * 3;
                for (int j = 0; j < width; j++)
                {
                    byte r = data[index_original];
                    byte g = data[index_original + 1];
                    byte b = data[index_original + 2];

                    index_original += 3;
                    byte c = (byte)((r * 3 + g * 6 + b) / 10);

                    bitmap.SetPixel(j, i, System.Drawing.Color.FromArgb(c, c, c));
                }
            }
            return bitmap;
        }

        /// <summary>
        /// Produces one grey byte per pixel, 8bpp, with no row padding.
        /// </summary>
        private static MemoryStream ToStream(int width, int height, byte[] data)
        {
            // Data that already holds exactly one byte per pixel is treated as greyscale and
            // wrapped without conversion. The stream shares that array, and its position is 0.
            if (data.Length == width * height)
            {
                return new MemoryStream(data);
            }
            MemoryStream result = new MemoryStream();
            int j = 0;
            int len = width * height * 3;
            while (j < len)
            {
                byte r = data[j++];
                byte g = data[j++];
                byte b = data[j++];
                byte c = (byte)((r * 3 + g * 6 + b) / 10);
                result.WriteByte(c);
            }
            return result;
        }
        #endregion // Private Methods
    }
}

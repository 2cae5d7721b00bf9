#region Using directives

using System;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

#endregion // Using directives

namespace Synetors.Documents.Reports.Graphics
{
    /// <summary>
    /// An <see cref="ImageConverter"/> that converts 24bpp image to bit stream which represents a 1bpp image.
    /// </summary>
    /// <remarks>
    /// Color pixels then will be represented by black dots when printied on paper and white dots on the screen.
    /// </remarks>
    /// <seealso cref="BWImageConverter"/>
    /// <seealso cref="GreyImageConverter"/>
    /// <seealso cref="RGBImageConverter"/>
    /// <seealso cref="ImageConverters.BW"/>
    /// <seealso cref="ImageConverters.Grey"/>
    /// <seealso cref="ImageConverters.RGB"/>
    public class BWImageConverter : ImageConverter
    {
        #region Member Variables

        /// <summary>
        /// The luminance value is compared against this threshold. With Invert false, values above
        /// it become white.
        /// </summary>
        int _level;
        bool _invert;

        #endregion // Member Variables

        #region Constructor

        /// <summary>
        /// Constructor. Creates a new instance of the <see cref="BWImageConverter"/> class.
        /// </summary>
        public BWImageConverter()
            : this(120, false)
        {
        }

        /// <summary>
        /// Creates a new instance of the <see cref="BWImageConverter"/> class.
        /// </summary>
        /// <param name="level">The level.</param>
        public BWImageConverter(int level)
            : this(level, false)
        {
        }

        /// <summary>
        /// Creates a new instance of the <see cref="BWImageConverter"/> class.
        /// </summary>
        /// <param name="level">The level.</param>
        /// <param name="invert">Specifies in which direction to do the mapping.</param>
        public BWImageConverter(int level, bool invert)
        {
            this._level = level;
            this._invert = invert;
        }
        #endregion // Constructor

        #region Base class overrides

        #region Equals
        /// <summary>
        /// Indicates whether the speciefied converter is equal to the current instance.
        /// </summary>
        /// <param name="converter">The other converter.</param>
        /// <returns>True if the other converter refers to the same instance
        /// or refers to a <see cref="BWImageConverter"/> with the same <see cref="Invert"/>
        /// and <see cref="Level"/> properties, and false otherwise.</returns>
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
            // The cast relies on only BWImageConverter reporting the BW type.
            if (converter.Type == ConverterType.BW)
            {
                BWImageConverter c = (BWImageConverter)converter;
                if (this._level == c.Level && this._invert == c.Invert)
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
            // Combines exactly the fields Equals compares, so equal converters always hash alike.
            return ConverterType.BW.GetHashCode() ^ this._level.GetHashCode() ^ this._invert.GetHashCode();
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
            return ToImage(image.Width, image.Height, image.Data, this._level, this._invert);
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
            return ToNative(image.Width, image.Height, image.Data, this._level, this._invert);
        }
        #endregion // ToNative

        #region ToStream
        /// <summary>
        /// Converts the 24bpp image to bit stream which represents an 1bpp image.
        /// </summary>
        /// <param name="image">The image.</param>
        /// <returns>The bit stream.</returns>
        internal override MemoryStream ToStream(Image image)
        {
            if (image == null)
            {
                throw new ArgumentNullException("image");
            }
            return ToStream(image.Width, image.Height, image.Data, this._level, this._invert);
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
                return ConverterType.BW;
            }
        }
        #endregion // Type

        #endregion // Base class overrides

        #region Public Properties

        #region Invert
        /// <summary>
        /// Returns a value specifying the direction in which to do the mapping.
        /// </summary>
        public bool Invert { get { return this._invert; } }
        #endregion // Invert

        #region Level
        /// <summary>
        /// Returns the level - a number from 0 to 255. See remarks for more information.
        /// </summary>
        /// <remarks>
        /// Level is a number that is compared with a color weight and affects
        /// how the intensity of the color effects the image. If the <see cref="Invert"/> 
        /// property is <c>false</c>, then color weight below the level is converted 
        /// to a black dot, if <c>true</c> then color weight above the level is converted
        /// to a black dot.
        /// </remarks>
        public int Level { get { return this._level; } }
        #endregion // Level

        #endregion // Public Properties

        #region Private Methods

        /// <summary>
        /// Keeps the 24bpp layout but writes each pixel as pure black or pure white in all three
        /// channels. It assumes data holds at least width*height*3 bytes.
        /// </summary>
        private static Image ToImage(int width, int height, byte[] data, int level, bool invert)
        {
            int length = width * height * 3;
            byte[] result = new byte[length];
            for (int i = 0; i < length; )
            {
                byte r = data[i++];
                byte g = data[i++];
                byte b = data[i++];
                // Weighted luminance 0.3R+0.6G+0.1B in integer form. For example, (255,0,0) gives
                // 765/10 = 76. The maximum is 2550/10 = 255, so the byte cast never wraps.
                byte c = (byte)(((r * 3) + (g * 6) + (b)) / 10);
                byte bw = (byte)'\x00';
                if (invert)
                {
                    if (c <= level)
                    {
                        bw = (byte)0xff;
                    }
                }
                else
                {
                    if (c > level)
                    {
                        bw = (byte)0xff;
                    }
                }
                // Steps back over the three bytes just read, so the same slots in result receive
                // the output.
                i = i - 3;
                result[i++] = bw;
                result[i++] = bw;
                result[i++] = bw;
            }
            return new Image(width, height, result);
        }

        /// <summary>
        /// Packs one bit per pixel, most significant bit first, and starts every row on a new byte.
        /// A set bit means white when Invert is false.
        /// </summary>
        private static MemoryStream ToStream(int width, int height, byte[] data, int level, bool invert)
        {
            MemoryStream result = new MemoryStream();
            byte b = (byte)0;
            byte n = (byte)0;
            int j = 0;
            for (int i = 0; i < height; ++i)
            {
                for (int q = 0; q < width; ++q)
                {
                    byte r = data[j++];
                    byte g = data[j++];
                    byte a = data[j++];
                    // Kept as an int here, whereas the other paths cast to byte. The result is the
                    // same, since the value is at most 255.
                    int c = ((r * 3) + (g * 6) + (a)) / 10;

                    if (invert)
                    {
                        if (c <= level)
                        {
                            b |= 1;
                        }
                    }
                    else
                    {
                        if (c > level)
                        {
                            b |= 1;
                        }
                    }
                    n++;
                    if (n == 8)
                    {
                        result.WriteByte(b);
                        b = (byte)'\x00';
                        n = (byte)'\x00';
                    }
                    else
                    {
                        // The shift happens after the bit is set, so after 8 pixels the first
                        // pixel sits in bit 7.
                        b = (byte)(b << 1);
                    }
                }
                // Pads the unfinished last byte of a row. For example, width 3 leaves n = 3 with
                // the bits already shifted, and the loop adds k = 7..4, four 1-bits. Padding bits
                // are set, not cleared.
                if (n > 0)
                {
                    int k;
                    for (k = 7; k > n; --k)
                    {
                        b = (byte)(b << 1);
                        b |= 1;
                    }
                    result.WriteByte(b);
                    b = (byte)'\x00';
                    n = (byte)'\x00';
                }
            }
            return result;
        }

        /// <summary>
        /// It first tries the fast LockBits path under an asserted unmanaged-code permission. If
        /// the assert is refused, it falls back to per-pixel SetPixel, which gives the same output
        /// more slowly.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        private static System.Drawing.Bitmap ToNative(int width, int height, byte[] data, int level, bool invert)
        {
            try
            {
                System.Security.Permissions.SecurityPermission permission = new System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode);
                permission.Assert();
                return ToNativeInterop(width, height, data, level, invert);
            }
            catch (System.Security.SecurityException)
            {
                return ToNativeSafe(width, height, data, level, invert);
            }
        }

        [System.Security.SecurityCritical]
        private static System.Drawing.Bitmap ToNativeInterop(int width, int height, byte[] data, int level, bool invert)
        {
            System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(width, height);
            System.Drawing.Rectangle rectangle = new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height);
            System.Drawing.Imaging.BitmapData data_bitmap = bitmap.LockBits(rectangle, System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            IntPtr buffer = data_bitmap.Scan0;

            // Bitmap rows are padded to Stride bytes, often more than width*3, so output offsets
            // use Stride while source offsets use width*3. For example, width 5 gives 15 bytes of
            // data in a stride of 16.
            byte[] result = new byte[height * data_bitmap.Stride];
            int index = 0;
            for (int i = 0; i < height; i++)
            {
                // The source rows are tightly packed with no padding.
                int index_original = i * width * 3; // three bytes per pixel
                for (int j = 0; j < data_bitmap.Width; j++)
                {
                    byte r = data[index_original++];
                    byte g = data[index_original++];
                    byte b = data[index_original++];

                    byte c = (byte)((r * 3 + g * 6 + b) / 10);
                    byte bw = (byte)0;
                    if (invert)
                    {
                        if (c <= level)
                        {
                            bw = (byte)0xff;
                        }
                    }
                    else
                    {
                        if (c > level)
                        {
                            bw = (byte)0xff;
                        }
                    }

                    index = i * data_bitmap.Stride + j * 3; // three bytes per pixel
                    for (int k = index; k < index + 3; k++)
                    {
                        result[k] = bw;
                    }
                }
            }
            // Copies the whole buffer, padding included, in one call. LockBits must stay held
            // until after this copy.
            System.Runtime.InteropServices.Marshal.Copy(result, 0, buffer, result.Length);
            bitmap.UnlockBits(data_bitmap);
            return bitmap;
        }

        /// <summary>
        /// The fallback needs no unmanaged access. It yields the same black or white pixels one
        /// SetPixel at a time.
        /// </summary>
        private static System.Drawing.Bitmap ToNativeSafe(int width, int height, byte[] data, int level, bool invert)
        {
            System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(width, height);

            for (int i = 0; i < height; i++)
            {
                int index_original = i * width * 3; // three bytes per pixel
                for (int j = 0; j < width; j++, index_original += 3)
                {
                    byte r = data[index_original + 0];
                    byte g = data[index_original + 1];
                    byte b = data[index_original + 2];

                    byte c = (byte)((r * 3 + g * 6 + b) / 10);
                    byte bw = (byte)0;
                    if (invert)
                    {
                        if (c <= level)
                        {
                            bw = (byte)0xff;
                        }
                    }
                    else
                    {
                        if (c > level)
                        {
                            bw = (byte)0xff;
                        }
                    }
                    bitmap.SetPixel(j, i, System.Drawing.Color.FromArgb(bw, bw, bw));
                }
            }
            return bitmap;
        }

        #endregion // Private Methods
    }
}

using System;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace Synetors.Documents.Reports.Graphics
{
    /// <summary>
    /// A raster image: packed 24bpp RGB rows (colours premultiplied by alpha when an alpha plane is
    /// kept), an optional alpha plane of one byte per pixel, and how it is to be stored.
    /// </summary>
    public class Image
    {
        private readonly ImagePreferences _preferences = new ImagePreferences();

        public Image(int width, int height, byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            if (data.Length < width * height * 3)
            {
                throw new ArgumentException("The data holds fewer than width * height * 3 bytes.", "data");
            }
            this.Width = width;
            this.Height = height;
            this.Data = data;
        }

        public Image(System.Drawing.Image image, bool keepAlpha)
        {
            if (image == null)
            {
                throw new ArgumentNullException("image");
            }
            this.Read(image, keepAlpha);
        }

        /// <summary>
        /// Reads an image file of any format System.Drawing decodes; its alpha is kept when it has one.
        /// </summary>
        public Image(Stream stream)
        {
            using (System.Drawing.Image image = System.Drawing.Image.FromStream(stream))
            {
                this.Read(image, true);
            }
        }

        private void Read(System.Drawing.Image image, bool keepAlpha)
        {
            this.Width = image.Width;
            this.Height = image.Height;
            bool alpha = keepAlpha && (System.Drawing.Image.IsAlphaPixelFormat(image.PixelFormat) || (image.Flags & (int)ImageFlags.HasAlpha) != 0);

            using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(image))
            {
                BitmapData bits = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, this.Width, this.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                byte[] argb = new byte[bits.Stride * this.Height];
                Marshal.Copy(bits.Scan0, argb, 0, argb.Length);
                int stride = bits.Stride;
                bitmap.UnlockBits(bits);

                this.Data = new byte[this.Width * this.Height * 3];
                if (alpha)
                {
                    this.AlphaChannel = new byte[this.Width * this.Height];
                }
                for (int y = 0, p = 0; y < this.Height; y++)
                {
                    for (int x = 0; x < this.Width; x++, p++)
                    {
                        // Format32bppArgb lies in memory as B, G, R, A.
                        int i = y * stride + x * 4;
                        byte a = argb[i + 3];
                        if (alpha)
                        {
                            this.AlphaChannel[p] = a;
                            this.Data[p * 3] = (byte)(argb[i + 2] * a / 255);
                            this.Data[p * 3 + 1] = (byte)(argb[i + 1] * a / 255);
                            this.Data[p * 3 + 2] = (byte)(argb[i] * a / 255);
                        }
                        else
                        {
                            this.Data[p * 3] = argb[i + 2];
                            this.Data[p * 3 + 1] = argb[i + 1];
                            this.Data[p * 3 + 2] = argb[i];
                        }
                    }
                }
            }
        }

        public int Width { get; private set; }

        public int Height { get; private set; }

        public byte[] Data { get; private set; }

        public byte[] AlphaChannel { get; private set; }

        public ImagePreferences Preferences
        {
            get { return this._preferences; }
        }

        /// <summary>
        /// The installed encoder for a MIME type, or null.
        /// </summary>
        /// <summary>
        /// The pixel at column x, row y: its colour as <see cref="Data"/> holds it (premultiplied where
        /// there is an alpha plane) and its alpha, 255 without a plane.
        /// </summary>
        public Color GetPixel(int x, int y)
        {
            int p = y * this.Width + x;
            return new Color(this.AlphaChannel != null ? this.AlphaChannel[p] : (byte)255, this.Data[p * 3], this.Data[p * 3 + 1], this.Data[p * 3 + 2]);
        }

        public static ImageCodecInfo GetEncoderInfo(string mimeType)
        {
            foreach (ImageCodecInfo codec in ImageCodecInfo.GetImageEncoders())
            {
                if (codec.MimeType == mimeType)
                {
                    return codec;
                }
            }
            return null;
        }
    }
}

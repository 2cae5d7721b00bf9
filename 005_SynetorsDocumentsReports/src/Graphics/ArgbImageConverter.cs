#region Using directives
using System;
using System.Drawing.Imaging;
using System.IO;
#endregion // Using directives

namespace Synetors.Documents.Reports.Graphics
{
    /// <summary>
    /// Builds a 32bpp ARGB bitmap from colour data plus an optional separate alpha plane. Only
    /// ToNative is implemented; its Type is Gdi.
    /// </summary>
    internal class ArgbImageConverter : ImageConverter
    {
        public override bool Equals(ImageConverter converter)
        {
            // Equal to any instance of this class. The constant hash below keeps Equals and
            // GetHashCode consistent.
            return converter != null && converter is ArgbImageConverter;
        }

        public override int GetHashCode()
        {
            return int.MinValue;
        }

        internal override MemoryStream ToStream(Image image)
        {
            throw new NotImplementedException();
        }

        public override ConverterType Type
        {
            get { return ConverterType.Gdi; }
        }

        public override Image ToImage(Image image)
        {
            throw new NotImplementedException();
        }

        internal override System.Drawing.Bitmap ToNative(Image image)
        {
            if (image == null)
            {
                throw new ArgumentNullException("image");
            }
            return ToNativeSafe(image.Width, image.Height, image.Data, image.AlphaChannel);
        }

        private static System.Drawing.Bitmap ToNativeSafe(int width, int height, byte[] data, byte[] alphaChannel)
        {
            System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(width, height, PixelFormat.Format32bppArgb);
            for (int i = 0; i < height; i++)
			{
                // The alpha plane has one byte per pixel, while the colour data has three.
                int index_alpha = i * width;
                int index_original = index_alpha * 3;
				for (int j = 0; j < width; j++) 
				{
                    // Without an alpha plane, every pixel is fully opaque.
                    byte alpha = alphaChannel != null ? alphaChannel[index_alpha++] : (byte)255;
                    byte r = data[index_original++];
                    byte g = data[index_original++];
                    byte b = data[index_original++];
                    // Divides by alpha to undo premultiplication. Alpha 0 is skipped to avoid
                    // dividing by zero, and 255 would leave the value unchanged. Results above 255
                    // are clamped to 255.
                    if (alphaChannel != null && alpha != 0 && alpha != 255)
                    {
                        r = (byte)Math.Min(255, (r * 255) / alpha);
                        g = (byte)Math.Min(255, (g * 255) / alpha);
                        b = (byte)Math.Min(255, (b * 255) / alpha);
                    }
                    bitmap.SetPixel(j, i, System.Drawing.Color.FromArgb(alpha, r, g, b));
				}
			}
			return bitmap;
        }
    }
}

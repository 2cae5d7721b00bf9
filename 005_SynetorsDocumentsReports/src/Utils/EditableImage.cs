/*
 * Holds a picture as a flat array of four bytes per pixel in blue, green, red, alpha order, filled
 * by SetPixel. GetPngStream copies the array row by row into a 32-bit ARGB bitmap and saves that
 * as PNG to a new memory stream.
 */
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace Synetors.Documents.Reports.Utils
{
    /// <summary>
    /// A picture built pixel by pixel and written as PNG.
    /// </summary>
    internal class EditableImage
    {
        private readonly int _width;
        private readonly int _height;
        private readonly byte[] _bgra;

        public EditableImage(int width, int height)
        {
            this._width = width;
            this._height = height;
            // Rows are packed with no padding, so a 10 by 2 image takes 80 bytes.
            this._bgra = new byte[width * height * 4];
        }

        public void SetPixel(int x, int y, System.Windows.Media.Color color)
        {
            // The offset is row-major: x 3, y 1 in a 10-wide image gives (10 + 3) * 4 = 52.
            int i = (y * this._width + x) * 4;
            // The order B, G, R, A matches how Format32bppArgb lays a pixel out in memory, so rows
            // can be copied unchanged.
            this._bgra[i] = color.B;
            this._bgra[i + 1] = color.G;
            this._bgra[i + 2] = color.R;
            this._bgra[i + 3] = color.A;
        }

        public Stream GetPngStream()
        {
            MemoryStream stream = new MemoryStream();
            using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(this._width, this._height, PixelFormat.Format32bppArgb))
            {
                BitmapData bits = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, this._width, this._height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
                for (int y = 0; y < this._height; y++)
                {
                    // Rows are copied one at a time because the bitmap's Stride may be wider than
                    // width * 4.
                    Marshal.Copy(this._bgra, y * this._width * 4, bits.Scan0 + y * bits.Stride, this._width * 4);
                }
                // The bits are unlocked before Save so that the copied pixels are in the bitmap
                // that gets encoded.
                bitmap.UnlockBits(bits);
                bitmap.Save(stream, ImageFormat.Png);
            }
            return stream;
        }
    }
}

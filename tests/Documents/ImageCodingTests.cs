/*
 * Checks the image encoders against fixed pixel data. A 3×2 RGB image goes through each converter
 * and the Flate compressor, and after the zlib wrapping is removed it must come back as exactly
 * the bytes that converter's layout gives. The JPEG compressor must write a readable JPEG whose
 * size follows its quality setting. The ARGB converter must keep the alpha plane when it builds a
 * GDI bitmap.
 */
using System.IO;
using System.IO.Compression;
using Synetors.Documents.Reports.Graphics;
using Xunit;
using Image = Synetors.Documents.Reports.Graphics.Image;

namespace Synetors.Tests.Documents
{
    public class ImageCodingTests
    {
        // Two rows of three pixels: red, white, blue / black, grey, green.
        private static readonly byte[] Pixels =
        {
            255, 0, 0, 255, 255, 255, 0, 0, 255,
            0, 0, 0, 128, 128, 128, 0, 255, 0
        };

        /// <summary>
        /// Unwraps a zlib stream. It asserts the 0x78 header byte, then skips the two header bytes
        /// and the four-byte Adler-32 trailer (hence offset 2 and length minus 6). It inflates the
        /// raw deflate data left between them.
        /// </summary>
        private static byte[] Inflate(MemoryStream zlib)
        {
            byte[] data = zlib.ToArray();
            Assert.Equal(0x78, data[0]);
            using (DeflateStream deflate = new DeflateStream(new MemoryStream(data, 2, data.Length - 6), CompressionMode.Decompress))
            {
                MemoryStream result = new MemoryStream();
                deflate.CopyTo(result);
                return result.ToArray();
            }
        }

        [Fact]
        public void ConvertersLayOutThePixelsAsTheirFormatSaysAndFlateKeepsTheBytes()
        {
            Image image = new Image(3, 2, Pixels);
            // RGB passes the pixels through unchanged, so the inflated bytes equal Pixels. For the
            // grey line below, red gives 0.3 × 255 = 76.5 → 76, blue gives 25.5 → 25 and green
            // gives 0.6 × 255 = 153.
            Assert.Equal(Pixels, Inflate(ImageCompressors.Flate.Compress(image, ImageConverters.RGB)));
            // Grey: a byte per pixel, 0.3 R + 0.6 G + 0.1 B.
            Assert.Equal(new byte[] { 76, 255, 25, 0, 128, 153 }, Inflate(ImageCompressors.Flate.Compress(image, new GreyImageConverter())));
            // Black and white: a bit per pixel above the level, rows filled up to a byte.
            Assert.Equal(new byte[] { 0x4F, 0x6F }, Inflate(ImageCompressors.Flate.Compress(image, new BWImageConverter(120))));
            // With level 120 the greys 76, 255, 25 / 0, 128, 153 give the bits 010 and 011. Each
            // row is padded with five 1 bits, giving 0x4F and 0x6F. The second argument flips the
            // pixel bits to 101 and 100 but leaves the padding at 1, giving 0xAF and 0x8F.
            Assert.Equal(new byte[] { 0xAF, 0x8F }, Inflate(ImageCompressors.Flate.Compress(image, new BWImageConverter(120, true))));
        }

        [Fact]
        public void ArgbKeepsTheAlphaPlaneAndJpegWritesAJpegFile()
        {
            System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(16, 16);
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bitmap))
            {
                g.Clear(System.Drawing.Color.FromArgb(128, 0, 0, 255));
            }
            Image image = new Image(bitmap, true);
            // The ARGB converter works through GDI, so ToNative hands back a System.Drawing bitmap
            // to check.
            Assert.Equal(ConverterType.Gdi, new ArgbImageConverter().Type);
            using (System.Drawing.Bitmap native = new ArgbImageConverter().ToNative(image))
            {
                System.Drawing.Color pixel = native.GetPixel(3, 3);
                Assert.Equal(128, pixel.A);
                // Blue is allowed 250–255 because a half-transparent pixel may not come back from
                // the bitmap with its exact colour.
                Assert.InRange(pixel.B, 250, 255);
            }

            // The stream is rewound because Bitmap reads from the current position.
            MemoryStream jpeg = ImageCompressors.JPEG.Compress(new Image(3, 2, Pixels), ImageConverters.RGB);
            jpeg.Position = 0;
            using (System.Drawing.Bitmap read = new System.Drawing.Bitmap(jpeg))
            {
                Assert.Equal(System.Drawing.Imaging.ImageFormat.Jpeg.Guid, read.RawFormat.Guid);
                Assert.Equal(3, read.Width);
                Assert.Equal(2, read.Height);
            }
        }

        [Fact]
        public void JpegQualityReachesTheEncoder()
        {
            byte[] noise = new byte[32 * 32 * 3];
            // Seed 1 makes the noise the same on every run. Noise compresses poorly, so the
            // quality setting shows up plainly in the output length.
            new System.Random(1).NextBytes(noise);
            Image image = new Image(32, 32, noise);
            long low = new JPEGCompressor(10).Compress(image, ImageConverters.RGB).Length;
            long high = new JPEGCompressor(95).Compress(image, ImageConverters.RGB).Length;
            Assert.True(low < high, low + " < " + high);
        }
    }
}

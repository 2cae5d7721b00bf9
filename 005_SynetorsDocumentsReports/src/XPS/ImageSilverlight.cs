/*
 * Replaces the XPS image encoding with one built on EditableImage and System.Windows.Media.Color.
 * JPEG output is handed to the image's compressor. Other images are copied pixel by pixel, with
 * color channels divided by alpha where an alpha channel exists, and then written as PNG.
 */
using System;
using System.IO;
using Synetors.Documents.Reports.Graphics;

namespace Synetors.Documents.Reports.XPS
{
    class ImageSilverlight : Image
    {
        public ImageSilverlight(int index, int relationId, Graphics.Image image, Graphics.Color transparentColor) 
            : base(index, relationId, image, transparentColor)
        {
        }

        /// <summary>
        /// JPEG images without a transparent color are written by their JPEG compressor, as
        /// GetExtension names them .jpg. All others are rebuilt pixel by pixel as PNG, with the
        /// pixels of the transparent color made transparent.
        /// </summary>
        public override MemoryStream GetData()
        {
            if (_transparentColor == null && _image.Preferences.Compressor.Type == CompressorType.JPEG)
            {
                return _image.Preferences.Compressor.Compress(_image, _image.Preferences.Converter);
            }

            // EditableImage receives the same width and height, and pixels are visited column by
            // column.
            Utils.EditableImage chnImage = new Utils.EditableImage(_image.Width, _image.Height);
            for (int i = 0; i < _image.Width; i++)
            {
                for (int j = 0; j < _image.Height; j++)
                {
                    Graphics.Color color = _image.GetPixel(i, j);
                    byte alpha = color.A;
                    byte r = color.R;
                    byte g = color.G;
                    byte b = color.B;
                    // Alpha 0 is skipped to avoid dividing by zero, and alpha 255 because the
                    // division would leave the channel unchanged.
                    if (_image.AlphaChannel != null && alpha != 0 && alpha != 255)
                    {
                        // For example, r = 64 with alpha = 128 gives 64 * 255 / 128 = 127. A
                        // channel above alpha is clamped to 255.
                        r = (byte)Math.Min(255, r * 255 / alpha);
                        g = (byte)Math.Min(255, g * 255 / alpha);
                        b = (byte)Math.Min(255, b * 255 / alpha);
                    }
                    // The transparent color is compared on RGB after the division, ignoring its
                    // alpha, and every exact match becomes fully transparent.
                    if (_transparentColor != null && r == _transparentColor.R && g == _transparentColor.G && b == _transparentColor.B)
                        alpha = 0;
                    System.Windows.Media.Color newColor = new System.Windows.Media.Color
                                                              {
                                                                  A = alpha,
                                                                  R = r,
                                                                  G = g,
                                                                  B = b
                                                              };
                    chnImage.SetPixel(i, j, newColor);
                }
            }

            // The PNG is copied from position 0 into a new array, so the returned stream holds
            // exactly those bytes and starts at position 0.
            Stream s = chnImage.GetPngStream();
            s.Position = 0;
            byte[] bytes = new byte[s.Length];
            s.Read(bytes, 0, (int)s.Length);

            return new MemoryStream(bytes);
        }

    }
}

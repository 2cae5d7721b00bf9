namespace Synetors.Imaging
{
    using System.Collections.Generic;
    using System.IO;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// A property that an image encoder is given; the PNG encoder takes none.
    /// </summary>
    public class EncodingProperty
    {
    }

    /// <summary>
    /// Writes a bitmap to a stream as a PNG file.
    /// </summary>
    public class PngImageEncoder
    {
        public void Encode(BitmapSource bitmap, IList<EncodingProperty> properties, Stream stream)
        {
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            encoder.Save(stream);
        }
    }
}

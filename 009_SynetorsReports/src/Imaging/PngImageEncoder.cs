namespace Synetors.Imaging
{
    using System.Collections.Generic;
    using System.IO;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// A setting of an image encoder. The PNG encoder takes none.
    /// </summary>
    public class EncodingProperty
    {
    }

    /// <summary>
    /// Writes bitmaps as PNG files.
    /// </summary>
    public class PngImageEncoder
    {
        public void Encode(BitmapSource image, List<EncodingProperty> properties, Stream stream)
        {
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(image));
            encoder.Save(stream);
        }
    }
}

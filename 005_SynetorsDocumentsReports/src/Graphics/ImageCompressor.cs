using System.IO;

namespace Synetors.Documents.Reports.Graphics
{
    /// <summary>
    /// The compression method of an <see cref="ImageCompressor"/>.
    /// </summary>
    public enum CompressorType
    {
        Flate,
        JPEG
    }

    /// <summary>
    /// Turns the pixels of an <see cref="Image"/>, as an <see cref="ImageConverter"/> lays them out, into
    /// compressed bytes.
    /// </summary>
    public abstract class ImageCompressor
    {
        public abstract CompressorType Type { get; }

        public abstract MemoryStream Compress(Image image, ImageConverter converter);

        public abstract bool Equals(ImageCompressor compressor);
    }
}

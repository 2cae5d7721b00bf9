/*
 * Encodes a BitmapSource with PngImageEncoder into a MemoryStream, passing no encoding properties,
 * and returns the stream's bytes as a new array; the stream is disposed afterward.
 */
using System.IO;
using Synetors.Imaging;
using System.Collections.Generic;
using System.Windows.Media.Imaging;

namespace Synetors.Reports
{
    internal static class EncodingHelper
    {
        internal static byte[] Encode(BitmapSource bitmap)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                PngImageEncoder encoder = new PngImageEncoder();
                encoder.Encode(bitmap, new List<EncodingProperty>(0), stream);
                return stream.ToArray();
            }
        }
    }
}

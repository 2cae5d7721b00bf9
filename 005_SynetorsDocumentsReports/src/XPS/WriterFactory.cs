/*
 * Every writer created for a stream is a WriterSilverlight wrapping that stream.
 */
using System.IO;

namespace Synetors.Documents.Reports.XPS
{
    internal static class WriterFactory
    {
        public static Writer CreateWriter(MemoryStream stream)
        {
            return new WriterSilverlight(stream);
        }
    }
}

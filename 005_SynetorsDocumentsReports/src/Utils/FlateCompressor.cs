using System;
using System.IO;
using System.IO.Compression;

namespace Synetors.Documents.Reports.Utils
{
    /// <summary>
    /// zlib (RFC 1950) streams: a two-byte header, RFC 1951 deflate data and the Adler-32 of the input,
    /// the form PDF's FlateDecode and the document library's buffers use.
    /// </summary>
    internal class FlateCompressor
    {
        /// <summary>
        /// Compresses the stream from its current position to its end.
        /// </summary>
        internal MemoryStream Deflate(MemoryStream stream)
        {
            byte[] input = new byte[stream.Length - stream.Position];
            stream.Read(input, 0, input.Length);

            MemoryStream result = new MemoryStream();
            result.WriteByte(0x78);
            result.WriteByte(0x9C);
            using (DeflateStream deflate = new DeflateStream(result, CompressionMode.Compress, true))
            {
                deflate.Write(input, 0, input.Length);
            }
            uint adler = Adler32(input);
            result.WriteByte((byte)(adler >> 24));
            result.WriteByte((byte)(adler >> 16));
            result.WriteByte((byte)(adler >> 8));
            result.WriteByte((byte)adler);
            return result;
        }

        /// <summary>
        /// Decompresses a zlib stream from its current position; the checksum is verified.
        /// </summary>
        internal static MemoryStream Inflate(Stream stream)
        {
            int cmf = stream.ReadByte();
            int flg = stream.ReadByte();
            if (cmf < 0 || flg < 0 || (cmf & 0x0F) != 8 || ((cmf << 8) | flg) % 31 != 0 || (flg & 0x20) != 0)
            {
                throw new InvalidDataException("The data is not a zlib stream.");
            }

            MemoryStream result = new MemoryStream();
            using (DeflateStream inflate = new DeflateStream(stream, CompressionMode.Decompress, true))
            {
                inflate.CopyTo(result);
            }

            // DeflateStream reads ahead, so the checksum is taken from the end of the input.
            byte[] tail = new byte[4];
            stream.Seek(-4, SeekOrigin.End);
            stream.Read(tail, 0, 4);
            uint expected = ((uint)tail[0] << 24) | ((uint)tail[1] << 16) | ((uint)tail[2] << 8) | tail[3];
            if (Adler32(result.ToArray()) != expected)
            {
                throw new InvalidDataException("The zlib checksum does not match the data.");
            }
            result.Position = 0;
            return result;
        }

        private static uint Adler32(byte[] data)
        {
            uint a = 1, b = 0;
            foreach (byte d in data)
            {
                a = (a + d) % 65521;
                b = (b + a) % 65521;
            }
            return (b << 16) | a;
        }
    }
}

using System;
using System.Collections.Generic;

// ReSharper disable BitOperationInIndexDereference
namespace Synetors.Reports
{
    /// <summary>
    ///     Splits TrueType collection to individual TrueType font files.
    /// </summary>
    /// <remarks>
    ///     Microsoft's documentation:
    ///     http://www.microsoft.com/typography/otspec/ttch.htm
    /// </remarks>
    internal class TtcSplitter
    {
        private readonly byte[] _buffer;
        private readonly uint _ttfCount;

        public uint TtfCount
        {
            get { return _ttfCount; }
        }

        /// <summary>
        ///     Initialize new instance of the <see cref="TtcSplitter"/> class with specified buffer.
        /// </summary>
        /// <param name="buffer">Contains TrueType collection file.</param>
        /// <exception cref="ArgumentException">Given buffer does not contain TrueType collection.</exception>
        public TtcSplitter(byte[] buffer)
        {
            _buffer = buffer;
            // The "ttcf" tag check comes first, so any other data, and null, are rejected before
            // any offsets are read.
            if (!IsTtcFont(_buffer))
            {
                throw new ArgumentException(SR.FontNotTrueTypeCollectionErrorMsg);
            }
            EnsureRange(_buffer, 8, 4);
            // The header stores big-endian fields: the tag at 0, the version at 4, the font count
            // at 8, and then one 4-byte offset per font starting at 12.
            _ttfCount = SwapUint(BitConverter.ToUInt32(_buffer, 8));
            // The count is multiplied as a long so that a huge count cannot overflow before the
            // range check.
            EnsureRange(_buffer, 12, _ttfCount * 4L);
        }

        /// <summary>
        ///     Checks if specified buffer contain TrueType collection file.
        /// </summary>
        /// <param name="buffer">%TrueType collection file</param>
        /// <returns>true if specified buffer is %TrueType collection; otherwise false.</returns>
        internal static bool IsTtcFont(byte[] buffer)
        {
            // The first four bytes are read as big-endian and compared with the "ttcf" tag.
            return buffer != null && buffer.Length >= 4 &&
                SwapUint(BitConverter.ToUInt32(buffer, 0)) == 0x74746366; // "ttcf"
        }

        /// <summary>
        ///     Splits given %TrueType collection file to individual %TrueType files.
        /// </summary>
        /// <returns>Byte arrays containing %TrueType files.</returns>
        internal IEnumerable<byte[]> Split()
        {
            // Split is lazy; each font, and any range error for it, is produced only when the
            // enumerator reaches it.
            for (uint i = 0; i < _ttfCount; ++i)
            {
                uint pos = SwapUint(BitConverter.ToUInt32(_buffer, 12 + (int)(i * 4))); // offsetToTable
                // Twelve bytes cover the offset table header: the version, numTables and the three
                // search fields.
                EnsureRange(_buffer, pos, 12);
                ushort numTables = SwapUshort(BitConverter.ToUInt16(_buffer, (int)pos + 4)); // numTables
                // The table directory is a 12-byte header plus 16 bytes per table; for example, 10
                // tables give 172 bytes.
                uint tableDirPos = 12 + numTables * 16u; // offset to first tableEntry in tableDir
                EnsureRange(_buffer, pos, tableDirPos);

                // calculate font size
                uint bufferSize = 0;
                long tablesLength = 0;
                for (ushort j = 0; j < numTables; ++j)
                {
                    // In each 16-byte entry, the tag is at 0, the checksum at 4, the offset at 8
                    // and the length at 12.
                    uint offset = SwapUint(BitConverter.ToUInt32(_buffer, (int)pos + 12 + 8 + j * 16));
                    uint length = SwapUint(BitConverter.ToUInt32(_buffer, (int)pos + 12 + 12 + j * 16));
                    EnsureRange(_buffer, offset, length);
                    tablesLength += length;
                    // Each table's space is rounded up to a multiple of 4; for example, a length
                    // of 5 takes 8 bytes.
                    bufferSize += (length + 3) & 0xFFFFFFFC;
                }
                // This rejects collections whose tables together claim more bytes than the buffer
                // holds.
                EnsureRange(_buffer, 0, tablesLength);
                bufferSize += tableDirPos;

                // copy tables
                byte[] output = new byte[bufferSize];
                // The directory is copied as is; its offsets and checksums are then rewritten for
                // the new layout.
                Buffer.BlockCopy(_buffer, (int)pos, output, 0, (int)tableDirPos);

                uint newOffsetToTable = tableDirPos;
                for (int j = 0; j < numTables; ++j)
                {
                    uint offset = SwapUint(BitConverter.ToUInt32(_buffer, (int)pos + 12 + 8 + j * 16));
                    uint length = SwapUint(BitConverter.ToUInt32(_buffer, (int)pos + 12 + 12 + j * 16));
                    // The offsets are now relative to the start of the single font, not the
                    // collection.
                    SetBytes(output, 12 + 8 + j * 16, SwapUint(newOffsetToTable)); // update offset
                    Buffer.BlockCopy(_buffer, (int)offset, output, (int)newOffsetToTable, (int)length);
                    // The checksum is computed over the output so that it covers the zero padding
                    // up to the next 4-byte boundary.
                    SetBytes(output, 12 + 4 + j * 16, SwapUint(CalcTableChecksum(output, newOffsetToTable, length)
                        )); // update checksum

                    // The next table starts on a 4-byte boundary; for example, if offset 172 holds
                    // a table of length 5, the next one starts at 180.
                    newOffsetToTable += (length + 3u) & ~3u;
                }

                yield return output;
            }
        }

        /// <summary>
        ///     Ensures that the specified range lies within the buffer.
        /// </summary>
        private static void EnsureRange(byte[] buffer, long offset, long length)
        {
            // The offset and length are combined as longs so that uint values taken from the file
            // cannot wrap past the check.
            if (offset < 0 || length < 0 || offset + length > buffer.Length)
            {
                throw new ArgumentException(SR.FontNotTrueTypeCollectionErrorMsg);
            }
        }

        /// <summary>
        ///     Write 32bit unsigned number to byte array.
        /// </summary>
        /// <param name="buffer">Destination array.</param>
        /// <param name="index">Starting index.</param>
        /// <param name="value">Value which will be write.</param>
        private static void SetBytes(byte[] buffer, int index, uint value)
        {
            // This writes in native byte order, so callers pass a value that has already been
            // swapped to get big-endian output.
            byte[] valueBytes = BitConverter.GetBytes(value);
            for (int i = 0; i < valueBytes.Length; i++)
            {
                buffer[index + i] = valueBytes[i];
            }
        }

        /// <summary>
        ///     Converts big-endian encoded 16bit unsigned number to native representation (little-endian on Intel's).
        /// </summary>
        private static ushort SwapUshort(ushort x)
        {
            // For example, 0x1234 becomes 0x3412.
            return (ushort) (((x & 0xFF) << 8) + ((x >> 8) & 0xFF));
        }

        /// <summary>
        ///     Converts big-endian encoded 32bit unsigned number to native representation (little-endian on Intel's).
        /// </summary>
        private static uint SwapUint(uint x)
        {
            // For example, 0x11223344 becomes 0x44332211.
            return ((x & 0xFF) << 24) + ((x >> 24) & 0xFF) + ((x & 0xFF00) << 8) + ((x & 0xFF0000) >> 8);
        }

        /// <summary>
        ///     Calculates given font table checksum.
        /// </summary>
        /// <param name="buffer">Table contents.</param>
        /// <param name="offset">Table offset.</param>
        /// <param name="length">Table length.</param>
        /// <returns>Checksum.</returns>
        private static uint CalcTableChecksum(byte[] buffer, uint offset, uint length)
        {
            uint sum = 0;
            // Despite its name, this is the length rounded up to a byte multiple of 4, not a count
            // of longs; for example, 5 gives 8.
            uint nLongs = (length + 3u) & ~3u;
            for (uint endPtr = offset + nLongs; offset < endPtr; offset += 4u)
            {
                // The sum wraps modulo 2^32. The reads may include padding, so the buffer must
                // extend to the rounded length.
                sum += SwapUint(BitConverter.ToUInt32(buffer, (int)offset));
            }
            return sum;
        }
    }
}

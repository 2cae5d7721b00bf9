namespace Synetors.Documents.Reports.Utils
{
    /// <summary>
    /// Where a block written to a <see cref="FileBuffer"/> lies.
    /// </summary>
    public interface IMarker
    {
        FileBuffer FileBuffer { get; }
    }

    /// <summary>
    /// Reads back, in the order written, the values of one block of a <see cref="FileBuffer"/>.
    /// </summary>
    public interface IReader
    {
        void Close();

        byte[] ReadBlock(int size);

        void ReadBlock(byte[] buffer);

        void ReadBlock(byte[] buffer, int size);

        void ReadBlock(byte[] buffer, int offset, int size);

        bool ReadBoolean();

        int ReadByte();

        char ReadChar();

        float ReadFloat();

        int ReadInt();

        short ReadShort();
    }

    /// <summary>
    /// Collects the values of one block; Close stores the block and gives its marker.
    /// </summary>
    public interface IWriter
    {
        IMarker Close();

        void WriteBlock(byte[] buffer);

        void WriteBlock(byte[] buffer, int size);

        void WriteBlock(byte[] buffer, int offset, int size);

        void WriteBoolean(bool value);

        void WriteByte(byte b);

        void WriteChar(char value);

        void WriteFloat(float value);

        void WriteInt(int value);

        void WriteShort(short value);
    }

    /// <summary>
    /// A block's place in the file: its start and its deflated length.
    /// </summary>
    internal class Marker : IMarker
    {
        public Marker(FileBuffer fileBuffer, long position, long size)
        {
            this.FileBuffer = fileBuffer;
            this.Position = position;
            this.Size = size;
        }

        public FileBuffer FileBuffer { get; private set; }

        public long Position { get; private set; }

        public long Size { get; private set; }
    }

    /// <summary>
    /// How <see cref="CharBuffer.Bytes"/> turns each char into bytes.
    /// </summary>
    public enum ByteOrder
    {
        HighFirst,
        LowFirst,
        HighOnly,
        LowOnly
    }
}

/*
 * Stores blocks of data in a single scratch file, each block compressed and appended at the end,
 * with a marker recording where it landed. A Writer collects values in memory and, on Close, hands
 * them to FileBuffer.Write, which deflates them, appends them and returns the marker. GetReader
 * later uses that marker to read the block back, inflate it and wrap it in a Reader. Integers,
 * shorts and chars are written big-endian and read back the same way, while floats use
 * BitConverter's byte order on both sides.
 */
using System.IO;
using System;

namespace Synetors.Documents.Reports.Utils
{
	internal class Reader : IReader
	{
		#region Private Members

		private MemoryStream _stream;

		#endregion // Private Members

		public Reader(MemoryStream stream)
		{
			_stream = stream;
		}

		public void Close()
		{
			_stream = null;
		}

		/// <summary>
		/// Returns an array of exactly size bytes; if fewer remain in the stream, the tail stays
		/// zero because the count read is not checked.
		/// </summary>
		public byte[] ReadBlock(int size)
		{
			byte[] buffer = new byte[size];

			_stream.Read(buffer, 0, size);

			return buffer;
		}

		public void ReadBlock(byte[] buffer)
		{
			ReadBlock(buffer, 0, buffer.Length);
		}

		public void ReadBlock(byte[] buffer, int size)
		{
			ReadBlock(buffer, 0, size);
		}

		public void ReadBlock(byte[] buffer, int offset, int size)
		{
			_stream.Read(buffer, offset, size);
		}

		/// <summary>
		/// Only the byte value 1 gives true; 0, any other value and -1 at end of stream all give
		/// false.
		/// </summary>
		public bool ReadBoolean()
		{
			int n = _stream.ReadByte();

			if (n == 1)
				return true;

			return false;
		}

		public int ReadByte()
		{
			return _stream.ReadByte();
		}

		/// <summary>
		/// Two bytes, high first: 0x00 0x41 gives 'A'. At end of stream both reads return -1, and
		/// the result is 0xFFFF.
		/// </summary>
		public char ReadChar()
		{
			int n1 = _stream.ReadByte();
			int n2 = _stream.ReadByte();

			n1 <<= 8;

			return (char)(n1 | n2);
		}

		public float ReadFloat()
		{
			// Array initializer elements are evaluated left to right, so the four bytes stay in
			// stream order.
			return BitConverter.ToSingle(new byte[] { (byte)ReadByte(), (byte)ReadByte(), (byte)ReadByte(), (byte)ReadByte() }, 0);
		}

		/// <summary>
		/// Big-endian: the bytes 00 00 01 02 give 258.
		/// </summary>
		public int ReadInt()
		{
			int n1 = _stream.ReadByte();
			int n2 = _stream.ReadByte();
			int n3 = _stream.ReadByte();
			int n4 = _stream.ReadByte();

			n1 <<= 24;
			n2 <<= 16;
			n3 <<= 8;

			return (n1 | n2 | n3 | n4);
		}

		/// <summary>
		/// The bytes FF FE give 0xFFFE, which as a short is -2.
		/// </summary>
		public short ReadShort()
		{
			int n1 = _stream.ReadByte();
			int n2 = _stream.ReadByte();

			n1 <<= 8;

			return (short)(n1 | n2);
		}
	}

	internal class Writer : IWriter
	{
		#region Private Members

		private FileBuffer _fb;
		private MemoryStream _stream;

		#endregion // Private Members

		public Writer(FileBuffer fb)
		{
			_fb = fb;
			_stream = new MemoryStream();
		}

		/// <summary>
		/// Hands the collected bytes to the FileBuffer, which compresses and appends them. The
		/// stream is dropped afterwards, so this writer cannot be written to again.
		/// </summary>
		public IMarker Close()
		{
			IMarker marker = _fb.Write(_stream);
			_stream = null;

			return marker;
		}

		public void WriteBlock(byte[] buffer)
		{
			_stream.Write(buffer, 0, buffer.Length);
		}

		public void WriteBlock(byte[] buffer, int size)
		{
			_stream.Write(buffer, 0, size);
		}

		public void WriteBlock(byte[] buffer, int offset, int size)
		{
			_stream.Write(buffer, offset, size);
		}

		public void WriteBoolean(bool value)
		{
			if (value)
				_stream.WriteByte((byte)1);
			else
				_stream.WriteByte((byte)0);
		}

		public void WriteByte(byte b)
		{
			_stream.WriteByte(b);
		}

		public void WriteChar(char value)
		{
			byte b1 = (byte)(value >> 8);
			byte b2 = (byte)(value);

			_stream.WriteByte(b1);
			_stream.WriteByte(b2);
		}

		public void WriteFloat(float value)
		{
			byte[] buffer = BitConverter.GetBytes(value);

			_stream.Write(buffer, 0, 4);
		}

		public void WriteInt(int value)
		{
			// Writes the high byte first, matching ReadInt, so 258 is written as 00 00 01 02.
			byte b1 = (byte)(value >> 24);
			byte b2 = (byte)(value >> 16);
			byte b3 = (byte)(value >> 8);
			byte b4 = (byte)(value);

			_stream.WriteByte(b1);
			_stream.WriteByte(b2);
			_stream.WriteByte(b3);
			_stream.WriteByte(b4);
		}

		public void WriteShort(short value)
		{
			byte b1 = (byte)(value >> 8);
			byte b2 = (byte)(value);

			_stream.WriteByte(b1);
			_stream.WriteByte(b2);
		}
	}

	public class FileBuffer
	{
		#region Private Members

		private string _fileName;
		private FileStream _stream;
		private FlateCompressor _compressor;

		/// <summary>
		/// An object containing the thread synchronization state of the object.
		/// </summary>
		/// <remarks>
		/// NOTE: The constructor of the object will be executed only once - when the
		/// system first accesses the class. Therefore all instances of the class will
		/// get the same SyncRoot object.
		/// http://msdn.microsoft.com/en-us/library/system.collections.collectionbase.syncroot.aspx
		/// </remarks>
		private static object _syncObject = new Object();

		#endregion // Private Members		

		/// <summary>
		/// FileMode.Create replaces any existing file of that name; Close deletes the file again.
		/// </summary>
		public FileBuffer(string fileName)
		{
			if (fileName == null)
				throw new ArgumentNullException("fileName");

			_fileName = fileName;

			_stream = new FileStream(_fileName, FileMode.Create, 
				FileAccess.ReadWrite, FileShare.None);

			_compressor = new FlateCompressor();
		}

		/// <summary>
		/// With a caller's stream there is no file name, so Close closes the stream but deletes no
		/// file.
		/// </summary>
		public FileBuffer(FileStream fs)
		{
			_stream = fs;
			_compressor = new FlateCompressor();
		}

		#region Internal methods

		internal MemoryStream Read(IMarker marker)
		{
			// Only markers produced by Write are accepted; any other IMarker implementation fails
			// this cast.
			Marker m = (Marker)marker;
			byte[] buffer = new byte[m.Size];

			// Seeking and reading happen together under the lock, so another thread's Write cannot
			// move the position in between.
			lock (_syncObject)
			{
				_stream.Position = m.Position;
				_stream.Read(buffer, 0, buffer.Length);
			}

			MemoryStream stream = new MemoryStream(buffer);

			// Decompression runs outside the lock, on the private copy of the block.
			stream = FlateCompressor.Inflate(stream);

			// Rewound so the Reader starts at the block's first byte.
			stream.Position = 0;

			return stream;
		}

		internal IMarker Write(MemoryStream stream)
		{
			Marker marker = null;

			lock (_syncObject)
			{
				// Rewinds the caller's stream so its whole content is compressed, not only what
				// lies past the last write.
				stream.Position = 0;
				stream = _compressor.Deflate(stream);
				// Blocks are only ever appended. The marker records the compressed block's start
				// and length, taken before the write moves the position.
				_stream.Position = _stream.Length;
				marker = new Marker(this, _stream.Position, stream.Length);
				_stream.Write(stream.ToArray(), 0, (int)stream.Length);
			}

			return marker;
		}

		#endregion // Ineternal methods

		public void Close()
		{
			if (_stream != null)
				_stream.Close();
			
			if (_fileName != null)
				File.Delete(_fileName);

			_stream = null;
			_compressor = null;
		}

		public IReader GetReader(IMarker marker)
		{
			if (marker == null)
				throw new ArgumentNullException("marker");
			
			// The block is read and inflated at once, so the reader works on a memory copy and
			// needs no further file access.
			return new Reader(Read(marker));
		}

		public IWriter GetWriter()
		{
			return new Writer(this);
		}
	}
}

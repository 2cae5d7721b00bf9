/*
 * A growable array of characters that fills from the front, with Count marking how many leading
 * slots are in use and the rest of the array left as spare capacity. Every Add path first grows
 * the array until the new characters fit, then copies them in and advances the count; bytes are
 * widened one-to-one to chars. Searching, replacing, case changes, string conversion and
 * enumeration all look only at the first Count characters. Bytes turns those characters back into
 * one or two bytes each, in the chosen order.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace Synetors.Documents.Reports.Utils
{
	/// <summary>
	/// CharBuffer.
	/// </summary>
	public class CharBuffer : IEnumerable<char>
	{
		#region Private Members

		/// <summary>
		/// Backing array; its length always equals _capacity and may exceed _count.
		/// </summary>
		private char[] _buffer;

		/// <summary>
		/// Number of leading slots in use; slots at or past it hold stale or default characters.
		/// </summary>
		private int _count;
		private int _capacity;

		#endregion // Private Members

		#region Constructor

		public CharBuffer() : this(10)
		{
		}

		/// <summary>
		/// A capacity of 0 is allowed; the first Add then goes through Grow, which resets it to 10.
		/// </summary>
		public CharBuffer(int capacity)
		{
			_capacity = capacity;
			_buffer   = new char[capacity];
		}

		/// <summary>
		/// Each byte becomes the char with the same code, so 0x41 becomes 'A' and 0xE9 becomes
		/// U+00E9. An empty array yields an empty buffer with capacity 10 rather than 0.
		/// </summary>
		public CharBuffer(byte[] buffer)
		{
			if (buffer == null)
				throw new ArgumentNullException("buffer");

			_capacity = buffer.Length;

			if (_capacity > 0)
			{
				_buffer   = new char[_capacity];
				_count    = _capacity;
				Array.Copy(buffer, _buffer, _count);
			}
			else
			{
				_capacity = 10;
				_buffer   = new char[_capacity];
			}
		}

		/// <summary>
		/// The characters are copied, so later changes to the caller's array are not seen here.
		/// </summary>
		public CharBuffer(char[] buffer)
		{
			if (buffer == null)
				throw new ArgumentNullException("buffer");

			_capacity = buffer.Length;

			if (_capacity > 0)
			{
				_buffer = new char[_capacity];
				_count = _capacity;
				Array.Copy(buffer, _buffer, _count);
			}
			else
			{
				_capacity = 10;
				_buffer = new char[_capacity];
			}
		}

		#endregion // Constructor

		#region Public Properties

		/// <summary>
		/// Exposes the backing array itself, not a copy. Only the first Count entries are
		/// meaningful, and the array is replaced whenever the buffer grows, so a reference held
		/// across an Add may stop reflecting the buffer.
		/// </summary>
		public char[] Buffer
		{
			get
			{ 
				return this._buffer; 
			}
		}

		/// <summary>
		/// Gets the count of the items contained in the <see cref="CharBuffer"/>.
		/// </summary>
		public int Count
		{
			get
			{
				return this._count;
			}
		}

		/// <summary>
		/// Indexer.
		/// </summary>
		public char this[int index]
		{
			// Indexes the backing array directly, so any index below the capacity is accepted,
			// including slots past Count; setting a value does not change Count.
			get
			{
				return this._buffer[index];
			}
			set
			{
				this._buffer[index] = value;
			}
		}

		#endregion // Public Public Methods

		#region Public Methods

		/// <summary>
		/// The byte is widened to the char with the same code.
		/// </summary>
		public void Add(byte b)
		{
			if (_count >= _capacity)
				Grow();

			_buffer[_count] = (char)b;
			_count++;
		}

		public void Add(byte[] buffer)
		{
			if (buffer == null)
				throw new ArgumentNullException("buffer");

			Add(buffer, buffer.Length);
		}

		/// <summary>
		/// A size larger than the array is clamped to its length, and a size of zero or below adds
		/// nothing. Grow may run several times: with capacity 10, count 8 and size 50, one Grow
		/// gives 40, still short of 58, and a second gives 160.
		/// </summary>
		public void Add(byte[] buffer, int size)
		{
			if (buffer == null)
				throw new ArgumentNullException("buffer");

			if (size > buffer.Length)
				size = buffer.Length;

			while (_count + size > _capacity)
				Grow();
			
			for (int i = 0; i < size;)
				_buffer[_count++] = (char)buffer[i++];
		}

		public void Add(char ch)
		{
			if (_count >= _capacity)
				Grow();

			_buffer[_count] = ch;
			_count++;
		}

		public void Add(char[] buffer)
		{
			if (buffer == null)
				throw new ArgumentNullException("buffer");

			Add(buffer, buffer.Length);
		}

		public void Add(char[] buffer, int size)
		{
			if (buffer == null)
				throw new ArgumentNullException("buffer");

			if (size > buffer.Length)
				size = buffer.Length;

			while (_count + size > _capacity)
				Grow();

			for (int i = 0; i < size;)
				_buffer[_count++] = buffer[i++];
		}

		/// <summary>
		/// Uses the same grow-then-copy pattern as the array overloads, sized by the string's
		/// length.
		/// </summary>
		public void Add(string buffer)
		{
			if (buffer == null)
				throw new ArgumentNullException("buffer");

			while (_count + buffer.Length > _capacity)
				Grow();

			foreach (char ch in buffer)
			{
				_buffer[_count] = ch;
				_count++;
			}
		}

        /// <summary>
        /// Adds all the characters from the specified buffer
        /// </summary>
        /// <param name="buffer"></param>
		public void Add(CharBuffer buffer)
		{
			if (buffer == null)
				throw new ArgumentNullException("buffer");

			// Reads the other buffer's array through Buffer, limited to its Count, so its spare
			// capacity is not copied.
			Add(buffer.Buffer, buffer.Count);
		}

		/// <summary>
		/// HighFirst and LowFirst write two bytes per char, big- and little-endian; HighOnly and
		/// LowOnly keep one byte per char and drop the other half. For 'A' (0x0041), HighFirst
		/// gives 00 41, LowFirst 41 00, HighOnly 00 and LowOnly 41. Any other order value leaves
		/// the result null.
		/// </summary>
		public byte[] Bytes(ByteOrder order)
		{
			byte[] buffer = null;

			switch (order)
			{
			case ByteOrder.HighFirst:
			{
				buffer = new byte[_count * 2];

				int j = 0;

				for (int i = 0; i < _count; i++)
				{
					char ch = _buffer[i];

					buffer[j++] = (byte)(ch >> 8);
					buffer[j++] = (byte)(ch);
				}

				break;
			}

			case ByteOrder.LowFirst:
			{
				buffer = new byte[_count * 2];

				int j = 0;

				for (int i = 0; i < _count; i++)
				{
					char ch = _buffer[i];

					buffer[j++] = (byte)(ch);
					buffer[j++] = (byte)(ch >> 8);
				}

				break;
			}

			case ByteOrder.HighOnly:
			{	
				buffer = new byte[_count];

				for (int i = 0; i < _count; i++)
					buffer[i] = (byte)(_buffer[i] >> 8);

				break;
			}

			case ByteOrder.LowOnly:
			{
				buffer = new byte[_count];

				for (int i = 0; i < _count; i++)
					buffer[i] = (byte)(_buffer[i]);

				break;
			}
			}

			return buffer;
		}

		/// <summary>
		/// Only resets the count; the capacity and the old characters stay in the array until later
		/// adds overwrite them.
		/// </summary>
		public void Clear()
		{
			_count = 0;
		}

		public CharBuffer Clone()
		{
			// Sizes the copy to exactly Count and fills it through the collection initializer,
			// which calls Add(char[], int) with this buffer's array and count.
			return new CharBuffer(_count) { { _buffer, _count } };
                
		}

		IEnumerator<char> IEnumerable<char>.GetEnumerator()
		{
			// The enumerator takes the array and count at this moment, so characters added
			// afterwards are not visited, and after a later Grow it keeps reading the old array.
			return new Enumerator(_buffer, _count);
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return new Enumerator(_buffer, _count);
		}

		/// <summary>
		/// Scans forward from index up to Count and returns -1 when nothing matches or index is at
		/// or past Count.
		/// </summary>
		public int IndexOf(byte b, int index)
		{
			char ch = (char)b;

			while (index < _count)
			{
				if (ch == _buffer[index])
					return index;

				index++;
			}

			return -1;
		}

		public int IndexOf(char ch, int index)
		{
			while (index < _count)
			{
				if (ch == _buffer[index])
					return index;

				index++;
			}

			return -1;
		}

		/// <summary>
		/// src is compared after widening to char, so only chars below 256 can match.
		/// </summary>
		public void Replace(byte src, byte dst)
		{
			for (int i = 0; i < _count; i++)
			{
				if (_buffer[i] == src) 
					_buffer[i] = (char)dst;
			}
		}

		public void Replace(char src, char dst)
		{
			for (int i = 0; i < _count; i++)
			{
				if (_buffer[i] == src)
					_buffer[i] = dst;
			}
		}

		/// <summary>
		/// Each char is converted on its own with char.ToLower, which follows the current culture.
		/// </summary>
		public void ToLower()
		{
			for (int i = 0; i < _count; i++)
				_buffer[i] = char.ToLower(_buffer[i]);
		}

		public void ToUpper()
		{
			for (int i = 0; i < _count; i++)
				_buffer[i] = char.ToUpper(_buffer[i]);
		}

		public override string ToString()
		{
			return new string(_buffer, 0, _count);
		}

		#endregion // Public Methods
		
		#region Private Methods

		/// <summary>
		/// Quadruples the capacity with a shift by 2, so 10 becomes 40, or sets it to 10 when it is
		/// 0. Then the first _count chars are copied into the new array.
		/// </summary>
		private void Grow()
		{
			if (_capacity < 1)
				_capacity = 10;
			else
				_capacity <<= 2;

			char[] buffer = new char[_capacity];

			Array.Copy(_buffer, buffer, _count);
			_buffer = buffer;
		}
		#endregion // Private Methods

		#region Private Members

		/// <summary>
		/// Walks the captured array from index 0 up to the captured count; Current is only
		/// meaningful after MoveNext has returned true.
		/// </summary>
		private class Enumerator : IEnumerator<char>
		{
			#region Private

			private char[] _buffer;
			private int    _count;
			private int    _index;

			#endregion // Private Members

			public Enumerator(char[] buffer, int count)
			{
				_buffer = buffer;
				_count  = count;
				_index  = -1;
			}
			#region IEnumerator<char> Members

			char IEnumerator<char>.Current
			{
				get { return _buffer[_index]; }
			}

			#endregion // IEnumerator<char> Members

			#region IEnumerator Members

			object IEnumerator.Current
			{
				get { return _buffer[_index]; }
			}

			#endregion // IEmumerator Members

			#region IDisposable Members

			public void Dispose()
			{
				_buffer = null;
			}

			#endregion // IDisposable Members

			/// <summary>
			/// The index starts at -1, so the first call moves to slot 0.
			/// </summary>
			public bool MoveNext()
			{
				_index++;

				if (_index < _count)
					return true;

				return false;
			}

			public void Reset()
			{
				_index = -1;
			}
		}

		#endregion // Private Members
	}
}

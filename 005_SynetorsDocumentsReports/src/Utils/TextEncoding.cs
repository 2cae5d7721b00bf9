using System;
using System.Collections.Generic;
using System.Text;
using System.Security;

namespace Synetors.Documents.Reports.Utils
{
	/// <summary>
	/// Maps a one-byte charset id to a code page and caches each decoded byte, so that one byte
	/// always becomes one char.
	/// </summary>
	public class TextEncoding
	{
		#region Private Methods
		/// <summary>
		/// An object containing the thread synchronization state of the object.
		/// </summary>
		/// <remarks>
		/// NOTE: The constructor of the object will be executed only once - when the
		/// system first accesses the class. Therefore all instances of the class will
		/// get the same SyncRoot object.
		/// http://msdn.microsoft.com/en-us/library/system.collections.collectionbase.syncroot.aspx
		/// </remarks>
		private static object _syncObject;

		private static Dictionary<byte, TextEncoding> _encodings;

		private Dictionary<byte, char> _hash;
		private Encoding _encoding;
		#endregion Private Methods

		#region Constructor
		static TextEncoding()
		{
			_syncObject = new Object();
			_encodings = new Dictionary<byte, TextEncoding>();
			//
			// not based on actual documentation
			//
			_encodings.Add(0,   new TextEncoding(0));    // ANSI
			// The ids and code pages here are a fixed table. Any id not listed falls back to code
			// page 0.
			_encodings.Add(162, new TextEncoding(1254)); // Turkish
			_encodings.Add(163, new TextEncoding(1254)); // Turkish
			_encodings.Add(178, new TextEncoding(862));  // Hebrew
			_encodings.Add(179, new TextEncoding(710));  // Arabic
			_encodings.Add(186, new TextEncoding(1257)); // Baltic
			_encodings.Add(204, new TextEncoding(1251)); // Russian
			_encodings.Add(238, new TextEncoding(1252)); // Eastern European
			_encodings.Add(254, new TextEncoding(437));  // PC 437
		}

		public TextEncoding(int codePage)
		{
			_hash      = new Dictionary<byte, char>(100);

			// If the code page cannot be obtained, code page 0 is used, so building the static
			// table never fails.
			try
			{
				_encoding = EncodingProxy.GetEncoding(codePage);
			}
			catch
			{
				_encoding = EncodingProxy.GetEncoding(0);
			}
		}
		#endregion Constructor

		#region Internal Properties

		/// <summary>
		/// Returns an instance of the TextEncoding class for the given character set.
		/// </summary>
		/// <param name="charset">A byte that represents the character set.</param>
		/// <returns>TextEncoding object.</returns>
		public static TextEncoding GetEncoding(byte charset)
		{
			if (_encodings.ContainsKey(charset))
				return _encodings[charset];
			else
				return _encodings[0];
		}
		#endregion Public Properties

		#region Public Properties

		public int CodePage
		{
			get { return EncodingProxy.CodePage(_encoding); }
		}
		#endregion Public Properties

		#region Public Methods

		public char Encode(byte b)
		{
			char ret;

			// The lock is static and shared by all instances, because the per-instance cache is
			// not safe to update from several threads.
			lock (_syncObject)
			{
				if (!_hash.ContainsKey(b))
				{
					// Only the first char decoded from a single byte is kept.
					ret = _encoding.GetChars(new byte[] { b })[0];
					_hash.Add(b, ret);
				}
				else
				{
					ret = _hash[b];
				}
			}


			return ret;
		}

		public string Encode(byte[] buffer)
		{
			if (buffer == null)
				throw new ArgumentNullException("buffer");

			int size = buffer.Length;
			CharBuffer cb = new CharBuffer(size);

			for (int i = 0; i < size; i++)
				cb.Add(Encode(buffer[i]));
			
			return cb.ToString();
		}

		#endregion Public Methods
	}
}

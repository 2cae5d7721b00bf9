/*
 * Wraps a TrueType font read from a stream so it can be embedded in an XPS package. The
 * constructor parses the font, copies its metrics and style, and builds a 16-byte key whose hex
 * text becomes the font part's file name. Callers measure text through GlyphWidth, which marks
 * each glyph as used. GetData then subsets the font to those glyphs and XOR-masks its first 32
 * bytes with the key, so every width must be requested before GetData. Name, Size and Style are
 * set by callers and are separate from InternalName and InternalStyle, which are read from the
 * font itself.
 */
using System;
using System.IO;
using Synetors.Documents.Reports.Graphics;
using Synetors.Documents.Reports.TTF;
using Synetors.Documents.Reports.Utils;

namespace Synetors.Documents.Reports.XPS
{
    internal class Font
    {
        #region Fields

        /// <summary>
        /// Position of this font among the document's fonts; its low 16 bits end the key, so fonts
        /// whose indexes differ there never share a name.
        /// </summary>
        protected int       _index;
        /// <summary>
        /// Number turned into the relationship id by RelationId.
        /// </summary>
        protected int       _relationId;
        protected TTF.Font  _ttFont;
        protected string    _name;
        protected string    _internalName;
        protected float     _size;
        protected float     _ascent;
        protected float     _descent;
        protected float     _height;

        protected FontStyle _style;
        protected FontStyle _internalStyle;

        /// <summary>
        /// Key of 16 bytes: 14 random bytes, then the index as a big-endian 16-bit value; it stays
        /// null for a corrupted font.
        /// </summary>
        protected byte[]    _guid;
        /// <summary>
        /// Hex text of _guid in 8-4-4-4-12 groups, used as the font part's file name; the same
        /// bytes read right to left form the mask in GetData.
        /// </summary>
        protected string    _obfuscatedName;

        #endregion // Fields

        #region Constructors

        /// <summary>
        /// Leaves every field at its default, so there is no font data, key or name; GetData and
        /// GlyphWidth need a font loaded by the stream constructor.
        /// </summary>
        public Font()
        {
        }

        public Font(int index, int relationId, Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            _index      = index;
            _relationId = relationId;
            _style      = FontStyle.Regular;
            _ttFont     = new TTF.Font(stream);

            // The font may carry no name; the fallback uses the index, e.g. index 2 gives XPS_2.
            if (_ttFont.Name != null)
            {
                _internalName = _ttFont.Name;
            }
            else
            {
                _internalName = "XPS_" + _index;
            }

            // A corrupted font keeps zero metrics and Regular style, and no key or resource name
            // is built for it.
            if (_ttFont.Corrupted)
            {
                _internalStyle = FontStyle.Regular;
                return;
            }

            _ascent        = _ttFont.Ascent;
            _descent       = _ttFont.Descent;
            _height        = _ttFont.Height;
            _internalStyle = _ttFont.Style;

            _guid = new byte[16];

            Random random = new Random();
            for (int i = 0; i < 14; i++)
            {
                _guid[i] = (byte)random.Next(256);
            }
            // Index 300 gives _guid[14] = 1 and _guid[15] = 44.
            _guid[14] = (byte)(_index >> 8);
            _guid[15] = (byte)_index;

            // The first three groups list their bytes in reverse (3 to 0, then 5 4, then 7 6),
            // while the last two groups keep byte order 8 9 and 10 to 15.
            CharBuffer buffer = new CharBuffer();
            buffer.Add(Converter.ToHex(_guid[3]));
            buffer.Add(Converter.ToHex(_guid[2]));
            buffer.Add(Converter.ToHex(_guid[1]));
            buffer.Add(Converter.ToHex(_guid[0]));
            buffer.Add('-');
            buffer.Add(Converter.ToHex(_guid[5]));
            buffer.Add(Converter.ToHex(_guid[4]));
            buffer.Add('-');
            buffer.Add(Converter.ToHex(_guid[7]));
            buffer.Add(Converter.ToHex(_guid[6]));
            buffer.Add('-');
            buffer.Add(Converter.ToHex(_guid[8]));
            buffer.Add(Converter.ToHex(_guid[9]));
            buffer.Add('-');
            buffer.Add(Converter.ToHex(_guid[10]));
            buffer.Add(Converter.ToHex(_guid[11]));
            buffer.Add(Converter.ToHex(_guid[12]));
            buffer.Add(Converter.ToHex(_guid[13]));
            buffer.Add(Converter.ToHex(_guid[14]));
            buffer.Add(Converter.ToHex(_guid[15]));
            _obfuscatedName = buffer.ToString();
        }

        #endregion // Constructors

        #region Properties

        public float Ascent
        {
            get
            {
                return _ascent;
            }
        }

        public float Descent
        {
            get
            {
                return _descent;
            }
        }

        public float Height
        {
            get
            {
                return _height;
            }
        }

        public string InternalName
        {
            get
            {
                return _internalName;
            }
        }

        public FontStyle InternalStyle
        {
            get
            {
                return _internalStyle;
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        public float Size
        {
            get
            {
                return _size;
            }
            set
            {
                _size = value;
            }
        }

        public FontStyle Style
        {
            get
            {
                return _style;
            }
            set
            {
                _style = value;
            }
        }

        #endregion // Properties

        #region Methods

        public virtual Stream GetData()
        {
            _ttFont.Subset(true);
            
            Stream output = _ttFont.Stream;
            
            MemoryStream stream = new MemoryStream();
            output.Position = 0;
            for (int i = 0; i < 2; i++)
            {
                stream.WriteByte((byte)(output.ReadByte() ^ _guid[15]));
                stream.WriteByte((byte)(output.ReadByte() ^ _guid[14]));
                stream.WriteByte((byte)(output.ReadByte() ^ _guid[13]));
                stream.WriteByte((byte)(output.ReadByte() ^ _guid[12]));
                stream.WriteByte((byte)(output.ReadByte() ^ _guid[11]));
                stream.WriteByte((byte)(output.ReadByte() ^ _guid[10]));
                stream.WriteByte((byte)(output.ReadByte() ^ _guid[9]));
                stream.WriteByte((byte)(output.ReadByte() ^ _guid[8]));
                stream.WriteByte((byte)(output.ReadByte() ^ _guid[6]));
                stream.WriteByte((byte)(output.ReadByte() ^ _guid[7]));
                stream.WriteByte((byte)(output.ReadByte() ^ _guid[4]));
                stream.WriteByte((byte)(output.ReadByte() ^ _guid[5]));
                stream.WriteByte((byte)(output.ReadByte() ^ _guid[0]));
                stream.WriteByte((byte)(output.ReadByte() ^ _guid[1]));
                stream.WriteByte((byte)(output.ReadByte() ^ _guid[2]));
                stream.WriteByte((byte)(output.ReadByte() ^ _guid[3]));
            }
            // Everything after the first 32 bytes is copied as it is.
            int j = (int)output.Position, n = (int)output.Length;
            while (j < n)
            {
                stream.WriteByte((byte)output.ReadByte());
                j++;
            }
            return stream;
        }

        /// <summary>
        /// Adds the glyph for ch to the active set that Subset keeps, then returns its width from
        /// the font.
        /// </summary>
        public int GlyphWidth(char ch)
        {
            _ttFont.ActiveGlyphs.Add(_ttFont.GlyphId(ch));
            return _ttFont.GlyphWidth(ch);
        }

        /// <summary>
        /// Relation id 3 gives rId3.
        /// </summary>
        public string RelationId()
        {
            return "rId" + _relationId;
        }

        /// <summary>
        /// The relative form starts one folder above the referring part; the other form is rooted
        /// at the package and puts fonts under the first document. Both name the part by the key
        /// text with the .odttf extension.
        /// </summary>
        public string ResourceName(bool relative)
        {
            if (relative)
            {
                return "../Resources/Fonts/" + _obfuscatedName + ".odttf";
            }
            else
            {
                return "Documents/1/Resources/Fonts/" + _obfuscatedName + ".odttf";
            }
        }

        #endregion // Methods
    }
}

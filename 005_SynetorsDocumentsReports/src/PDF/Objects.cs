using System.Collections.Generic;
using System.Linq;
using Synetors.Documents.Reports.PDF.Atoms;

namespace Synetors.Documents.Reports.PDF
{
    /// <summary>
    /// Writes the bytes of PDF objects into a stream: text as Latin-1, other content unchanged.
    /// </summary>
    internal class Writer
    {
        private readonly System.IO.MemoryStream _stream;

        public Writer(System.IO.MemoryStream stream)
        {
            this._stream = stream;
        }

        public void Write(string text)
        {
            byte[] bytes = System.Text.Encoding.GetEncoding("ISO-8859-1").GetBytes(text);
            this._stream.Write(bytes, 0, bytes.Length);
        }

        public void WriteUnchecked(byte[] bytes)
        {
            this._stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Copies the stream from its current position to its end.
        /// </summary>
        public void WriteUnchecked(System.IO.Stream stream)
        {
            stream.CopyTo(this._stream);
        }
    }

    /// <summary>
    /// The indirect objects of a PDF file, numbered from 1 in the order they are added.
    /// </summary>
    internal class Document
    {
        private readonly List<Object> _objects = new List<Object>();

        public List<Object> Objects
        {
            get { return this._objects; }
        }

        /// <summary>
        /// Numbers the object and makes it part of the document; an object already in it stays as it is.
        /// </summary>
        public void Add(Object obj)
        {
            if (obj._document == this)
            {
                return;
            }
            this._objects.Add(obj);
            obj._document = this;
            obj.Number = this._objects.Count;
        }
    }

    /// <summary>
    /// An indirect object (PDF 1.7, 7.3.10): "number 0 obj", its value, "endobj".
    /// </summary>
    internal class Object
    {
        protected internal Document _document;

        public Object()
        {
        }

        public Object(Atom value)
        {
            this.Value = value;
        }

        public int Number { get; internal set; }

        public Atom Value { get; set; }

        internal void Write(Writer writer)
        {
            writer.Write(this.Number + " 0 obj\n");
            this.WriteValue(writer);
            writer.Write("\nendobj\n");
        }

        protected virtual void WriteValue(Writer writer)
        {
            (this.Value ?? new Name("null")).Write(writer);
        }
    }

    /// <summary>
    /// A stream object: its dictionary, with the content's Length added, and the content.
    /// </summary>
    internal class Stream : Object
    {
        private readonly System.IO.MemoryStream _content = new System.IO.MemoryStream();
        private readonly Dictionary _dictionary = new Dictionary();

        public System.IO.MemoryStream Content
        {
            get { return this._content; }
        }

        public Dictionary Dictionary
        {
            get { return this._dictionary; }
        }

        protected override void WriteValue(Writer writer)
        {
            this._dictionary.Add(new Name("Length"), new Integer((int)this._content.Length));
            this._dictionary.Write(writer);
            writer.Write("\nstream\n");
            writer.WriteUnchecked(this._content.ToArray());
            writer.Write("\nendstream");
        }
    }

    /// <summary>
    /// A font's descriptor (PDF 1.7, 9.8), with its embedded TrueType program when it has one.
    /// </summary>
    internal class FontDescriptor : Object
    {
        public string FontName { get; set; }

        public int FontAscent { get; set; }

        public int FontDescent { get; set; }

        public int FontCapHeight { get; set; }

        public int FontStemVertical { get; set; }

        public Graphics.Rectangle FontBBox { get; set; }

        public float FontItalicAngle { get; set; }

        public ulong FontFlags { get; set; }

        public Stream FontFile2 { get; set; }

        protected override void WriteValue(Writer writer)
        {
            Dictionary dictionary = new Dictionary();
            dictionary.Add(new Name("Type"), new Name("FontDescriptor"));
            dictionary.Add(new Name("FontName"), new Name(this.FontName ?? "Unnamed"));
            dictionary.Add(new Name("Flags"), new Integer((int)this.FontFlags));
            Array box = new Array();
            Graphics.Rectangle bounds = this.FontBBox ?? new Graphics.Rectangle();
            foreach (float value in new[] { bounds.X, bounds.Y, bounds.X + bounds.Width, bounds.Y + bounds.Height })
            {
                box.Add(new Integer((int)value));
            }
            dictionary.Add(new Name("FontBBox"), box);
            dictionary.Add(new Name("ItalicAngle"), new Real(this.FontItalicAngle));
            dictionary.Add(new Name("Ascent"), new Integer(this.FontAscent));
            dictionary.Add(new Name("Descent"), new Integer(this.FontDescent));
            dictionary.Add(new Name("CapHeight"), new Integer(this.FontCapHeight));
            dictionary.Add(new Name("StemV"), new Integer(this.FontStemVertical));
            if (this.FontFile2 != null)
            {
                dictionary.Add(new Name("FontFile2"), new Reference(this.FontFile2));
            }
            dictionary.Write(writer);
        }
    }

    /// <summary>
    /// A font encoding of up to 256 codes (PDF 1.7, 9.6.6): each new character takes the next
    /// code, named in the Differences array.
    /// </summary>
    internal class Encoding : Object
    {
        private readonly Dictionary<char, int> _codes = new Dictionary<char, int>();
        private readonly List<string> _names = new List<string>();

        public bool IsFull
        {
            get { return this._names.Count == 256; }
        }

        public int Count
        {
            get { return this._names.Count; }
        }

        /// <summary>
        /// The character's code, -1 when the encoding does not hold it.
        /// </summary>
        public int GetCharCode(char ch)
        {
            int code;
            return this._codes.TryGetValue(ch, out code) ? code : -1;
        }

        public int Add(char ch, string glyphName)
        {
            int code = this._names.Count;
            this._codes.Add(ch, code);
            this._names.Add(glyphName);
            return code;
        }

        protected override void WriteValue(Writer writer)
        {
            Array differences = new Array();
            differences.Add(new Integer(0));
            foreach (string name in this._names)
            {
                differences.Add(new Name(name));
            }
            Dictionary dictionary = new Dictionary();
            dictionary.Add(new Name("Type"), new Name("Encoding"));
            dictionary.Add(new Name("Differences"), differences);
            dictionary.Write(writer);
        }
    }

    /// <summary>
    /// The widths of a font's codes from 0, in thousandths of the em; an identity font's codes are
    /// the characters themselves.
    /// </summary>
    internal class Widths : Object
    {
        private readonly List<int> _widths = new List<int>();

        public Widths(bool identity)
        {
            this.Identity = identity;
        }

        public bool Identity { get; private set; }

        public int Count
        {
            get { return this._widths.Count; }
        }

        public void Add(int width)
        {
            this._widths.Add(width);
        }

        protected override void WriteValue(Writer writer)
        {
            Array array = new Array();
            foreach (int width in this._widths)
            {
                array.Add(new Integer(width));
            }
            array.Write(writer);
        }
    }

    /// <summary>
    /// The ToUnicode CMap of a font reference (PDF 1.7, 9.10.3): each code's character.
    /// </summary>
    internal class UnicodeMap : Stream
    {
        private readonly SortedDictionary<int, char> _map = new SortedDictionary<int, char>();

        public UnicodeMap(FontReference reference)
        {
            this.Reference = reference;
        }

        public FontReference Reference { get; private set; }

        public void Add(char ch, int code)
        {
            this._map[code] = ch;
        }

        protected override void WriteValue(Writer writer)
        {
            this.Content.SetLength(0);
            Writer content = new Writer(this.Content);
            content.Write("/CIDInit /ProcSet findresource begin\n12 dict begin\nbegincmap\n/CMapName /Adobe-Identity-UCS def\n/CMapType 2 def\n"
                + "1 begincodespacerange\n<00> <FF>\nendcodespacerange\n");
            foreach (IGrouping<int, KeyValuePair<int, char>> block in this._map.Select((e, i) => new { e, i }).GroupBy(x => x.i / 100, x => x.e))
            {
                content.Write(block.Count() + " beginbfchar\n");
                foreach (KeyValuePair<int, char> entry in block)
                {
                    content.Write("<" + entry.Key.ToString("X2") + "> <" + ((int)entry.Value).ToString("X4") + ">\n");
                }
                content.Write("endbfchar\n");
            }
            content.Write("endcmap\nCMapName currentdict /CMap defineresource pop\nend\nend");
            base.WriteValue(writer);
        }
    }

    /// <summary>
    /// One simple-font dictionary of a font: the font's characters are spread over references of at
    /// most 256 codes each.
    /// </summary>
    internal class FontReference : Object
    {
        public FontReference(int index)
        {
            this.Index = index;
        }

        /// <summary>
        /// The reference's number within its font, from 1.
        /// </summary>
        public int Index { get; private set; }

        public Font Font { get; set; }

        public FontDescriptor FontDescriptor { get; set; }

        public Encoding Encoding { get; set; }

        public Widths Widths { get; set; }

        public UnicodeMap UnicodeMap { get; set; }

        /// <summary>
        /// The suffix of the reference's resource name after the font's own.
        /// </summary>
        public string ResourceName()
        {
            return "_" + this.Index;
        }

        protected override void WriteValue(Writer writer)
        {
            Dictionary dictionary = new Dictionary();
            dictionary.Add(new Name("Type"), new Name("Font"));
            dictionary.Add(new Name("Subtype"), new Name("TrueType"));
            dictionary.Add(new Name("BaseFont"), new Name(this.Font.InternalName));
            dictionary.Add(new Name("FirstChar"), new Integer(0));
            dictionary.Add(new Name("LastChar"), new Integer(System.Math.Max(0, this.Widths.Count - 1)));
            dictionary.Add(new Name("Widths"), new Reference(this.Widths));
            dictionary.Add(new Name("FontDescriptor"), new Reference(this.FontDescriptor));
            if (this.Encoding != null)
            {
                dictionary.Add(new Name("Encoding"), new Reference(this.Encoding));
            }
            dictionary.Add(new Name("ToUnicode"), new Reference(this.UnicodeMap));
            dictionary.Write(writer);
        }
    }

    internal class FontReferenceCollection : List<FontReference>
    {
    }
}

/*
 * Reads a TrueType file from a stream into a byte array and parses its tables into metrics scaled
 * to thousandths of the em, per-glyph advances, a character-to-glyph map and a PDF font
 * descriptor. The constructor runs ReadStyle first and then Read, which fills the table directory
 * that Read's helpers and Subset all work from. GlyphId and GlyphWidth resolve characters lazily
 * and cache the answers. Subset follows the active glyphs and their composite parts, rebuilds glyf
 * and loca, and reassembles a new file with fresh checksums, which Stream then returns. The static
 * FindInstalled and GetData map a family and style to a file under the fonts folder, scanning the
 * folder once per process under a lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Synetors.Documents.Reports.TTF
{
    /// <summary>
    /// A TrueType font file: its bytes, its name, the style it declares in its head and OS/2 tables,
    /// its metrics and glyph widths in thousandths of the em, and the glyphs a document uses, to
    /// which <see cref="Subset"/> cuts the file down.
    /// </summary>
    public class Font
    {
        // Where the installed fonts lie; fonts-dejavu-core puts DejaVu under truetype/dejavu.
        private const string FontsFolder = "/usr/share/fonts";
        /// <summary>
        /// Guards the one-time build of _installed, which every instance and thread shares, so
        /// concurrent lookups scan the folder only once.
        /// </summary>
        private static readonly object _sync = new object();
        /// <summary>
        /// Maps a lower-case file name without its extension to the file's path. It is null until
        /// the first call to Installed and is never rebuilt afterwards.
        /// </summary>
        private static Dictionary<string, string> _installed;

        // The tables a PDF font file needs (PDF 1.7, 9.9); a regular subset keeps them all.
        private static readonly string[] PdfTables = { "cmap", "cvt ", "fpgm", "glyf", "head", "hhea", "hmtx", "loca", "maxp", "prep" };

        /// <summary>
        /// The whole original file, which every reader indexes into. Subset copies tables out of it
        /// and never writes to it.
        /// </summary>
        private byte[] _data;
        protected string _name;
        protected Stream _stream;
        protected Graphics.FontStyle _style;
        protected float _ascent;
        protected float _descent;
        protected float _height;
        /// <summary>
        /// Per-character cache filled by GlyphWidth.
        /// </summary>
        protected Dictionary<char, int> _glyphWidths = new Dictionary<char, int>(0x100);
        protected Descriptor _descriptor = new Descriptor();
        /// <summary>
        /// Per-character cache filled by GlyphId. Misses are cached too, as glyph 0.
        /// </summary>
        protected Dictionary<char, ushort> _glyphIds = new Dictionary<char, ushort>(0x100);
        /// <summary>
        /// The starting set for Subset, which reads it but does not add to it.
        /// </summary>
        protected Utils.HashSet<ushort> _activeGlyphs = new Utils.HashSet<ushort>(0x100);
        protected DirectoryCollection _directories = new DirectoryCollection();
        private bool _corrupted;
        /// <summary>
        /// Stays 1000, so scaled values equal the raw ones, until Read stores the head table's
        /// units per em.
        /// </summary>
        private int _unitsPerEm = 1000;
        private int _numberOfHMetrics;
        /// <summary>
        /// Advance per glyph id in font units. It stays empty when Read fails before filling it,
        /// and then GlyphWidth returns 0.
        /// </summary>
        private int[] _advances = new int[0];
        /// <summary>
        /// Code point to glyph id. It holds only codes up to 0xFFFF, and format 4 entries only for
        /// nonzero glyphs.
        /// </summary>
        private Dictionary<int, int> _cmap = new Dictionary<int, int>();

        /// <summary>
        /// Every field keeps its default: Data and Stream are null, and Corrupted is false.
        /// </summary>
        public Font()
        {
        }

        /// <summary>
        /// Reads the font; a file whose tables cannot be read is <see cref="Corrupted"/>, with the
        /// style it declares when that much can be read. Without a stream (a PDF font whose data
        /// comes later) the font is empty and corrupted.
        /// </summary>
        public Font(Stream stream)
        {
            // No data to parse, so every metric stays 0 and Stream stays null.
            if (stream == null)
            {
                this._corrupted = true;
                return;
            }
            // Copies from the stream's current position to its end. The caller's stream is neither
            // rewound nor closed.
            MemoryStream copy = new MemoryStream();
            stream.CopyTo(copy);
            this._data = copy.ToArray();
            // Stream returns this read-only view of the whole file until Subset replaces it.
            this._stream = new MemoryStream(this._data, false);
            // This runs outside the try, so its InvalidDataException (too short, cut-off
            // directory, or neither OS/2 nor head) reaches the caller instead of marking the font
            // corrupted.
            this._style = ReadStyle(this._data);
            try
            {
                // Only the three caught exception types turn into Corrupted, and any others
                // propagate. Whatever Read set before failing, such as directories, metrics or the
                // name, stays in place.
                this.Read();
            }
            catch (Exception e) when (e is IndexOutOfRangeException || e is InvalidDataException || e is ArgumentException)
            {
                this._corrupted = true;
            }
        }

        /// <summary>
        /// Null when the file has no usable name record or could not be read.
        /// </summary>
        public virtual string Name
        {
            get { return this._name; }
        }

        /// <summary>
        /// Bold and Italic as the font declares them (OS/2 fsSelection, else head macStyle).
        /// </summary>
        public Graphics.FontStyle Style
        {
            get { return this._style; }
        }

        public bool Corrupted
        {
            get { return this._corrupted; }
        }

        /// <summary>
        /// Ascender above the baseline, in thousandths of the em.
        /// </summary>
        public float Ascent
        {
            get { return this._ascent; }
        }

        /// <summary>
        /// Descender, below the baseline so negative, in thousandths of the em.
        /// </summary>
        public float Descent
        {
            get { return this._descent; }
        }

        /// <summary>
        /// Distance between two baselines (ascender - descender + line gap), in thousandths of the em.
        /// </summary>
        public float Height
        {
            get { return this._height; }
        }

        /// <summary>
        /// True when the font has a symbol cmap (platform 3, encoding 0) rather than a Unicode one.
        /// </summary>
        public bool Symbolic { get; set; }

        /// <summary>
        /// Filled by Read. After a failed read some members may be set and others left at their
        /// defaults.
        /// </summary>
        public Descriptor Descriptor
        {
            get { return this._descriptor; }
        }

        /// <summary>
        /// The glyphs in use; <see cref="Subset"/> keeps only these (and glyph 0 and the parts of
        /// composite glyphs).
        /// </summary>
        public Utils.HashSet<ushort> ActiveGlyphs
        {
            get { return this._activeGlyphs; }
        }

        /// <summary>
        /// The font file: the whole one, or the subset once <see cref="Subset"/> ran.
        /// </summary>
        public virtual Stream Stream
        {
            // Null for a font built without a stream.
            get { return this._stream; }
        }

        internal byte[] Data
        {
            get { return this._data; }
        }

        /// <summary>
        /// The glyph that the cmap gives the character, 0 (the missing glyph) when it has none.
        /// </summary>
        public ushort GlyphId(char ch)
        {
            // A repeated character is answered from _glyphIds without looking at the cmap again.
            ushort id;
            if (!this._glyphIds.TryGetValue(ch, out id))
            {
                int glyph;
                // A symbol font maps single-byte characters into the 0xF000 area, so with Symbolic
                // set 'A' (0x41) looks up 0xF041. Ids already cached do not change if Symbolic is
                // changed later.
                id = this._cmap.TryGetValue(this.Symbolic && ch < 0x100 ? 0xF000 | ch : ch, out glyph) ? (ushort)glyph : (ushort)0;
                this._glyphIds.Add(ch, id);
            }
            return id;
        }

        /// <summary>
        /// The character's advance width in thousandths of the em.
        /// </summary>
        public virtual int GlyphWidth(char ch)
        {
            int width;
            if (!this._glyphWidths.TryGetValue(ch, out width))
            {
                int glyph = this.GlyphId(ch);
                // An id past the array takes the last advance, and an empty array gives 0.
                int advance = this._advances.Length == 0 ? 0 : this._advances[Math.Min(glyph, this._advances.Length - 1)];
                // Truncating integer scale, e.g. an advance of 1233 at 2048 units per em gives
                // 1233*1000/2048 = 602.
                width = advance * 1000 / this._unitsPerEm;
                this._glyphWidths.Add(ch, width);
            }
            return width;
        }

        /// <summary>
        /// The character's name in the Adobe Glyph List's form for any Unicode value.
        /// </summary>
        public string AGLName(char ch)
        {
            // Always four hex digits, since a char is at most 0xFFFF, e.g. 'é' (0xE9) gives
            // "uni00E9".
            return "uni" + ((int)ch).ToString("X4");
        }

        /// <summary>
        /// Cuts the file down to the active glyphs: the outlines of the others are emptied, so glyph
        /// ids and the cmap stay. A regular subset keeps every table; the other keeps only the
        /// tables a PDF font file needs.
        /// </summary>
        public virtual void Subset(bool regular)
        {
            // Leaves Stream as it is.
            if (this._corrupted)
            {
                return;
            }
            Directory glyf = this._directories.Find("glyf"), loca = this._directories.Find("loca"), head = this._directories.Find("head");
            // Without these three tables nothing is cut, and Stream keeps the whole file.
            if (glyf == null || loca == null || head == null)
            {
                return;
            }
            // head offset 50 is indexToLocFormat, where nonzero means loca holds 32-bit offsets.
            bool longOffsets = ReadUInt16(this._data, head.Offset + 50) != 0;
            // loca has one entry more than there are glyphs, e.g. a short-format loca of 1002
            // bytes gives 501 entries and so 500 glyphs.
            int glyphs = (int)(loca.Length / (longOffsets ? 4 : 2)) - 1;
            // Gives a glyph's start relative to glyf. The short format stores half the offset,
            // hence the doubling.
            Func<int, int> offset = g => longOffsets ? (int)ReadUInt32(this._data, loca.Offset + g * 4) : ReadUInt16(this._data, loca.Offset + g * 2) * 2;

            // Glyph 0 and every part of a kept composite glyph are kept too.
            System.Collections.Generic.HashSet<int> keep = new System.Collections.Generic.HashSet<int> { 0 };
            // Glyph 0 is already in keep, but its components are queued only if 0 itself is in the
            // active set.
            Queue<int> pending = new Queue<int>(this._activeGlyphs.Items.Select(g => (int)g));
            while (pending.Count > 0)
            {
                int g = pending.Dequeue();
                // Skips ids past the glyph count and ids already kept. Glyph 0 is let through even
                // though keep already holds it, so its composite parts can be queued.
                if (g >= glyphs || !keep.Add(g) && g != 0)
                {
                    continue;
                }
                int start = glyf.Offset + offset(g), end = glyf.Offset + offset(g + 1);
                // A negative numberOfContours marks a composite, and its 10-byte header is
                // followed by the components. An empty glyph (start equal to end) is not parsed.
                if (end - start >= 10 && (short)ReadUInt16(this._data, start) < 0)
                {
                    // Each component is flags, glyph index, two arguments (words when bit 0x0001
                    // is set, else bytes), then a transform of 2, 4 or 8 bytes chosen by bit
                    // 0x0008, 0x0040 or 0x0080. E.g. flags 0x0021 move p by 8. Bit 0x0020 means
                    // another component follows.
                    int p = start + 10, flags;
                    do
                    {
                        flags = ReadUInt16(this._data, p);
                        // Queued ids pass the same check, so composites nested in composites are
                        // followed too.
                        pending.Enqueue(ReadUInt16(this._data, p + 2));
                        p += 4 + ((flags & 0x0001) != 0 ? 4 : 2) + ((flags & 0x0008) != 0 ? 2 : (flags & 0x0040) != 0 ? 4 : (flags & 0x0080) != 0 ? 8 : 0);
                    }
                    while ((flags & 0x0020) != 0);
                }
            }

            MemoryStream newGlyf = new MemoryStream();
            // The new loca always uses 4-byte entries, which is why head's indexToLocFormat is set
            // to 1 below.
            byte[] newLoca = new byte[(glyphs + 1) * 4];
            for (int g = 0; g < glyphs; g++)
            {
                // A dropped glyph gets the same offset as the next one, so it has an empty outline
                // while every glyph id keeps its place.
                WriteUInt32(newLoca, g * 4, (uint)newGlyf.Length);
                if (keep.Contains(g))
                {
                    int start = offset(g), length = offset(g + 1) - start;
                    // Kept outlines are padded to 4 bytes, e.g. a 37-byte glyph gets 3 zero bytes
                    // and the next one starts 40 bytes later.
                    newGlyf.Write(this._data, glyf.Offset + start, length);
                    while (newGlyf.Length % 4 != 0) newGlyf.WriteByte(0);
                }
            }
            // The extra final entry marks the end of glyf.
            WriteUInt32(newLoca, glyphs * 4, (uint)newGlyf.Length);

            Dictionary<string, byte[]> tables = new Dictionary<string, byte[]>();
            foreach (Directory directory in this._directories)
            {
                if (regular || PdfTables.Contains(directory.Tag))
                {
                    byte[] table = new byte[directory.Length];
                    // The copy stops at the end of the file and leaves the rest of the table zero.
                    Array.Copy(this._data, directory.Offset, table, 0, (int)Math.Min(directory.Length, this._data.Length - directory.Offset));
                    tables.Add(directory.Tag, table);
                }
            }
            tables["glyf"] = newGlyf.ToArray();
            tables["loca"] = newLoca;
            // Writes indexToLocFormat = 1 as a big-endian word, matching the long loca written
            // above.
            tables["head"][50] = 0;
            tables["head"][51] = 1;
            // _data is untouched, so a later Subset starts again from the whole file with the
            // active glyphs as they are then.
            this._stream = new MemoryStream(Assemble(tables), false);
        }

        // A font file of the tables, sorted by tag, with their checksums and the head's adjustment.
        private static byte[] Assemble(Dictionary<string, byte[]> tables)
        {
            // The table directory has to be sorted by tag for the binary-search fields below.
            string[] tags = tables.Keys.OrderBy(t => t, StringComparer.Ordinal).ToArray();
            int entrySelector = 0;
            while ((2 << entrySelector) <= tags.Length) entrySelector++;
            int searchRange = (1 << entrySelector) * 16;
            // A 12-byte header, 16 bytes per directory entry, and each table padded to 4 bytes.
            int size = 12 + tags.Length * 16 + tags.Sum(t => (tables[t].Length + 3) & ~3);
            byte[] file = new byte[size];
            // The sfnt version 1.0 used for TrueType outlines.
            WriteUInt32(file, 0, 0x00010000);
            WriteUInt16(file, 4, tags.Length);
            WriteUInt16(file, 6, searchRange);
            WriteUInt16(file, 8, entrySelector);
            WriteUInt16(file, 10, tags.Length * 16 - searchRange);
            int position = 12 + tags.Length * 16, headAt = -1;
            for (int i = 0; i < tags.Length; i++)
            {
                byte[] table = tables[tags[i]];
                if (tags[i] == "head")
                {
                    headAt = position;
                    // checkSumAdjustment must be zero while the head checksum and the file
                    // checksum are computed. This writes into the dictionary's own head array.
                    WriteUInt32(table, 8, 0);
                }
                System.Text.Encoding.ASCII.GetBytes(tags[i], 0, 4, file, 12 + i * 16);
                // The checksum is taken over the unpadded length, and Checksum pads the last word
                // with zeros itself.
                WriteUInt32(file, 12 + i * 16 + 4, Checksum(table, 0, table.Length));
                WriteUInt32(file, 12 + i * 16 + 8, (uint)position);
                WriteUInt32(file, 12 + i * 16 + 12, (uint)table.Length);
                Array.Copy(table, 0, file, position, table.Length);
                // The padding bytes stay zero because the file array is new.
                position += (table.Length + 3) & ~3;
            }
            if (headAt >= 0)
            {
                // Stores the format's fixed constant minus the whole-file sum, wrapping in uint,
                // so that the file then sums to that constant.
                WriteUInt32(file, headAt + 8, 0xB1B0AFBA - Checksum(file, 0, file.Length));
            }
            return file;
        }

        /// <summary>
        /// Adds big-endian 32-bit words with wrap-around, padding a last partial word with zeros,
        /// e.g. the bytes 00 01 02 give the word 0x00010200.
        /// </summary>
        private static uint Checksum(byte[] data, int offset, int length)
        {
            uint sum = 0;
            for (int i = 0; i < length; i += 4)
            {
                uint word = 0;
                for (int k = 0; k < 4; k++)
                {
                    word = (word << 8) | (i + k < length ? data[offset + i + k] : (byte)0);
                }
                sum += word;
            }
            return sum;
        }

        private void Read()
        {
            // numTables is at offset 4, and the 16-byte directory entries start at 12: tag,
            // checksum (not read), offset, length.
            int tables = ReadUInt16(this._data, 4);
            for (int i = 0; i < tables; i++)
            {
                int entry = 12 + i * 16;
                this._directories.Add(new Directory(System.Text.Encoding.ASCII.GetString(this._data, entry, 4),
                    (int)ReadUInt32(this._data, entry + 8), ReadUInt32(this._data, entry + 12)));
            }
            // Require throws for a missing or cut-off table, which the constructor turns into
            // Corrupted. OS/2 and post are optional.
            Directory head = this.Require("head"), hhea = this.Require("hhea"), hmtx = this.Require("hmtx"), maxp = this.Require("maxp");
            Directory os2 = this._directories.Find("OS/2"), post = this._directories.Find("post");

            this._unitsPerEm = ReadUInt16(this._data, head.Offset + 18);
            if (this._unitsPerEm == 0)
            {
                throw new InvalidDataException("The font's em has no units.");
            }
            // Truncates toward zero, e.g. at 2048 units an ascender of 1901 gives 928 and a
            // descender of -483 gives -235.
            Func<int, int> scale = v => v * 1000 / this._unitsPerEm;
            // hhea ascender, descender and line gap are signed words, hence the casts to short.
            int ascender = (short)ReadUInt16(this._data, hhea.Offset + 4), descender = (short)ReadUInt16(this._data, hhea.Offset + 6);
            int lineGap = (short)ReadUInt16(this._data, hhea.Offset + 8);
            this._ascent = scale(ascender);
            this._descent = scale(descender);
            // With the numbers above and no line gap, (1901+483)*1000/2048 = 1164.
            this._height = scale(ascender - descender + lineGap);

            // numberOfHMetrics comes from hhea offset 34, and numGlyphs from maxp offset 4.
            this._numberOfHMetrics = ReadUInt16(this._data, hhea.Offset + 34);
            int glyphs = ReadUInt16(this._data, maxp.Offset + 4);
            this._advances = new int[Math.Max(glyphs, this._numberOfHMetrics)];
            for (int g = 0; g < this._advances.Length; g++)
            {
                // hmtx holds 4-byte (advance, side bearing) pairs for the first numberOfHMetrics
                // glyphs, and the remaining glyphs repeat the last advance. With no metrics but
                // some glyphs, the index -1 throws and the font ends up Corrupted.
                this._advances[g] = g < this._numberOfHMetrics ? ReadUInt16(this._data, hmtx.Offset + g * 4)
                    : this._advances[this._numberOfHMetrics - 1];
            }

            this._descriptor.FontName = this._name = this.ReadName();
            this._descriptor.FontAscent = (int)this._ascent;
            this._descriptor.FontDescent = (int)this._descent;
            // OS/2 version 2 and later has sCapHeight at offset 88, which needs a table of at
            // least 90 bytes. Otherwise the ascent stands in.
            this._descriptor.FontCapHeight = os2 != null && ReadUInt16(this._data, os2.Offset) >= 2 && os2.Length >= 90
                ? scale((short)ReadUInt16(this._data, os2.Offset + 88)) : (int)this._ascent;
            // head xMin, yMin, xMax and yMax at offsets 36 to 42, passed as xMin, yMin and the two
            // spans.
            this._descriptor.FontBBox = new Graphics.Rectangle(scale((short)ReadUInt16(this._data, head.Offset + 36)), scale((short)ReadUInt16(this._data, head.Offset + 38)),
                scale((short)ReadUInt16(this._data, head.Offset + 40) - (short)ReadUInt16(this._data, head.Offset + 36)),
                scale((short)ReadUInt16(this._data, head.Offset + 42) - (short)ReadUInt16(this._data, head.Offset + 38)));
            // post's italicAngle is 16.16 fixed point, e.g. 0xFFF40000 gives -786432/65536 = -12.
            this._descriptor.FontItalicAngle = post != null ? (int)ReadUInt32(this._data, post.Offset + 4) / 65536f : 0;
            bool fixedPitch = post != null && ReadUInt32(this._data, post.Offset + 12) != 0;
            bool bold = (this._style & Graphics.FontStyle.Bold) != 0;
            // Fixed values by weight, not read from the file.
            this._descriptor.FontStemVertical = bold ? 120 : 80;
            // Must come before the flags, because it sets Symbolic. A regular proportional Unicode
            // font gets 32, and a bold italic one 32|64|262144 = 262240.
            this.ReadCmap();
            // Font flags (PDF 1.7, 9.8.2): FixedPitch 1, Symbolic 4, Nonsymbolic 32, Italic 64, ForceBold 2^18.
            this._descriptor.FontFlags = (fixedPitch ? 1UL : 0) | (this.Symbolic ? 4UL : 32UL)
                | ((this._style & Graphics.FontStyle.Italic) != 0 ? 64UL : 0) | (bold ? 1UL << 18 : 0);
        }

        private Directory Require(string tag)
        {
            Directory directory = this._directories.Find(tag);
            // Also rejects a table whose stated length runs past the end of the file.
            if (directory == null || directory.Offset + directory.Length > this._data.Length)
            {
                throw new InvalidDataException("The font has no whole " + tag + " table.");
            }
            return directory;
        }

        // The PostScript name (name id 6), else the full name (4); Windows names are UTF-16.
        private string ReadName()
        {
            Directory name = this._directories.Find("name");
            if (name == null)
            {
                return null;
            }
            // The table holds the record count at +2 and the start of its string storage at +4.
            // Its 12-byte records from +6 give platform, encoding, language, name id, length and
            // offset.
            int count = ReadUInt16(this._data, name.Offset + 2), strings = name.Offset + ReadUInt16(this._data, name.Offset + 4);
            string full = null;
            for (int i = 0; i < count; i++)
            {
                int record = name.Offset + 6 + i * 12;
                int platform = ReadUInt16(this._data, record), id = ReadUInt16(this._data, record + 6);
                int length = ReadUInt16(this._data, record + 8), at = strings + ReadUInt16(this._data, record + 10);
                // Only platform 3 (UTF-16BE) and platform 1 (read as ASCII) are used. Only string
                // bounds are checked; the record itself is not.
                if ((id != 6 && id != 4) || (platform != 3 && platform != 1) || at + length > this._data.Length)
                {
                    continue;
                }
                string value = platform == 3 ? System.Text.Encoding.BigEndianUnicode.GetString(this._data, at, length)
                    : System.Text.Encoding.ASCII.GetString(this._data, at, length);
                if (id == 6)
                {
                    // The first PostScript name wins at once. Otherwise the first full name found
                    // is returned.
                    return value;
                }
                full = full ?? value;
            }
            return full;
        }

        // The Unicode (or symbol) cmap of format 4 or 12.
        private void ReadCmap()
        {
            Directory cmap = this.Require("cmap");
            // The subtable count is at +2, and 8-byte encoding records start at +4.
            int count = ReadUInt16(this._data, cmap.Offset + 2), best = -1, bestRank = 0;
            for (int i = 0; i < count; i++)
            {
                int record = cmap.Offset + 4 + i * 8;
                int platform = ReadUInt16(this._data, record), encoding = ReadUInt16(this._data, record + 2);
                int at = cmap.Offset + (int)ReadUInt32(this._data, record + 4);
                int format = ReadUInt16(this._data, at);
                // Ranks (3,10) format 12 at 4, (3,1) format 4 at 3, platform 0 with format 4 or 12
                // at 2, and the symbol (3,0) format 4 at 1. Anything else ranks 0 and is never
                // chosen. On a tie the earlier subtable stays.
                int rank = platform == 3 && encoding == 10 && format == 12 ? 4 : platform == 3 && encoding == 1 && format == 4 ? 3
                    : platform == 0 && (format == 4 || format == 12) ? 2 : platform == 3 && encoding == 0 && format == 4 ? 1 : 0;
                if (rank > bestRank)
                {
                    best = at;
                    bestRank = rank;
                }
            }
            if (best < 0)
            {
                throw new InvalidDataException("The font has no Unicode character map.");
            }
            // Symbolic only when the symbol subtable is the best one on offer.
            this.Symbolic = bestRank == 1;
            if (ReadUInt16(this._data, best) == 12)
            {
                // Format 12 holds its group count at +12 and 12-byte groups from +16: first code,
                // last code, first glyph.
                uint groups = ReadUInt32(this._data, best + 12);
                for (int i = 0; i < groups; i++)
                {
                    int group = best + 16 + i * 12;
                    // Codes above 0xFFFF are dropped, and a group that starts above it yields
                    // nothing.
                    uint first = ReadUInt32(this._data, group), last = Math.Min(ReadUInt32(this._data, group + 4), 0xFFFF);
                    uint glyph = ReadUInt32(this._data, group + 8);
                    for (uint c = first; c <= last; c++)
                    {
                        // E.g. a group 0x41..0x43 starting at glyph 36 maps A, B and C to 36, 37
                        // and 38. Unlike format 4, zero glyphs are stored here.
                        this._cmap[(int)c] = (int)(glyph + c - first);
                    }
                }
                return;
            }
            // segCountX2 is at +6. endCode starts at +14, and a 2-byte pad separates it from
            // startCode, idDelta and idRangeOffset.
            int segments = ReadUInt16(this._data, best + 6) / 2;
            int ends = best + 14, starts = ends + segments * 2 + 2, deltas = starts + segments * 2, ranges = deltas + segments * 2;
            for (int s = 0; s < segments; s++)
            {
                int end = ReadUInt16(this._data, ends + s * 2), start = ReadUInt16(this._data, starts + s * 2);
                int delta = ReadUInt16(this._data, deltas + s * 2), range = ReadUInt16(this._data, ranges + s * 2);
                // Stops at 0xFFFF, the code of the closing segment.
                for (int c = start; c <= end && c != 0xFFFF; c++)
                {
                    // With no range offset, e.g. start 0x20 and delta 0xFFE3, 'A' gives
                    // (0x41+0xFFE3)&0xFFFF = 36. A nonzero idRangeOffset counts bytes from its own
                    // word into glyphIdArray.
                    int glyph = range == 0 ? (c + delta) & 0xFFFF
                        : ReadUInt16(this._data, ranges + s * 2 + range + (c - start) * 2);
                    // A zero read from glyphIdArray means no glyph, and the delta is added only to
                    // a real one.
                    if (range != 0 && glyph != 0)
                    {
                        glyph = (glyph + delta) & 0xFFFF;
                    }
                    if (glyph != 0)
                    {
                        this._cmap[c] = glyph;
                    }
                }
            }
        }

        /// <summary>
        /// The file data of the installed font that stands for a native font's family and style.
        /// </summary>
        public static MemoryStream GetData(System.Drawing.Font font)
        {
            if (font == null)
            {
                throw new ArgumentNullException("font");
            }
            // Only the family name and the Bold and Italic flags take part in the choice.
            string path = FindInstalled(font.Name, font.Bold, font.Italic);
            if (path == null)
            {
                throw new FileNotFoundException("No installed TrueType font stands for " + font.Name + ".");
            }
            // A new stream positioned at the start of the whole file.
            return new MemoryStream(File.ReadAllBytes(path));
        }

        /// <summary>
        /// The installed TrueType file for a family and style: the family's own file when installed
        /// (file names like DejaVuSerif-BoldItalic.ttf), else DejaVu Sans; a style the family lacks
        /// falls back to the family's regular file. Null when no font is installed.
        /// </summary>
        internal static string FindInstalled(string family, bool bold, bool italic)
        {
            Dictionary<string, string> installed = Installed();
            // Keeps only letters and digits, lower-cased, e.g. "DejaVu Serif" becomes
            // "dejavuserif" to match DejaVuSerif.ttf. A family without a regular file installed
            // falls back to DejaVu Sans.
            string name = new string((family ?? string.Empty).Where(char.IsLetterOrDigit).ToArray()).ToLowerInvariant();
            if (!installed.ContainsKey(name))
            {
                name = "dejavusans";
            }
            string[] suffixes = bold && italic ? new[] { "-bolditalic", "-boldoblique", "-bold", "" }
                : bold ? new[] { "-bold", "" }
                : italic ? new[] { "-italic", "-oblique", "" }
                : new[] { "" };
            // The first suffix with an installed file wins, ending with the regular file.
            foreach (string suffix in suffixes)
            {
                string path;
                if (installed.TryGetValue(name + suffix, out path))
                {
                    return path;
                }
            }
            return null;
        }

        private static Dictionary<string, string> Installed()
        {
            lock (_sync)
            {
                if (_installed == null)
                {
                    _installed = new Dictionary<string, string>();
                    // A missing folder leaves the cached dictionary empty, so FindInstalled
                    // returns null for every family from then on.
                    if (System.IO.Directory.Exists(FontsFolder))
                    {
                        foreach (string file in System.IO.Directory.GetFiles(FontsFolder, "*.ttf", SearchOption.AllDirectories))
                        {
                            string key = Path.GetFileNameWithoutExtension(file).ToLowerInvariant();
                            // When two files share a name, the first one GetFiles returns is kept.
                            if (!_installed.ContainsKey(key))
                            {
                                _installed.Add(key, file);
                            }
                        }
                    }
                }
                return _installed;
            }
        }

        private static Graphics.FontStyle ReadStyle(byte[] data)
        {
            // Shorter than the 12-byte offset table.
            if (data.Length < 12)
            {
                throw new InvalidDataException("The data is not a TrueType font.");
            }
            int tables = ReadUInt16(data, 4);
            int os2 = -1, head = -1;
            for (int i = 0; i < tables; i++)
            {
                int entry = 12 + i * 16;
                if (entry + 16 > data.Length)
                {
                    throw new InvalidDataException("The font's table directory is cut short.");
                }
                string tag = System.Text.Encoding.ASCII.GetString(data, entry, 4);
                int offset = (int)ReadUInt32(data, entry + 8);
                if (tag == "OS/2")
                {
                    os2 = offset;
                }
                else if (tag == "head")
                {
                    head = offset;
                }
            }

            Graphics.FontStyle style = Graphics.FontStyle.Regular;
            // fsSelection sits at offset 62, so 64 bytes of OS/2 are needed. When both tables
            // exist, OS/2 wins over head.
            if (os2 >= 0 && os2 + 64 <= data.Length)
            {
                // fsSelection: bit 0 italic, bit 5 bold.
                int selection = ReadUInt16(data, os2 + 62);
                if ((selection & 0x01) != 0) style |= Graphics.FontStyle.Italic;
                if ((selection & 0x20) != 0) style |= Graphics.FontStyle.Bold;
            }
            else if (head >= 0 && head + 46 <= data.Length)
            {
                // macStyle: bit 0 bold, bit 1 italic.
                int macStyle = ReadUInt16(data, head + 44);
                if ((macStyle & 0x01) != 0) style |= Graphics.FontStyle.Bold;
                if ((macStyle & 0x02) != 0) style |= Graphics.FontStyle.Italic;
            }
            else
            {
                throw new InvalidDataException("The font has neither an OS/2 nor a head table.");
            }
            return style;
        }

        private static int ReadUInt16(byte[] data, int offset)
        {
            // TrueType data is big-endian. The result is unsigned, so callers cast to short for
            // signed fields.
            return (data[offset] << 8) | data[offset + 1];
        }

        private static uint ReadUInt32(byte[] data, int offset)
        {
            return ((uint)data[offset] << 24) | ((uint)data[offset + 1] << 16) | ((uint)data[offset + 2] << 8) | data[offset + 3];
        }

        private static void WriteUInt16(byte[] data, int offset, int value)
        {
            data[offset] = (byte)(value >> 8);
            data[offset + 1] = (byte)value;
        }

        private static void WriteUInt32(byte[] data, int offset, uint value)
        {
            data[offset] = (byte)(value >> 24);
            data[offset + 1] = (byte)(value >> 16);
            data[offset + 2] = (byte)(value >> 8);
            data[offset + 3] = (byte)value;
        }
    }

    /// <summary>
    /// The font's values a PDF font descriptor carries, in thousandths of the em.
    /// </summary>
    public class Descriptor
    {
        public int FontAscent { get; set; }

        public int FontDescent { get; set; }

        public int FontCapHeight { get; set; }

        public string FontName { get; set; }

        public int FontStemVertical { get; set; }

        public ulong FontFlags { get; set; }

        public Graphics.Rectangle FontBBox { get; set; }

        public float FontItalicAngle { get; set; }
    }

    /// <summary>
    /// An entry of the font's table directory.
    /// </summary>
    public class Directory
    {
        /// <summary>
        /// Offset counts from the start of the file, and Length is the unpadded size in bytes.
        /// </summary>
        public Directory(string tag, int offset, uint length)
        {
            this.Tag = tag;
            this.Offset = offset;
            this.Length = length;
        }

        public string Tag { get; private set; }

        public int Offset { get; private set; }

        public uint Length { get; private set; }
    }

    public class DirectoryCollection : List<Directory>
    {
        public Directory Find(string tag)
        {
            // Exact tag comparison, trailing space included as in "cvt ". Returns null when the
            // tag is absent and the first entry when a tag repeats.
            return this.FirstOrDefault(d => d.Tag == tag);
        }
    }
}

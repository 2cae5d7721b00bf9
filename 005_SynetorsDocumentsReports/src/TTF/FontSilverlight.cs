/*
 * Supplies TrueType font metrics from a serialized record rather than a parsed font file.
 * FromNameAndStyle resolves a family name and a bold/italic style to a resource and deserializes
 * it into a FontSilverlight. It records the family name on the result, and loads the "Lucida Sans"
 * resource if the chosen one is missing. Glyph widths are not read from that record: each
 * character is measured on demand through FontMeasure and cached. WriteDataTo and SetDataFrom
 * share one field order, so a change to either must be mirrored in the other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Synetors.Documents.Reports.Utils;
using System.Windows.Resources;
using System.IO;
using Synetors.Documents.Reports.Graphics;

namespace Synetors.Documents.Reports.TTF
{
    class FontSilverlight : Synetors.Documents.Reports.TTF.Font, ICustomBinarySerializable
    {
        private string _nameNormal;
        private string _nameBold;
        private string _nameItalic;
        private string _nameItalicBold;
        private string _nameFontFamily;

        /// <summary>
        /// Once SetDataFrom has set _name to null, the name follows Style: Bold with Italic gives
        /// the italic-bold name, Bold alone the bold name, Italic alone the italic name, and
        /// anything else the normal name.
        /// </summary>
        public override string Name
        {
            get
            {
                if (_name == null)
                {
                    if (this.Style == (Graphics.FontStyle.Bold | Graphics.FontStyle.Italic))
                        return _nameItalicBold;
                    else if (this.Style == Graphics.FontStyle.Bold)
                        return _nameBold;
                    else if (this.Style == Graphics.FontStyle.Italic)
                        return _nameItalic;
                    else
                        return _nameNormal;
                }
                else
                    return _name;
            }
        }

        /// <summary>
        /// FromNameAndStyle sets this after deserializing, and MeassureChar builds its measuring
        /// font family from it. WriteDataTo does not write it, so a font read back through
        /// SetDataFrom alone has none until it is assigned.
        /// </summary>
        public string NameFontFamily
        {
            get { return _nameFontFamily; }
            set { _nameFontFamily = value; }
        }
        
        public string NameNormal
        {
            get { return _nameNormal; }
            set { _nameNormal = value; }
        }
        public string NameBold
        {
            get { return _nameBold; }
            set { _nameBold = value; }
        }
        public string NameItalic
        {
            get { return _nameItalic; }
            set { _nameItalic = value; }
        }
        public string NameItalicBold
        {
            get { return _nameItalicBold; }
            set { _nameItalicBold = value; }
        }


        public override Stream Stream
        {
            get { return _stream; }
        }

        public override void Subset(bool regular)
        {
        }


        public FontSilverlight()
            : base()
        {
        }
        public FontSilverlight(MemoryStream ms)
            : base(ms)
        {
        }


        /// <summary>
        /// A font carrying its own data is parsed by the base Font from that stream, so the result
        /// is then a plain Font, not a FontSilverlight. A font without data is looked up by name
        /// and style.
        /// </summary>
        public static Synetors.Documents.Reports.TTF.Font Create(Synetors.Documents.Reports.Graphics.Font fnt)
        {
            if (fnt.Data != null)
                return new Synetors.Documents.Reports.TTF.Font(fnt.ToStream());
            
               return FromNameAndStyle(fnt.Name, fnt.Style);
        }

        public static Synetors.Documents.Reports.TTF.Font FromNameAndStyle(string name, Graphics.FontStyle style)
        {
            // figure out which font in the font family we need, related with the style
            System.Fonts.FontFamily ff = System.Fonts.FontData.FontFamilies == null ? null : System.Fonts.FontData.FontFamilies.FirstOrDefault(family => family.Name.Equals(name));
            string fontResource = name;
            // Only the Bold and Italic bits take part in choosing a mapping; other style flags are
            // dropped.
            Graphics.FontStyle filteredStyle = style & (Graphics.FontStyle.Bold | Graphics.FontStyle.Italic);
            if (ff != null)
            {
                // Picks the first mapping whose style has every requested bit. For a regular
                // request the mask is zero, so the test holds for any mapping and the first one is
                // taken. For Bold over mappings Regular, Bold and BoldItalic, the Bold mapping is
                // chosen.
                System.Fonts.FontMapping ffm = ff.FontMappings.FirstOrDefault(fm => (fm.Style & filteredStyle) == filteredStyle);
                if (ffm != null)
                {
                    // The mapping's file names the resource, and its mapping name replaces the
                    // requested name. With no family or no mapping, the requested name itself is
                    // the resource key.
                    fontResource = ffm.FileName;
                    name = ffm.MappingName;
                }
            }
            StreamResourceInfo info = Utilities.FromNameInternal(fontResource);
            CustomBinarySerializer serializer = new CustomBinarySerializer();
            // FontSilverlight is registered under id 1 before either Deserialize call below, and
            // both of those calls cast their result to FontSilverlight.
            serializer.Register(1, typeof(FontSilverlight));
            if (info != null)
            {
                FontSilverlight fnt = (FontSilverlight)serializer.Deserialize(info.Stream);
                fnt.NameFontFamily = name;
                return fnt;
            }
            // This fallback applies when no resource exists for the chosen name: the "Lucida Sans"
            // resource is loaded, or null is returned if that is absent too, so callers must
            // handle a null font.
            info = Utilities.FromNameInternal("Lucida Sans");
            if (info == null)
                return null;
            FontSilverlight fntDefault = (FontSilverlight)serializer.Deserialize(info.Stream);
            // The fallback metrics keep the requested or mapped family name, so MeassureChar still
            // measures with that family.
            fntDefault.NameFontFamily = name;
            return fntDefault;
        }


        #region Writer/Reader
        /// <summary>
        /// Writes the record that SetDataFrom reads, in the same order and with the same types: the
        /// floating metrics as doubles, then the four style names, then the descriptor values. A
        /// missing style name is written as the descriptor's FontName, because BinaryWriter cannot
        /// write a null string.
        /// </summary>
        public void WriteDataTo(System.IO.BinaryWriter _Writer)
        {
            _Writer.Write((Int32)_style);
            _Writer.Write((double)this.Ascent);
            _Writer.Write((double)this.Descent);
            _Writer.Write((double)this.Height);
            _Writer.Write(_nameNormal ?? this.Descriptor.FontName);
            _Writer.Write(_nameBold ?? this.Descriptor.FontName);
            _Writer.Write(_nameItalic ?? this.Descriptor.FontName);
            _Writer.Write(_nameItalicBold ?? this.Descriptor.FontName);
            _Writer.Write(this.Descriptor.FontAscent);
            _Writer.Write(this.Descriptor.FontDescent);
            _Writer.Write(this.Descriptor.FontCapHeight);
            _Writer.Write(this.Descriptor.FontName);
            _Writer.Write(this.Descriptor.FontStemVertical);
            _Writer.Write(this.Descriptor.FontFlags);
            _Writer.Write((double)this.Descriptor.FontBBox.Height);
            _Writer.Write((double)this.Descriptor.FontBBox.Width);
            _Writer.Write((double)this.Descriptor.FontBBox.X);
            _Writer.Write((double)this.Descriptor.FontBBox.Y);
            _Writer.Write(this.Symbolic);
            _Writer.Write((double)this.Descriptor.FontItalicAngle);
        }

        public void SetDataFrom(System.IO.BinaryReader _Reader)
        {
            // New caches and an empty directory collection replace any earlier state, so glyph
            // widths and ids are dropped and measured again.
            _glyphWidths = new Dictionary<char, int>(0x100);
            _descriptor = new Descriptor();
            _glyphIds = new Dictionary<char, ushort>(0x100);
            _activeGlyphs = new Utils.HashSet<ushort>(0x100);
            _directories = new DirectoryCollection();
            _style = (FontStyle)_Reader.ReadInt32();
            _ascent = (float)_Reader.ReadDouble();
            _descent = (float)_Reader.ReadDouble();
            _height = (float)_Reader.ReadDouble();
            // Clearing _name makes the Name getter choose among the four style names read next.
            _name = null;
            _nameNormal = _Reader.ReadString();
            _nameBold = _Reader.ReadString();
            _nameItalic = _Reader.ReadString();
            _nameItalicBold = _Reader.ReadString();
            // sets the name, face, style and path of the Font
            if (this.Descriptor == null)
                _descriptor = new Descriptor();
            _descriptor.FontAscent = _Reader.ReadInt32();
            _descriptor.FontDescent = _Reader.ReadInt32();
            _descriptor.FontCapHeight = _Reader.ReadInt32();
            _descriptor.FontName = _Reader.ReadString();
            _descriptor.FontStemVertical = _Reader.ReadInt32();
            _descriptor.FontFlags = _Reader.ReadUInt64();
            if (_descriptor.FontBBox == null)
                _descriptor.FontBBox = new Rectangle();
            _descriptor.FontBBox.Height = (float)_Reader.ReadDouble();
            _descriptor.FontBBox.Width = (float)_Reader.ReadDouble();
            _descriptor.FontBBox.X = (float)_Reader.ReadDouble();
            _descriptor.FontBBox.Y = (float)_Reader.ReadDouble();
            Symbolic = _Reader.ReadBoolean();
            _descriptor.FontItalicAngle = (float)_Reader.ReadDouble();
        }
        #endregion
        /// <summary>
        /// Measures one character at size 12, with weight and style taken from the Bold and Italic
        /// bits of _style. The width is then scaled by 83.21875833 and truncated: for example, a
        /// measured width of 7.0 gives 582.53, returned as 582.
        /// </summary>
        public int MeassureChar(char c)
        {
            double measure;

           FontStyle filteredStyle = _style & (Graphics.FontStyle.Bold | Graphics.FontStyle.Italic);

           if (filteredStyle == (Graphics.FontStyle.Bold | Graphics.FontStyle.Italic)) {
				   measure = Utils.FontMeasure.SizeInPixels(c.ToString(), new System.Windows.Media.FontFamily(this.NameFontFamily), 12, System.Windows.FontWeights.Bold, System.Windows.FontStyles.Italic);
           }
           else if (filteredStyle == Graphics.FontStyle.Italic) {
				   measure = Utils.FontMeasure.SizeInPixels(c.ToString(), new System.Windows.Media.FontFamily(this.NameFontFamily), 12, System.Windows.FontWeights.Normal, System.Windows.FontStyles.Italic);
           }
           else if (filteredStyle == Graphics.FontStyle.Bold) {
				   measure = Utils.FontMeasure.SizeInPixels(c.ToString(), new System.Windows.Media.FontFamily(this.NameFontFamily), 12, System.Windows.FontWeights.Bold, System.Windows.FontStyles.Normal);
           }
           else {
				   measure = Utils.FontMeasure.SizeInPixels(c.ToString(), new System.Windows.Media.FontFamily(this.NameFontFamily), 12, System.Windows.FontWeights.Normal, System.Windows.FontStyles.Normal);
           }

            return (int)(measure * 83.21875833);
        }

        /// <summary>
        /// Each character is measured once and then served from _glyphWidths, which SetDataFrom
        /// resets.
        /// </summary>
        public override int GlyphWidth(char ch)
        {
            if (_glyphWidths.ContainsKey(ch))
                return _glyphWidths[ch];

            int val = MeassureChar(ch);
            _glyphWidths.Add(ch, val);
            return val;
        }
    }
}

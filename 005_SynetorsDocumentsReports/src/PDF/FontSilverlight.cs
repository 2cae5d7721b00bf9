/*
 * Builds a PDF font from a font looked up by name and style rather than read from a stream, and
 * declares plain records for font families and their per-style mappings. The subclass keeps the
 * base class's character encoding and resource naming, but redoes all constructor setup itself and
 * makes font embedding a no-op.
 */
using System;
namespace Synetors.Documents.Reports.PDF
{
    using Synetors.Documents.Reports.Graphics;
    using Synetors.Documents.Reports.TTF;
    using System.Fonts;
    internal class FontSilverlight : Font
    {
        /// <summary>
        /// Embed font data.
        /// </summary>
        public override void EmbedData() { }
        /// <summary>
        /// The base constructor gets a null stream, and every field it set is assigned again here
        /// from the name-and-style lookup.
        /// </summary>
        public FontSilverlight(int index, string name, FontStyle style)
            : base(index, null)
        {
            // Embedding is off, which matches EmbedData writing nothing for this class.
            this._embed = false;

            _index = index;
            _style = style;
            _internalStyle = style;
            _references = new FontReferenceCollection();
            _referenceIndex = -1;

            _ttFont = Synetors.Documents.Reports.TTF.FontSilverlight.FromNameAndStyle(name, style);

            // generate a unique internal name when the one from the OpenType table is not a valid name
            if (_ttFont.Name != null)
                _internalName = _ttFont.Name;
            else
                _internalName = "PDF_" + _index.ToString();

            // On a corrupted font the metrics and descriptor are not filled from it, and base
            // CharCode returns 0 for every character.
            if (_ttFont.Corrupted)
                return;

            _ascent = _ttFont.Ascent;
            _descent = _ttFont.Descent;
            _height = _ttFont.Height;
            _symbolic = _ttFont.Symbolic;
            // _internalStyle takes the style the font reports, while _style keeps the requested
            // one.
            _internalStyle = _ttFont.Style;

            _fontDescriptor = new FontDescriptor();
            _fontDescriptor.FontName = _internalName;
            // Without a descriptor from the font, only FontName is set and the other descriptor
            // values keep their defaults.
            if (_ttFont.Descriptor != null)
            {
                _fontDescriptor.FontAscent = _ttFont.Descriptor.FontAscent;
                _fontDescriptor.FontDescent = _ttFont.Descriptor.FontDescent;
                _fontDescriptor.FontCapHeight = _ttFont.Descriptor.FontCapHeight;
                _fontDescriptor.FontStemVertical = _ttFont.Descriptor.FontStemVertical;
                _fontDescriptor.FontBBox = _ttFont.Descriptor.FontBBox;
                _fontDescriptor.FontItalicAngle = _ttFont.Descriptor.FontItalicAngle;
                _fontDescriptor.FontFlags = _ttFont.Descriptor.FontFlags;
            }
        }
    }
}

namespace System.Fonts
{
    using Synetors.Documents.Reports.Graphics;
    /// <summary>
    /// Pairs a family name with its mappings, each tying a FontStyle to a mapping name and a file
    /// name.
    /// </summary>
    internal class FontFamily
    {
        internal String Name { get; set; }
        internal FontMapping[] FontMappings { get; set; }
    }
    internal class FontMapping
    {
        internal FontStyle Style { get; set; }
        internal String MappingName { get; set; }
        internal String FileName { get; set; }
    }
}

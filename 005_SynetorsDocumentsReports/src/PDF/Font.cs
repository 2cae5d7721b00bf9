using System;
using System.IO;
using Synetors.Documents.Reports;
using Synetors.Documents.Reports.Graphics;
using Synetors.Documents.Reports.PDF;
using Synetors.Documents.Reports.PDF.Atoms;
using Synetors.Documents.Reports.TTF;

namespace Synetors.Documents.Reports.PDF
{
  #region Font
  /// <summary>
  /// PDF font resource wrapping a TrueType font; one instance can span several font references,
  /// each holding an encoding of up to 256 character codes.
  /// </summary>
  class Font : Object
	{
		#region Data
		protected TTF.Font			_ttFont;
		protected FontDescriptor	_fontDescriptor;

		protected string			_name;				// we need web safe fonts,
		protected string			_internalName;		// so we have to internally use other names
		protected float				_size;
		protected float				_ascent;
		protected float				_descent;
		protected float				_height;
		protected FontStyle			_style;
		protected FontStyle			_internalStyle;

		protected int				_index;
		protected FontReferenceCollection _references;
		protected int				_referenceIndex;

		protected bool				_symbolic;
		protected bool				_embed;
		protected bool				_subset;
		#endregion
		
		#region Constructor
    /// <summary>
    /// Create a new font.
    /// </summary>
    /// <param name="index">Reference number of an instance of the object</param>
    /// <param name="stream">The font internal stream</param>
    public Font(int index, System.IO.Stream stream)
		{
			_index		  = index;
			_style		  = FontStyle.Regular;
			_internalStyle = FontStyle.Regular;
			_references	  = new FontReferenceCollection();
			_referenceIndex = -1;

			_ttFont = new TTF.Font(stream);

      // generate a unique internal name when the one from the OpenType table is not a valid name
      if (_ttFont.Name != null)
        _internalName = _ttFont.Name;
      else
        _internalName = "PDF_" + _index.ToString();

      // A corrupted font keeps only its name; metrics stay zero, the descriptor stays null, and
      // CharCode and EmbedData return early.
      if (_ttFont.Corrupted)
        return;

			_ascent		 = _ttFont.Ascent;
			_descent	 = _ttFont.Descent;
			_height		 = _ttFont.Height;
			_symbolic	 = _ttFont.Symbolic;
			_internalStyle = _ttFont.Style;

			_fontDescriptor = new FontDescriptor();
			_fontDescriptor.FontName		 = _internalName;
			_fontDescriptor.FontAscent		 = _ttFont.Descriptor.FontAscent;
			_fontDescriptor.FontDescent		 = _ttFont.Descriptor.FontDescent;
			_fontDescriptor.FontCapHeight	 = _ttFont.Descriptor.FontCapHeight;
			_fontDescriptor.FontStemVertical = _ttFont.Descriptor.FontStemVertical;
			_fontDescriptor.FontBBox		 = _ttFont.Descriptor.FontBBox;
			_fontDescriptor.FontItalicAngle	 = _ttFont.Descriptor.FontItalicAngle;
			_fontDescriptor.FontFlags		 = _ttFont.Descriptor.FontFlags;
		}
		#endregion
		
		#region Properties
		/// <summary>
		/// Gets the vertical distance (in points) of the topmost (usually) glyph.
		/// </summary>
		public float Ascent
		{
			get { return _ascent; }
		}

		public float Descent
		{
			get { return _descent; }
		}

		/// <summary>
		/// Gets or sets whether to embed font.
		/// </summary>
    /// <remarks>Set this value before writing document.</remarks>
		public bool Embed
		{
			set { _embed = value; }
			get { return _embed; }
		}

		public float Height
		{
			get { return _height; }
		}

		public string InternalName
		{
			get { return _internalName; }
		}

		public FontStyle InternalStyle
		{
			get { return _internalStyle; }
		}

		/// <summary>
		/// Gets or sets the name of the font.
		/// </summary>
		public string Name
		{
			set { _name = value; }
			get { return _name; }
		}
	
		public int ReferenceIndex
		{
			get { return _referenceIndex; }
		}

		public FontReferenceCollection References
		{
			get { return _references; }
		}

		/// <summary>
		/// Gets or sets the font size.
		/// </summary>
    /// <remarks>It is supposed that the font size is expressed in typographical point units.</remarks>
		public float Size
		{
			set { _size = value; }
			get { return _size; }
		}
		
		/// <summary>
		/// Gets or sets the font style.
		/// </summary>
		public FontStyle Style
		{
			set { _style = value; }
			get { return _style; }
		}

		/// <summary>
		/// When true the Font will be embedded subseted.
		/// NOTE: this property is meaningful only if Embed is true.
		/// </summary>
		public bool Subset
		{
			set { _subset = value; }
			get { return _subset; }
		}

		public bool Symbolic
		{
			get { return _symbolic; }
		}
		#endregion

		#region Methods
    /// <summary>
    /// Translate a character to it PDF character code.
    /// </summary>
    /// <param name="ch">UNICODE character</param>
    /// <returns>PDF character code</returns>
    public int CharCode(char ch)
		{
			if (_ttFont.Corrupted)
				return 0;

			// Every requested glyph is recorded as active so that subsetting in EmbedData keeps
			// it.
			_ttFont.ActiveGlyphs.Add(_ttFont.GlyphId(ch));

			FontReference	fontReference;
			Encoding		encoding;
			Widths			widths;
			UnicodeMap		unicodeMap;
			int				numReferences	  = _references.Count;

			// Symbolic fonts use one reference in identity mode: code equals the character value,
			// so codes 0 to 255 get widths and Unicode entries up front.
			if (_symbolic)
			{
				// symbolic fonts are in general small, so its faster handle special
				// case separately to avoid searching in other references
				if (numReferences == 0)
				{
					// _referenceIndex is -1 here, so the first reference is numbered 1.
					fontReference = new FontReference(_referenceIndex + 1);
					fontReference.Font = this;
					fontReference.FontDescriptor = _fontDescriptor;

					widths = new Widths(true);
					for (int i = 0; i < 256; ++i)
						widths.Add(GlyphWidth((char)i));
					fontReference.Widths = widths;

					// for symbolic fonts identity mode is used
					unicodeMap = new UnicodeMap(fontReference);
					for (int i = 0; i < 256; ++i)
						unicodeMap.Add((char)i, i);
					fontReference.UnicodeMap = unicodeMap;

					_references.Add(fontReference);

					// The descriptor is added to the document once, together with the first
					// reference of the font.
					_document.Add(_fontDescriptor);
					_document.Add(fontReference);
					_document.Add(widths);
					_document.Add(unicodeMap);
				}

				// A symbolic font returns the character value unchecked, so a character above 255,
				// such as 0x2022, yields 8226, which falls outside the 256 mapped codes.
				return (int)ch;
			}
			else
			{
				int	charCode;

				// not symbolic also can be identity mode
				// search in existing references
				for (int i = 0; i < numReferences; ++i)
				{
					fontReference = _references[i];
					encoding	  = fontReference.Encoding;
					charCode	  = encoding.GetCharCode(ch);

					if (charCode >= 0)
					{
						// Records which reference the code belongs to, so that ResourceName
						// selects the matching font resource.
						_referenceIndex = i;
						return charCode;
					}
				}

				// try to add new character to last used encoding
				// so save encodings and corresponding data we should
				// create a new reference and start encoding
				if (numReferences > 0)
				{
					fontReference = _references[numReferences-1];
					encoding	  = fontReference.Encoding;

					if (!encoding.IsFull)
					{
						// The code, the Unicode entry and the width are added in the same order,
						// so the widths list stays aligned with the code order.
						charCode = encoding.Add(ch, _ttFont.AGLName(ch));
						fontReference.UnicodeMap.Add(ch, charCode);
						fontReference.Widths.Add(GlyphWidth(ch));
						_referenceIndex = numReferences-1;
						return charCode;
					}
				}
				else
					_document.Add(_fontDescriptor);

				// The new reference goes at the end; with two full references it gets index 2 and
				// number 3.
				_referenceIndex = numReferences;

				// font is in use so we save previous encoding so
				// we can generate 'pointer' correctly
				fontReference = new FontReference(_referenceIndex + 1);
				fontReference.Font = this;
				fontReference.FontDescriptor = _fontDescriptor;

				encoding	  = new Encoding();
				charCode	  = encoding.Add(ch, _ttFont.AGLName(ch));
				fontReference.Encoding = encoding;

				widths = new Widths(false);
				widths.Add(GlyphWidth(ch));
				fontReference.Widths = widths;

				unicodeMap = new UnicodeMap(fontReference);
				unicodeMap.Add(ch, charCode);
				fontReference.UnicodeMap = unicodeMap;

				_references.Add(fontReference);

				_document.Add(fontReference);
				_document.Add(encoding);
				_document.Add(widths);
				_document.Add(unicodeMap);

				return charCode;
			}
		}

		/// <summary>
		/// Embed font data.
		/// </summary>
		public virtual void EmbedData()
		{
			if (_ttFont.Corrupted)
				return;

			// Subsetting has to happen before the stream is copied, so the embedded data holds
			// only the active glyphs.
			if (_subset)
				_ttFont.Subset(false);

			Stream stream = new Stream();
			_fontDescriptor.FontFile2 = stream;

			Writer	writer = new Writer(stream.Content);
			// The font stream is rewound, because reading metrics or subsetting may have left it
			// at its end.
			_ttFont.Stream.Position = 0;

			if (_ttFont.Stream is System.IO.MemoryStream)
				writer.WriteUnchecked((_ttFont.Stream as System.IO.MemoryStream).ToArray());
			else
				writer.WriteUnchecked(_ttFont.Stream);

			// Length1 is the unpadded length of the font program and is stored as a separate
			// indirect object referenced from the stream dictionary.
			PDF.Object tmpLength = new Synetors.Documents.Reports.PDF.Object(new Integer((int)_ttFont.Stream.Length));
			_document.Add(tmpLength);
			stream.Dictionary.Add(new Name("Length1"), new Reference(tmpLength));
			_document.Add(stream);
		}

    /// <summary>
    /// Calculates the width of a specified character based on the current font
    /// </summary>
    /// <param name="ch">The character whose width is to be calculated</param>
    /// <returns>The width of the character.</returns>
    public int GlyphWidth(char ch)
    {
      return _ttFont.GlyphWidth(ch);
    }

    /// <summary>
    /// Returns the current resource name for \g operator
    /// </summary>
    /// <returns>The \g escape code</returns>
    public string ResourceName()
    {
      return this.ResourceName(_referenceIndex);
    }

    /// <summary>
    /// Returns the resource name for \g operator
    /// </summary>
    /// <param name="index">The index of the font resource</param>
    /// <returns>The \g escape code</returns>
    public string ResourceName(int index)
    {
      // Index 0, and -1 before any character is coded, map to the plain "F" plus the font number;
      // later references add their own suffix.
      if (index > 0)
        return "F" + _index.ToString() + _references[index].ResourceName();
      else
        return "F" + _index.ToString();
    }
		#endregion
	}
  #endregion
}

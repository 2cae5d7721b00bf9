using System;
using System.IO;
using System.Security;
using System.Security.Permissions;

using Synetors.Documents.Reports.TTF;
using Synetors.Documents.Reports.Utils;
using Drawing = System.Drawing;
using System.Drawing.Text;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Synetors.Documents.Reports.Graphics
{
    //  *****************************************************************

    #region Font Class

    /// <summary>
    /// Defines a format for text, including font face, size, and style attributes.
    /// </summary>
    /// <remarks>
    /// <para class="body">
    /// Note that once the font is created and used it cannot be changed unless it is a clone.
    /// </para>
    /// </remarks>
    public class Font : SealableBase
    {
        #region Member Variables


        private String _name;
        private Single _size;
        private FontStyle _style;
        private Byte[] _data;
        private FontPreferences _preferences;


        //This are cached results of ToNative() that should never be null after first call to ToNative
        //It acts as cache but remain null if code is executed in low trust environment such as Silverlight
        private PrivateFontCollection _pfc;
        private IntPtr _pfcMemory;
        /// <summary>
        /// Held weakly so a cached native font can be collected; ToNativeUnsafe rebuilds it
        /// whenever the target is gone or the field was reset to null.
        /// </summary>
        private WeakReference _nativeFont;

        #endregion// Member Variables


        #region Constructor
        /// <summary> 
        /// Creates a new instance of the <see cref="Font"/> using <see cref="FontStyle.Regular"/>
        /// </summary>
        /// <param name="name">
        /// Requested font name. If not found font substitution rules in <see cref="ToNative"/> will be applied.
        /// </param>
        /// <param name="size">
        /// Requested font size in points
        /// </param>
        public Font(String name, Single size) :
            // Default to regular style
            this(name, size, FontStyle.Regular)
        {
        }

        /// <summary>
        /// Creates a new instance of the <see cref="Font"/>
        /// </summary>
        /// <param name="name">
        /// Requested font name. If not found font substitution rules in <see cref="ToNative"/> will be applied.
        /// </param>
        /// <param name="size">
        /// Requested font size in points
        /// </param>
        /// <param name="style">
        /// Requested font style
        /// </param>
        public Font(String name, Single size, FontStyle style)
        {

            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            // Zero and negative sizes are rejected; the message gives the accepted range, open at
            // zero.
            if (size <= 0)
            {
                throw new ArgumentOutOfRangeException("size", "(0.0, ...]");
            }
            this._name = name;
            this._size = size;
            this._style = style;

            // Every Font owns its own preferences object, so Seal can seal it and
            // VerifyMembersSealed can rely on it being present.
            this._preferences = new FontPreferences();

        }

        /// <summary>
        /// Creates a new instance of the <see cref="Font"/> with embedded font using <see cref="FontStyle.Regular"/>
        /// </summary>
        /// <param name="name">
        /// Font name
        /// </param>
        /// <param name="size">
        /// Font size in points
        /// </param>
        /// <param name="source">
        /// Location of the font file which matches a font specified by name. 
        /// The location may be a local path or a http(s) protocol location.
        /// See <see cref="FontPreferences.Location"/>
        /// </param>
        public Font(String name, Single size, String source) :
            this(name, size, FontStyle.Regular, source)
        {
        }

        /// <summary>
        /// Creates a new instance of the <see cref="Font"/> with embedded font.
        /// </summary>
        /// <param name="name">
        /// Font name.
        /// </param>
        /// <param name="size">
        /// Font size in points.
        /// </param>
        /// <param name="style">
        /// Font style.
        /// </param>
        /// <param name="source">
        /// Location of the font file which matches a font specified by name. 
        /// The location may be a local path or a http(s) protocol location.
        /// See <see cref="FontPreferences.Location"/>
        /// </param>
        public Font(String name, Single size, FontStyle style, String source) :
            this(name, size, style)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            // Load font from http(s) or local path
            if (source.StartsWith("http://") || source.StartsWith("https://"))
            {
                CachingWebClient wc = new CachingWebClient();
                this._data = wc.DownloadData(source);
            }
            else
            {
                FileStream fs = new FileStream(source, FileMode.Open, FileAccess.Read, FileShare.Read);
                // The file length is cast to Int32 and read with a single Read call, whose
                // returned count is not checked.
                Int32 length = (Int32)fs.Length;
                _data = new Byte[length];
                fs.Read(_data, 0, length);
                fs.Close();
            }

            // Location is recorded only for path or web sources; the stream and byte overloads
            // leave it null.
            _preferences.Location = source;
            _preferences.Embed = true;
            _preferences.Subset = true;

        }

        /// <summary>
        /// Creates a new instance of the <see cref="Font"/> with embedded font using <see cref="FontStyle.Regular"/>
        /// </summary>
        /// <param name="name">
        /// Font name
        /// </param>
        /// <param name="size">
        /// Font size in points
        /// </param>
        /// <param name="stream">
        /// Stream with full font data
        /// </param>
        public Font(String name, Single size, Stream stream) :
            this(name, size, FontStyle.Regular, stream)
        {
        }

        /// <summary>
        /// Creates a new instance of the <see cref="Font"/> with embedded font
        /// </summary>
        /// <param name="name">
        /// Font name
        /// </param>
        /// <param name="size">
        /// Font size in points
        /// </param>
        /// <param name="style">
        /// Font style
        /// </param>
        /// <param name="stream">
        /// Stream with full font data
        /// </param>
        public Font(String name, Single size, FontStyle style, Stream stream) :
            this(name, size, style)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }
            // The stream must support Length and seeking, because it is rewound to position zero
            // and read in full from the start regardless of its current position.
            Int32 length = (Int32)stream.Length;
            _data = new Byte[length];
            stream.Position = 0;
            stream.Read(_data, 0, length);

            _preferences.Embed = true;
            _preferences.Subset = true;
        }

        /// <summary>
        /// Creates a new instance of the <see cref="Font"/> with embedded font using <see cref="FontStyle.Regular"/>
        /// </summary>
        /// <param name="name">
        /// Font name
        /// </param>
        /// <param name="size">
        /// Font size in points
        /// </param>
        /// <param name="data">
        /// Font data
        /// </param>
        public Font(String name, Single size, Byte[] data) :
            this(name, size, FontStyle.Regular, data)
        {
        }

        /// <summary>
        /// Creates a new instance of the <see cref="Font"/> with embedded font
        /// </summary>
        /// <param name="name">
        /// Font name
        /// </param>
        /// <param name="size">
        /// Font size in points
        /// </param>
        /// <param name="style">
        /// Font style
        /// </param>
        /// <param name="data">
        /// Font data
        /// </param>
        public Font(String name, Single size, FontStyle style, Byte[] data) :
            this(name, size, style)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            // The array is stored by reference, so later changes to it by the caller change this
            // font's data; Resize passes the same array on to the new font.
            this._data = data;

            _preferences.Embed = true;
            _preferences.Subset = true;
        }

        /// <summary>
        /// Creates a new instance of the <see cref="Font"/> from .NET Font object
        /// </summary>
        /// <param name="font">
        /// .NET Font which will be used for the source of data
        /// </param>
        public Font(Drawing.Font font)
        {
            if (font == null)
            {
                throw new ArgumentNullException("font");
            }
            this._name = font.Name;
            this._size = font.Size;


            // Style is built up from Regular by OR-ing in the flags read from the native font.
            this._style = FontStyle.Regular;

            if ((font.Style & System.Drawing.FontStyle.Bold) == System.Drawing.FontStyle.Bold)
            {
                this._style |= FontStyle.Bold;
            }

            if ((font.Style & System.Drawing.FontStyle.Italic) == System.Drawing.FontStyle.Italic)
            {
                this._style |= FontStyle.Italic;
            }
            if ((font.Style & System.Drawing.FontStyle.Strikeout) == System.Drawing.FontStyle.Strikeout)
            {
                this._style |= FontStyle.Strikeout;

                // Clearing the cache here is harmless because a freshly constructed font has no
                // cached native font yet.
                this._nativeFont = null;
            }
            if ((font.Style & System.Drawing.FontStyle.Underline) == System.Drawing.FontStyle.Underline)
            {
                this._style |= FontStyle.Underline;
                this._nativeFont = null;
            }
            this._preferences = new FontPreferences();
        }

        /// <summary>
        /// Frees the cached font collection and the font data block that it reads.
        /// </summary>
        ~Font()
        {
            if (this._pfc != null)
            {
                this._pfc.Dispose();
                MarshalProxy.FreeHGlobal(this._pfcMemory);
            }
        }
        #endregion // Constructor


        #region Properties

        #region Private Properties

        #region Data

        internal byte[] Data
        {
            get
            {
                return this._data;
            }
        }
        #endregion // Data

        #endregion // Private Properties

        #region Public Properties

        #region Bold
        /// <summary>
        /// Gets or sets a value which indicates whether the font is Bold.
        /// </summary>
        /// <value>
        /// The default value is false.
        /// </value>
        /// <exception cref="System.Security.SecurityException">
        /// The property value cannot be changed when the instance is sealed.
        /// </exception>
        public Boolean Bold
        {
            get
            {
                if ((this._style & FontStyle.Bold) == FontStyle.Bold)
                    return true;
                else
                    return false;
            }
            set
            {
                SealableBase.VerifyNotSealed(this);
                if (value)
                {
                    this._style |= FontStyle.Bold;
                }
                else
                {
                    this._style &= ~FontStyle.Bold;
                }
                // Every style, name or size setter drops the cached native font so the next
                // ToNative call builds one matching the new values.
                this._nativeFont = null;
            }
        }


        #endregion // Bold

        #region DoubleStrikeout

        /// <summary>
        /// Gets or sets a value which indicates whether the font has a double strikeout.
        /// </summary>
        /// <value>
        /// The default value is false.
        /// </value>
        /// <exception cref="System.Security.SecurityException">
        /// The property value cannot be changed when the instance is sealed.
        /// </exception>
        public Boolean DoubleStrikeout
        {
            get
            {
                if ((this._style & FontStyle.DoubleStrikeout) == FontStyle.DoubleStrikeout)
                    return true;
                else
                    return false;
            }
            set
            {
                SealableBase.VerifyNotSealed(this);
                if (value)
                {
                    this._style |= FontStyle.DoubleStrikeout;
                }
                else
                {
                    this._style &= ~FontStyle.DoubleStrikeout;
                }
                this._nativeFont = null;
            }
        }

        #endregion // DoubleStrikeout

        #region DoubleUnderline

        /// <summary>
        /// Gets or sets a value which indicates whether the font is has a Double underline.
        /// </summary>
        /// <value>
        /// The default value is false.
        /// </value>
        /// <exception cref="System.Security.SecurityException">
        /// The property value cannot be changed when the instance is sealed.
        /// </exception>
        public Boolean DoubleUnderline
        {
            get
            {
                if ((this._style & FontStyle.DoubleUnderline) == FontStyle.DoubleUnderline)
                    return true;
                else
                    return false;
            }
            set
            {
                SealableBase.VerifyNotSealed(this);
                if (value)
                {
                    this._style |= FontStyle.DoubleUnderline;
                }
                else
                {
                    this._style &= ~FontStyle.DoubleUnderline;
                }
                this._nativeFont = null;
            }
        }

        #endregion // DoubleUnderline

        #region Italic
        /// <summary>
        /// Gets or sets a value which indicates whether the font is Italic.
        /// </summary>
        /// <value>
        /// The default value is false.
        /// </value>
        /// <exception cref="System.Security.SecurityException">
        /// The property value cannot be changed when the instance is sealed.
        /// </exception>
        public Boolean Italic
        {
            get
            {
                if ((this._style & FontStyle.Italic) == FontStyle.Italic)
                    return true;
                else
                    return false;
            }
            set
            {
                SealableBase.VerifyNotSealed(this);
                if (value)
                {
                    this._style |= FontStyle.Italic;
                }
                else
                {
                    this._style &= ~FontStyle.Italic;
                }
                this._nativeFont = null;
            }
        }

        #endregion // Italic

        #region Name
        /// <summary>
        /// Gets or sets name of the font
        /// </summary>
        /// <value>
        /// Requested font name. If not found font substitution rules in <see cref="ToNative"/> will be applied.
        /// </value>
        /// <exception cref="System.Security.SecurityException">
        /// The property value cannot be changed when the instance is sealed.
        /// </exception>
        public String Name
        {
            get
            {
                return this._name;
            }
            set
            {
                SealableBase.VerifyNotSealed(this);
                if (value == null)
                {
                    throw new ArgumentNullException();
                }
                this._name = value;
                this._nativeFont = null;
            }
        }

        #endregion // Name

        #region Preferences
        /// <summary>
        /// Gets preferences for how this font must be stored.
        /// </summary>
        public FontPreferences Preferences
        {
            get
            {
                return this._preferences;
            }
        }

        #endregion // Preferences

        #region Size
        /// <summary>
        /// Gets or sets the size of the text in points.
        /// </summary>
        /// <value>
        /// Requested font size in points
        /// </value>
        /// <exception cref="System.Security.SecurityException">
        /// The property value cannot be changed when the instance is sealed.
        /// </exception>
        public Single Size
        {
            get
            {
                return this._size;
            }
            set
            {
                SealableBase.VerifyNotSealed(this);
                if (value <= 0)
                {
                    // The parameter name is null here, unlike the constructor which reports
                    // "size".
                    throw new ArgumentOutOfRangeException(null, "(0.0, ...]");
                }
                this._size = value;
                this._nativeFont = null;
            }
        }

        #endregion // Size

        #region Strikeout
        /// <summary>
        /// Gets or sets a value which indicates whether the font has a strikeout.
        /// </summary>
        /// <value>
        /// The default value is false.
        /// </value>
        /// <exception cref="System.Security.SecurityException">
        /// The property value cannot be changed when the instance is sealed.
        /// </exception>
        public Boolean Strikeout
        {
            get
            {
                if ((this._style & FontStyle.Strikeout) == FontStyle.Strikeout)
                    return true;
                else
                    return false;
            }
            set
            {
                SealableBase.VerifyNotSealed(this);
                if (value)
                {
                    this._style |= FontStyle.Strikeout;
                }
                else
                {
                    this._style &= ~FontStyle.Strikeout;
                }
                this._nativeFont = null;
            }
        }

        #endregion // Strikeout

        #region Style
        /// <summary>
        /// Gets or sets the bitwise combination of <see cref="FontStyle"/> values 
        /// </summary>
        /// <value>
        /// The default value is <see cref="FontStyle.Regular"/>
        /// </value>
        /// <exception cref="System.Security.SecurityException">
        /// The property value cannot be changed when the instance is sealed.
        /// </exception>
        public FontStyle Style
        {
            get
            {
                return this._style;
            }
            set
            {
                SealableBase.VerifyNotSealed(this);
                this._style = value;
                this._nativeFont = null;
            }
        }
        #endregion // Style

        #region Underline

        /// <summary>
        /// Gets or sets a value which indicates whether the font has an underline.
        /// </summary>
        /// <value>
        /// The default value is false.
        /// </value>
        /// <exception cref="System.Security.SecurityException">
        /// The property value cannot be changed when the instance is sealed.
        /// </exception>
        public Boolean Underline
        {
            get
            {
                if ((this._style & FontStyle.Underline) == FontStyle.Underline)
                    return true;
                else
                    return false;
            }
            set
            {
                SealableBase.VerifyNotSealed(this);
                if (value)
                {
                    this._style |= FontStyle.Underline;
                }
                else
                {
                    this._style &= ~FontStyle.Underline;
                }
                this._nativeFont = null;
            }
        }


        #endregion // Underline

        #endregion // Public Properties

        #endregion // Properties


        //  ....................................................


        #region Interface

        #region Public Interface

        #region Clone
        /// <summary>
        /// Creates a clone of this instance
        /// </summary>
        /// <returns>
        /// A cloned instance of this font
        /// </returns>
        public Font Clone()
        {
            // We create a new font to ensure that the clone doesn't have an embedded font
            return new Font(this.Name, this.Size, this.Style);
        }

        #endregion // Clone

        #region GetHashKey
        /// <summary>
        /// Gets a generic, but unique key which can be used in hash tables for this font instance
        /// </summary>
        /// <returns>
        /// Hash key which uniquely identifies this instance
        /// </returns>
        public FontHashKey GetHashKey()
        {
            // Preferences and font data are not part of the key, so an embedded font and a system
            // font with the same name, size and style give equal keys.
            return new FontHashKey(_name, _size, _style);
        }

        #endregion

        #region GetShortHashKey
        /// <summary>
        /// Gets a generic, but unique key which can be used in hash tables for this font instance
        /// </summary>
        /// <returns><see cref="ShortFontHashKey"/>
        /// Hash key which uniquely identifies this instance, unlike the key produced by GetHashKey it does not
        /// include the size
        /// </returns>
        internal ShortFontHashKey GetShortHashKey()
        {
            // Leaves out the size, so every size of one face and style shares a key.
            return new ShortFontHashKey(_name, _style);
        }

        #endregion

        #region Resize
        /// <summary>
        /// Resizes the current font 
        /// </summary>
        /// <param name="size">
        /// The new font size.
        /// </param>
        /// <returns>
        /// A resized font.
        /// </returns>
        internal Font Resize(Single size)
        {
            // Unlike the constructor, Resize clamps a non-positive size to 1 rather than throwing.
            if (size <= 0)
            {
                size = 1;
            }

            // An embedded font keeps its data, and with it Embed and Subset set to true, but the
            // original preferences' Location is not copied.
            if (this._data != null)
            {
                return new Font(this._name, size, this._style, this._data);
            }
            else
            {
                return new Font(this._name, size, this._style);
            }
        }

        #endregion // Resize

        #region ToNative

        /// <summary>
        /// Gets .NET Framework font for the current font instance.
        /// </summary>
        /// <returns>
        /// .NET Framework font.
        /// </returns>
        /// <remarks>
        /// 	<para class="note"><b>Note: </b>
        /// The underline and the strikeout attributes of <b>System.Drawing.Font don't work while printing.</b> Actually, they are ignored. Note that you cannot set the underline and the strikeout attributes of System.Drawing.Font in the designer. If you set them in code (i.e. by using the <see cref="Drawing.Font.FromLogFont(object)"/> method), they will also be ignored.
        /// </para>
        /// </remarks>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [SecuritySafeCritical]
        public Drawing.Font ToNative()
        {
            SecurityPermission securityPermission;
            Drawing.FontStyle fs;

            try
            {
                securityPermission = new SecurityPermission(SecurityPermissionFlag.UnmanagedCode);
                // Asserting unmanaged code permission can throw SecurityException in partial
                // trust; the catch then builds a plain font with no caching and no embedded data.
                securityPermission.Assert();

                // Unsafe call
                return this.ToNativeUnsafe();
            }
            catch (SecurityException)
            {
                // This fallback ignores the font data, so an embedded font falls back to whatever
                // the system resolves for the name.
                fs = System.Drawing.FontStyle.Regular;
                if ((this._style & FontStyle.Bold) == FontStyle.Bold)
                    fs |= System.Drawing.FontStyle.Bold;
                if ((this._style & FontStyle.Italic) == FontStyle.Italic)
                    fs |= System.Drawing.FontStyle.Italic;

                // Safer alternative
                return new Drawing.Font(
                    this._name,
                    this._size,
                    fs);
            }
        }

        /// <summary>
        /// Gets .NET Framework font for the current font instance.
        /// </summary>
        /// <returns>
        /// .NET Framework font.
        /// </returns>
        /// <remarks>
        /// 	<para class="note"><b>Note: </b>
        /// The underline and the strikeout attributes of <b>System.Drawing.Font don't work while printing.</b> Actually, they are ignored. Note that you cannot set the underline and the strikeout attributes of System.Drawing.Font in the designer. If you set them in code (i.e. by using the <see cref="Drawing.Font.FromLogFont(object)"/> method), they will also be ignored.
        /// </para>
        /// </remarks>
        [SecurityCritical]
        private Drawing.Font ToNativeUnsafe()
        {
            object obj;
            Drawing.FontStyle fs;
            Drawing.Font nativeFont;
            IntPtr ptr;
            PrivateFontCollection pfc;

            // A live cached font is returned as is, so callers share one native instance until a
            // setter clears the cache.
            obj = Utilities.GetWeakReferenceTarget(this._nativeFont);
            if (obj != null)
            {
                return (Drawing.Font)obj;
            }

            fs = System.Drawing.FontStyle.Regular;
            if ((this._style & FontStyle.Bold) == FontStyle.Bold)
                fs |= System.Drawing.FontStyle.Bold;
            if ((this._style & FontStyle.Italic) == FontStyle.Italic)
                fs |= System.Drawing.FontStyle.Italic;

            if (this._data != null)
            {
                if (this._pfc == null)
                {
                    int count = this._data.Length;
                    // The font data is copied into unmanaged memory because AddMemoryFont takes a
                    // pointer; the collection reads the block as long as it lives, so the block is
                    // freed with it, when this Font is finalized.
                    ptr = MarshalProxy.AllocHGlobal(Marshal.SizeOf(typeof(Byte)) * count);
                    Marshal.Copy(this._data, 0, ptr, count);

                    pfc = new PrivateFontCollection();
                    pfc.AddMemoryFont(ptr, count);

                    // The collection is kept in a field so it stays alive as long as this Font, since
                    // the native fonts are created from its family.
                    this._pfc = pfc;
                    this._pfcMemory = ptr;
                }

                // Instantiate native font from our font data
                nativeFont = new Drawing.Font(
                    this._pfc.Families[0],
                    this._size,
                    fs);
            }
            else
            {
                // Try to instantiate native font from what the system has
                nativeFont = new Drawing.Font(
                    this._name,
                    this._size,
                    fs);
            }

            this._nativeFont = new WeakReference(nativeFont);
            return nativeFont;
        }

        #endregion // ToNative

        #region ToStream
        /// <summary>
        /// Returns font as a stream.
        /// </summary>
        internal MemoryStream ToStream()
        {
            if (this._data != null)
            {
                return new MemoryStream(this._data);
            }
            else
            {
                // Without embedded data the bytes come from the native font, so this path goes
                // through ToNative and its security fallback.
                return Synetors.Documents.Reports.TTF.Font.GetData(this.ToNative());
            }
        }

        #endregion // ToStream

        #endregion // Public Interface

        #region Internal Interface

        #region Seal
        /// <summary>
        /// Seals the font and all its members. Useful after creation.
        /// </summary>
        public override void Seal()
        {
            // The base seal comes first, then the preferences are sealed, so a sealed font also
            // rejects preference changes.
            base.Seal();

            if (this.Preferences != null)
            {
                this.Preferences.Seal();
            }
        }
        #endregion // Seal

        #region VerifyMembersSealed
        /// <summary>
        /// A font counts as fully sealed only when its preferences are sealed too.
        /// </summary>
        internal override bool VerifyMembersSealed()
        {
            if (this.Preferences != null)
            {
                if (!this.Preferences.IsSealed)
                {
                    return false;
                }
            }

            return true;
        }
        #endregion // VerifyMembersSealed

        #endregion // Internal Interface

        #endregion // Interface


    }

    #endregion //Font Class
}

/*
 * Supplies table-driven text encodings and a service that finds them by code page or by name.
 * DoubleByteEncoding and SingleByteEncoding decode through arrays of nullable chars indexed by
 * byte value, where a null entry means the byte has no character. They encode through a reverse
 * dictionary that the constructor builds once from those arrays. EncodingService holds an
 * EncodingsCollection that MEF fills through ImportMany; LoadEncodings first initializes a
 * composition host from a sibling assembly when in design mode, then satisfies the import on the
 * dispatcher thread. Assigning the collection hooks its CollectionChanged event, so later changes
 * are raised again as EncodingsChanged with the old and new items.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Text;
using System.Windows;
using System.Reflection;
using System.Collections;

namespace Synetors
{
    /// <summary>
    /// A double-byte encoding driven by a dictionary keyed by lead byte, where each value is a
    /// table indexed by the trail byte. The table under key 0 is the single-byte table, and
    /// GetString falls back to it for any byte that is not handled as a lead byte.
    /// </summary>
    public class DoubleByteEncoding : Encoding, IEncoding
    {
        /// <summary>
        /// Returned by FallbackCharacter, which is substituted for unmapped bytes when decoding and
        /// for unmapped chars when encoding.
        /// </summary>
        private const char QuestionMark = '?';
        private int _codePage;
        private string _name;
        /// <summary>
        /// Forward tables: the key is the lead byte, the array index is the trail byte, and a null
        /// entry means that pair is unmapped.
        /// </summary>
        private Dictionary<int, char?[]> _codePageLayouts = null;
        /// <summary>
        /// Reverse map from each char to its {lead, trail} pair. A lead of 0 means the char is
        /// written as the single byte held in trail.
        /// </summary>
        private Dictionary<char, byte[]> _reverseCodePages = null;

        /// <summary>
        /// When codePageLayouts is null, both maps stay null and the method returns before building
        /// anything.
        /// </summary>
        public DoubleByteEncoding(int codePage, Dictionary<int, char?[]> codePageLayouts)
        {
            _codePage = codePage;
            _codePageLayouts = codePageLayouts;
            
            if (codePageLayouts == null)
                return;

            if (_reverseCodePages != null)
                return;

            _reverseCodePages = new Dictionary<char, byte[]>();
            
            // Every non-null table entry maps its char back to its pair, for example key 0x81 with
            // 'X' at index 0x40 gives 'X' -> {0x81, 0x40}, and key 0 with 'A' at 0x41 gives 'A' ->
            // {0, 0x41}. When a char appears in several slots, the first one reached in key and
            // index order is kept and later duplicates are skipped.
            foreach (int key in codePageLayouts.Keys)
            {
                // Only the low eight bits of the key and of the index survive the byte casts
                // below, so keys and table positions above 255 do not round-trip.
                char keyChar = (char)key;
                char?[] targetCodePage = codePageLayouts[keyChar];
                for (int doubleByteIndex = 0; doubleByteIndex < targetCodePage.Length; doubleByteIndex++)
                {
                    char? value = targetCodePage[doubleByteIndex];
                    if (value != null && !_reverseCodePages.ContainsKey((char)value))
                        _reverseCodePages.Add((char)value, new byte[2] { (byte)keyChar, (byte)doubleByteIndex });
                }
            }
        }

        /// <summary>
        /// Same as the two-argument constructor but also stores the name returned by Name; the
        /// shorter constructor leaves it null.
        /// </summary>
        public DoubleByteEncoding(int codePage, Dictionary<int, char?[]> codePageLayouts, string name)
            : this(codePage, codePageLayouts)
        {
            _name = name;
        }

        #region Properties reference Instance

        /// <summary>
        /// Virtual, so a subclass can supply another substitute; GetString and GetBytes both read
        /// it through this property.
        /// </summary>
        public virtual char FallbackCharacter
        {
            get { return QuestionMark; }
        }

        public override int CodePage
        {
            get { return _codePage; }
        }

        /// <summary>
        /// Declared with new, so this value is seen only through a DoubleByteEncoding or IEncoding
        /// reference, not through a plain Encoding reference.
        /// </summary>
        public new string Name
        {
            get { return _name; }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Returns the field itself, so a subclass shares the same dictionary instance the
        /// overrides use.
        /// </summary>
        protected Dictionary<int, char?[]> GetCodePageLayouts()
        {
            return _codePageLayouts;
        }

        protected Dictionary<char, byte[]> GetReverseCodePage()
        {
            return _reverseCodePages;
        }

        #endregion Helpers

        #region Encoding Overrides

        /// <summary>
        /// Arguments are checked in this order: null arrays, negative index or count, a range past
        /// the end of bytes, then charIndex outside chars. Each message is formatted from an SR
        /// resource with the failing argument.
        /// </summary>
        public override int GetChars(byte[] bytes, int byteIndex, int byteCount, char[] chars, int charIndex)
        {
            if (bytes == null || chars == null)
                throw new ArgumentNullException(String.Format(CultureInfoHelper.CultureToUse, SR.GetString("ArgumentNull"), (bytes == null) ? "bytes are Null" : "chars are Null"));
            if (byteIndex < 0 || byteCount < 0)
                throw new ArgumentOutOfRangeException(String.Format(CultureInfoHelper.CultureToUse, SR.GetString("OutOfRange"), (byteIndex < 0) ? "byteIndex" : "byteCount"));
            if (bytes.Length - byteIndex < byteCount)
            {
                throw new ArgumentOutOfRangeException(String.Format(CultureInfoHelper.CultureToUse, SR.GetString("OutOfRange"), "bytes"));
            }
            if (charIndex < 0 || charIndex > chars.Length)
            {
                throw new ArgumentOutOfRangeException(String.Format(CultureInfoHelper.CultureToUse, SR.GetString("OutOfRange"), "charIndex"));
            }

            if (bytes.Length == 0)
                return 0;
            if (chars.Length == 0)
                return 1;

            int charCount = 1;
            int returningIndex = 0;
            // Decoding goes through GetString, so lead-byte pairing and fallback substitution
            // behave the same here as there.
            string decodedString = GetString(bytes, byteIndex, byteCount);
            foreach (char c in decodedString.ToCharArray())
            {
                if (charIndex <= c)
                {
                    if (returningIndex < chars.Length)
                    {
                        chars[returningIndex] = c;
                        returningIndex++;
                    }
                    charCount++;
                }
            }
            return charCount;
        }

        /// <summary>
        /// At most two bytes per char, the largest step GetByteCount and GetBytes take.
        /// </summary>
        public override int GetMaxByteCount(int charCount)
        {
            return charCount * 2;
        }

        /// <summary>
        /// Every char consumes at least one byte, so the byte count bounds the char count.
        /// </summary>
        public override int GetMaxCharCount(int byteCount)
        {
            return byteCount;
        }

        /// <summary>
        /// Counts one byte for a char whose pair has lead 0 and for an unmapped char, which
        /// GetBytes writes as one fallback byte. Any other mapped char counts two. With the
        /// mappings above, "AX" gives 1 + 2 = 3.
        /// </summary>
        public override int GetByteCount(char[] chars, int index, int count)
        {
            int returning = 0;
            for (int i = index; i < index + count; i++)
            {
                if (_reverseCodePages.ContainsKey(chars[i]))
                {
                    if (_reverseCodePages[chars[i]][0] == 0)
                        returning++;
                    else
                        returning += 2;
                }
                else
                {
                    returning++;
                }
            }
            return returning;
        }

        /// <summary>
        /// Writes each char as one or two bytes from _reverseCodePages and returns how many bytes
        /// were written. A mapped char that does not fit in the remaining space writes nothing and
        /// does not advance count.
        /// </summary>
        public override int GetBytes(char[] chars, int charIndex, int charCount, byte[] bytes, int byteStartIndex)
        {
            int count = 0;
            int byteIndex = byteStartIndex;
            for (int i = charIndex; i < charIndex + charCount; i++)
            {
                if (_reverseCodePages.ContainsKey(chars[i]))
                {
                    if (_reverseCodePages[chars[i]][0] == 0)
                    {
                        if (bytes.Length > byteIndex)
                        {
                            bytes[byteIndex] = _reverseCodePages[chars[i]][1];
                            count++;
                            byteIndex++;
                        }
                    }
                    else
                    {
                        if (bytes.Length > byteIndex + 1)
                        {
                            bytes[byteIndex] = _reverseCodePages[chars[i]][0];
                            bytes[byteIndex + 1] = _reverseCodePages[chars[i]][1];
                            count += 2;
                            byteIndex += 2;
                        }
                    }
                }
                else
                {
                    // An unmapped char becomes FallbackCharacter. If that char is itself mapped,
                    // its byte is the first byte of encoding the string "?" with this encoding;
                    // otherwise it is the char code cast to byte.
                    if (_reverseCodePages.ContainsKey(FallbackCharacter))
                    {
                        bytes[byteIndex] = GetBytes(FallbackCharacter.ToString())[0];
                    }
                    else
                    {
                        bytes[byteIndex] = (byte)FallbackCharacter;
                    }
                    count++;
                    byteIndex++;
                }
            }
            return count;
        }

        /// <summary>
        /// Steps one byte for byte 0 and for bytes that are not table keys, and two bytes for other
        /// keys, counting one char per step. With key 0x81 present, bytes 0x41 0x81 0x40 give two
        /// chars.
        /// </summary>
        public override int GetCharCount(byte[] bytes, int index, int count)
        {
            int returning = 0;
            int i = index;
            while (i < index + count)
            {
                if (_codePageLayouts.ContainsKey(bytes[i]))
                {
                    if (bytes[i] == 0)
                        i++;
                    else
                        i += 2;
                    returning++;
                }
                else
                {
                    i++;
                    returning++;
                }
            }
            return returning;
        }

        /// <summary>
        /// Works left to right: a nonzero byte that is a table key and has another byte after it in
        /// the array pairs with that byte. Every other byte is looked up alone in the key-0 table.
        /// </summary>
        public override string GetString(byte[] bytes, int index, int count)
        {
            StringBuilder stringBuilder = new StringBuilder();
            int i = index;
            while (i < index + count)
            {
                if (_codePageLayouts.ContainsKey(bytes[i]))
                {
                    if (bytes[i] != 0 && bytes.Length > i + 1)
                    {
                        char?[] map = _codePageLayouts[bytes[i]];
                        // The trail byte indexes the lead byte's table, and a null entry appends
                        // FallbackCharacter instead.
                        char? encodedChar = map[bytes[i + 1]];
                        if (encodedChar == null)
                            stringBuilder.Append(FallbackCharacter);
                        else
                            stringBuilder.Append(map[bytes[i + 1]]);

                        i += 2;
                        continue;
                    }
                }

                // Reached for byte 0, for non-key bytes and for a lead byte in the last array
                // position, so a table under key 0 must exist. For example, 0x41 0x81 0x40 decodes
                // as table0[0x41] followed by table0x81[0x40].
                char?[] map2 = _codePageLayouts[0];
                char? encodedChar2 = map2[bytes[i]];
                if (encodedChar2 == null)
                    stringBuilder.Append(FallbackCharacter);
                else
                    stringBuilder.Append(encodedChar2);

                i++;
            }
            return stringBuilder.ToString();
        }

        #endregion Encoding Overrides
    }

    /// <summary>
    /// Carries the OldItems and NewItems of a collection change. Either list can be null, for
    /// example OldItems on an Add.
    /// </summary>
    public class EncodingsChangedEventArgs : EventArgs
    {
        private IList _oldValue;
        private IList _newValue;

        public EncodingsChangedEventArgs(IList oldValue, IList newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public IList OldValue
        {
            get { return _oldValue; }
            private set { _oldValue = value; }
        }

        public IList NewValue
        {
            get { return _newValue; }
            private set { _newValue = value; }
        }
    }

    /// <summary>
    /// A named ObservableCollection type used as the ImportMany target; its CollectionChanged
    /// drives EncodingsChanged.
    /// </summary>
    public class EncodingsCollection : ObservableCollection<IEncoding> { }

    /// <summary>
    /// Finds IEncoding implementations supplied by MEF composition, by code page or by name.
    /// </summary>
    public class EncodingService
    {
        /// <summary>
        /// Static, so the composition host is set up at most once for all service instances.
        /// </summary>
        private static bool AreEncodingsInitialized;
        private EncodingsCollection encodings;
        /// <summary>
        /// Caches DesignerProperties.IsInDesignTool after the first read.
        /// </summary>
        private static bool? isInDesignMode;

        /// <summary>
        /// Occurs when an attribute of the Encodings has changed.
        /// </summary>
        public event EventHandler<EncodingsChangedEventArgs> EncodingsChanged;

        /// <summary>
        /// Filled by CompositionInitializer.SatisfyImports with every exported IEncoding. Only
        /// changes inside the assigned collection raise EncodingsChanged, not the assignment
        /// itself.
        /// </summary>
        [ImportMany(typeof(IEncoding))]
        public EncodingsCollection Encodings
        {
            get
            {
                return encodings;
            }
            set
            {
                encodings = value;
                
                if (encodings != null)
                    encodings.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(encodings_CollectionChanged);                
            }
        }

        /// <summary>
        /// Passes the changed items straight through, so handlers see null lists for actions that
        /// have no old or new items.
        /// </summary>
        private void encodings_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            EncodingsChanged?.Invoke(this, new EncodingsChangedEventArgs(e.OldItems, e.NewItems));
        }

        protected static bool IsInDesignMode()
        {
            if (isInDesignMode == null)
                isInDesignMode = DesignerProperties.IsInDesignTool;
            return isInDesignMode.Value;
        }

        /// <summary>
        /// Does nothing outside design mode or once initialization has succeeded. Any exception is
        /// swallowed, which leaves AreEncodingsInitialized false so a later call tries again.
        /// </summary>
        internal void InitializeEncodings()
        {
            if (!IsInDesignMode() || AreEncodingsInitialized == true)
                return;
            try { InitializeEncodingsSecuritySafeCritical(); }            
            catch (Exception) { }
        }

        /// <summary>
        /// Builds the encoding assembly's name from the calling assembly by replacing
        /// "DataVisualization" with "Encoding" and keeping the version, so "A.DataVisualization"
        /// becomes "A.Encoding". It then initializes CompositionHost with that assembly's catalog
        /// plus an empty aggregate catalog.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        private void InitializeEncodingsSecuritySafeCritical()
        {
            var localAssembly = Assembly.GetCallingAssembly();
            var localAssemblyName = localAssembly.GetName();
            var encodingAssemblyName = new AssemblyName() { Name = localAssemblyName.Name.Replace("DataVisualization", "Encoding"), Version = localAssemblyName.Version };
            var encodingAssembly = System.Reflection.Assembly.Load(encodingAssemblyName);
            if (encodingAssembly != null)
            {
                var encodingCatalog = new AssemblyCatalog(encodingAssembly);
                var dynamicCatalog = new AggregateCatalog();
                System.ComponentModel.Composition.Hosting.CompositionHost.Initialize(encodingCatalog, dynamicCatalog);
                AreEncodingsInitialized = true;
            }
        }

        /// <summary>
        /// Satisfies imports right away when there is no dispatcher or the caller is on its thread;
        /// otherwise the work is queued with BeginInvoke, so Encodings may still be unset when this
        /// returns.
        /// </summary>
        public void LoadEncodings()
        {
            if (IsInDesignMode())
                InitializeEncodings();

            if (Deployment.Current.Dispatcher == null || Deployment.Current.Dispatcher.CheckAccess())
            {
                CompositionInitializer.SatisfyImports(this);
            }
            else
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    CompositionInitializer.SatisfyImports(this);
                });
            }
        }

        /// <summary>
        /// A linear search on CodePage that returns null while no collection is assigned. A miss
        /// throws ArgumentException whose message tells an empty collection apart from an unknown
        /// code page.
        /// </summary>
        public Encoding GetEncoding(int codePage)
        {
            if (Encodings == null)
                return null;
            foreach (IEncoding encoding in Encodings)
            {
                if (encoding.CodePage == codePage)
                    return (Encoding)encoding;
            }
            if (Encodings.Count == 0)
            {
                throw new ArgumentException(string.Format(CultureInfoHelper.CultureToUse, SR.GetString("NoEncodingsLoaded")));
            }
            else
            {
                throw new ArgumentException(string.Format(CultureInfoHelper.CultureToUse, SR.GetString("NotSupportedEncoding"), "code page", codePage));
            }
        }

        public Encoding GetEncoding(string name)
        {
            if (Encodings == null)
                return null;
            // These two names go to the platform's Encoding.GetEncoding, but only after the null
            // check above, so they also return null before imports are satisfied. Matching is
            // case-sensitive, both here and in the loop.
            string[] defaultEncodings = { "UTF-8", "ISO-10646-UCS-2" };
            if (defaultEncodings.ToList().Contains(name))
                return Encoding.GetEncoding(name);
            foreach (IEncoding encoding in Encodings)
            {
                if (encoding.Name == name)
                    return (Encoding)encoding;
            }
            if (Encodings.Count == 0)
            {
                throw new ArgumentException(string.Format(CultureInfoHelper.CultureToUse, SR.GetString("NoEncodingsLoaded")));
            }
            else
            {
                throw new ArgumentException(string.Format(CultureInfoHelper.CultureToUse, SR.GetString("NotSupportedEncoding"), "name", name));
            }
        }
    }

    #region Encodings
    /// <summary>
    /// Represents a single byte encoding mapping.
    /// </summary>
    public class SingleByteEncoding : Encoding, IEncoding
    {
        /// <summary>
        /// Returned by FallbackCharacter and substituted for unmapped bytes and chars.
        /// </summary>
        private const char QuestionMark = '?';
        /// <summary>
        /// Reverse map from char to byte. Dictionary.Add throws when a char appears twice in the
        /// layout, so duplicate entries make the constructor fail.
        /// </summary>
        private Dictionary<char, byte> ReverseCodePage;
        private readonly char?[] codePageLayout;
        private int codePage;
        private string name;

        /// <summary>
        /// Initializes a new instance of the <see cref="SingleByteEncoding"/> class.
        /// </summary>
        ///  <param name="codePage">The code page number of the encoding.</param>
        ///  <param name="codePageLayout">Represents a mapping between bytes 
        ///  and chars (1:1) where the 
        ///  index of the array element is equal to the byte value and the Nullable char
        ///  is the char value. If the element value is null that means that undefined
        ///  character is defined for the current byte.</param>
        public SingleByteEncoding(int codePage, char?[] codePageLayout)
        {
            this.codePage = codePage;
            this.codePageLayout = codePageLayout;
            // A null layout leaves ReverseCodePage null.
            if (codePageLayout == null)
                return;
            ReverseCodePage = new Dictionary<char, byte>();
            for (int i = 0; i < codePageLayout.Length; i++)
            {
                char? UCode = codePageLayout[i];
                if (UCode != null)
                    ReverseCodePage.Add(UCode.Value, (byte)i);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SingleByteEncoding"/> class.
        /// </summary>
        ///  <param name="codePage">The code page number of the encoding.</param>
        ///  <param name="codePageLayout">Represents a mapping between bytes 
        ///  and chars (1:1) where the 
        ///  index of the array element is equal to the byte value and the Nullable char
        ///  is the char value. If the element value is null that means that undefined
        ///  character is defined for the current byte.</param>
        ///  <param name="name">The name of the encoding.</param>
        public SingleByteEncoding(int codePage, char?[] codePageLayout, string name)
            : this(codePage, codePageLayout)
        {
            this.name = name;
        }

        #region Properties

        /// <summary>
        /// Gets the Fallback Character of the encoding.
        /// </summary>
        public char FallbackCharacter { get { return QuestionMark; } }

        /// <summary>
        /// Gets the code page number of the encoding.
        /// </summary>
        public override int CodePage { get { return codePage; } }

        /// <summary>
        /// Gets the name of the encoding.
        /// </summary>
        public new string Name { get { return name; } }

        #endregion

        #region Encoding Overrides

        public override int GetChars(byte[] bytes, int byteIndex, int byteCount, char[] chars, int charIndex)
        {
            #region Parameters checkup

            if (bytes == null || chars == null)
            {
                throw new ArgumentNullException(bytes == null ? "bytes are Null" : "chars are Null");
            }
            else if (byteIndex < 0 || byteCount < 0)
            {
                throw new ArgumentOutOfRangeException(byteIndex < 0 ? "byteIndex is out of Range" : "byteCount is out of Range");
            }
            else if (bytes.Length - byteIndex < byteCount)
            {
                throw new ArgumentOutOfRangeException("bytes");
            }
            else if (charIndex < 0 || charIndex > chars.Length)
            {
                throw new ArgumentOutOfRangeException("charIndex");
            }

            #endregion Parameters checkup

            if (bytes.Length == 0)
                return 0;
            int noOfChars = bytes.Length - byteIndex;
            if (chars.Length == 0)
                return 1;

            int charCount = 1;
            int count = 0;

            for (int i = byteIndex; i < byteIndex + noOfChars; i++)
            {
                // Each byte indexes codePageLayout directly, and a null entry writes
                // FallbackCharacter.
                char? UChar = codePageLayout[bytes[i]];
                if (UChar != null)
                {
                    if (ReverseCodePage.ContainsKey(UChar.Value))
                    {
                        if (charIndex <= UChar.Value && count < chars.Length)
                        {
                            chars[count] = UChar.Value;
                            count++;
                        }
                    }
                    else
                    {
                        chars[count] = FallbackCharacter;
                        count++;
                    }
                    charCount++;
                }
                else
                {
                    chars[count] = FallbackCharacter;
                    count++;
                    charCount++;
                }
            }
            return charCount;
        }

        /// <summary>
        /// One byte per char, since every char maps to exactly one byte or to the fallback byte.
        /// </summary>
        public override int GetMaxByteCount(int charCount)
        {
            return charCount;
        }

        public override int GetMaxCharCount(int byteCount)
        {
            return byteCount;
        }

        /// <summary>
        /// Equals count for the same one-to-one reason.
        /// </summary>
        public override int GetByteCount(char[] chars, int index, int count)
        {
            return count;
        }

        /// <summary>
        /// Writes the byte for chars[i] at byteIndex + (i - charIndex) and returns charCount. An
        /// unmapped char gets the first byte of encoding "?" with this same encoding.
        /// </summary>
        public override int GetBytes(char[] chars, int charIndex, int charCount, byte[] bytes, int byteIndex)
        {
            for (int i = charIndex; i < charIndex + charCount; i++)
            {
                if (ReverseCodePage.ContainsKey(chars[i]))
                {
                    bytes[byteIndex + i - charIndex] = ReverseCodePage[chars[i]];
                }
                else
                {
                    bytes[byteIndex + i - charIndex] = GetBytes(FallbackCharacter.ToString())[0];
                }
            }
            return charCount;
        }

        /// <summary>
        /// One char per byte.
        /// </summary>
        public override int GetCharCount(byte[] bytes, int index, int count)
        {
            return count;
        }

        /// <summary>
        /// Appends the table entry for each byte. A null entry boxes to null and appends nothing,
        /// so an unmapped byte is dropped here, whereas GetChars writes FallbackCharacter for it.
        /// </summary>
        public override string GetString(byte[] bytes, int index, int count)
        {
            var builder = new StringBuilder();

            for (int i = index; i < index + count; i++)
            {
                builder.Append(codePageLayout[bytes[i]]);
            }

            return builder.ToString();
        }

        #endregion Encoding Overrides
    }
    #endregion Encodings
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Synetors.Documents.Reports.TTF
{
    /// <summary>
    /// A TrueType font file: its bytes and the style it declares in its head and OS/2 tables.
    /// </summary>
    public class Font
    {
        // Where the installed fonts lie; fonts-dejavu-core puts DejaVu under truetype/dejavu.
        private const string FontsFolder = "/usr/share/fonts";
        private static readonly object _sync = new object();
        private static Dictionary<string, string> _installed;

        private readonly byte[] _data;
        private readonly Graphics.FontStyle _style;

        public Font(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }
            MemoryStream copy = new MemoryStream();
            stream.CopyTo(copy);
            this._data = copy.ToArray();
            this._style = ReadStyle(this._data);
        }

        /// <summary>
        /// Bold and Italic as the font declares them (OS/2 fsSelection, else head macStyle).
        /// </summary>
        public Graphics.FontStyle Style
        {
            get { return this._style; }
        }

        internal byte[] Data
        {
            get { return this._data; }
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
            string path = FindInstalled(font.Name, font.Bold, font.Italic);
            if (path == null)
            {
                throw new FileNotFoundException("No installed TrueType font stands for " + font.Name + ".");
            }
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
            string name = new string((family ?? string.Empty).Where(char.IsLetterOrDigit).ToArray()).ToLowerInvariant();
            if (!installed.ContainsKey(name))
            {
                name = "dejavusans";
            }
            string[] suffixes = bold && italic ? new[] { "-bolditalic", "-boldoblique", "-bold", "" }
                : bold ? new[] { "-bold", "" }
                : italic ? new[] { "-italic", "-oblique", "" }
                : new[] { "" };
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
                    if (Directory.Exists(FontsFolder))
                    {
                        foreach (string file in Directory.GetFiles(FontsFolder, "*.ttf", SearchOption.AllDirectories))
                        {
                            string key = Path.GetFileNameWithoutExtension(file).ToLowerInvariant();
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
            return (data[offset] << 8) | data[offset + 1];
        }

        private static uint ReadUInt32(byte[] data, int offset)
        {
            return ((uint)data[offset] << 24) | ((uint)data[offset + 1] << 16) | ((uint)data[offset + 2] << 8) | data[offset + 3];
        }
    }
}

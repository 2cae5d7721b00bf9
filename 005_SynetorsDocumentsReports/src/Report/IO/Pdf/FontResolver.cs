/*
 * Supplies font data to PDFsharp from one set of faces that every instance shares, with every
 * access under a single lock. Register adds a font's own bytes under a name built from the font's
 * name and a SHA-1 hash of the data, and the PDF writer passes that name to XFont as the family.
 * ResolveTypeface maps a requested family to such a name, or to an installed file that it loads on
 * first use. GetFont then returns the bytes for a face name that ResolveTypeface handed out.
 * Install puts the resolver in place before the writer creates any font.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using PdfSharp.Fonts;
using FontStyle = Synetors.Documents.Reports.Graphics.FontStyle;

namespace Synetors.Documents.Reports.Report.IO.Pdf
{
    /// <summary>
    /// Gives PDFsharp the font files: a font's own TrueType data when it carries it (registered under
    /// a family name of its own), else the installed file that stands for the family
    /// (<see cref="TTF.Font.FindInstalled"/>). A style the file lacks is simulated.
    /// </summary>
    internal sealed class FontResolver : IFontResolver
    {
        private static readonly object Sync = new object();
        /// <summary>
        /// Face name to font bytes. Registered names and installed file paths share this map, so a
        /// family that equals a registered name finds its data without a file lookup.
        /// </summary>
        private static readonly Dictionary<string, byte[]> Faces = new Dictionary<string, byte[]>();
        /// <summary>
        /// The style each face's file has. It is compared with the requested style to decide what
        /// to simulate.
        /// </summary>
        private static readonly Dictionary<string, FontStyle> Styles = new Dictionary<string, FontStyle>();
        /// <summary>
        /// Keyed by array identity and held weakly, so the same data array is hashed once, and its
        /// entry goes away with the array.
        /// </summary>
        private static readonly ConditionalWeakTable<byte[], string> Families = new ConditionalWeakTable<byte[], string>();

        internal static void Install()
        {
            lock (Sync)
            {
                // An existing resolver is left in place, since the setting is global to PDFsharp.
                if (GlobalFontSettings.FontResolver == null)
                {
                    GlobalFontSettings.FontResolver = new FontResolver();
                }
            }
        }

        /// <summary>
        /// The family name under which PDFsharp finds the font's own data.
        /// </summary>
        internal static string Register(Graphics.Font font)
        {
            lock (Sync)
            {
                string family;
                if (!Families.TryGetValue(font.Data, out family))
                {
                    using (SHA1 sha = SHA1.Create())
                    {
                        // The same name with the same bytes gives the same family, so two copies
                        // of one font share a single face.
                        family = font.Name + "#" + BitConverter.ToString(sha.ComputeHash(font.Data)).Replace("-", string.Empty);
                    }
                    // Another array with equal content has already added this face, and adding it
                    // again would throw.
                    if (!Faces.ContainsKey(family))
                    {
                        Faces.Add(family, font.Data);
                        Styles.Add(family, new TTF.Font(new MemoryStream(font.Data)).Style);
                    }
                    Families.Add(font.Data, family);
                }
                return family;
            }
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
        {
            lock (Sync)
            {
                string face = familyName;
                if (!Faces.ContainsKey(face))
                {
                    face = TTF.Font.FindInstalled(familyName, bold, italic);
                    if (face == null)
                    {
                        return null;
                    }
                    if (!Faces.ContainsKey(face))
                    {
                        TTF.Font file = new TTF.Font(new MemoryStream(File.ReadAllBytes(face)));
                        Faces.Add(face, file.Data);
                        Styles.Add(face, file.Style);
                    }
                }
                FontStyle style = Styles[face];
                // Only what the file lacks is simulated. Bold italic asked of a file whose style
                // is Bold gives simulated italic and no simulated bold.
                return new FontResolverInfo(face, bold && (style & FontStyle.Bold) == 0, italic && (style & FontStyle.Italic) == 0);
            }
        }

        public byte[] GetFont(string faceName)
        {
            lock (Sync)
            {
                byte[] data;
                return Faces.TryGetValue(faceName, out data) ? data : null;
            }
        }
    }
}

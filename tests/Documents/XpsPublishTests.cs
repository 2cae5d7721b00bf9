/*
 * Publishes reports as XPS and opens the result as a zip package. The main test follows the
 * package from the root relationships to the fixed document sequence, the fixed document and each
 * fixed page. It checks the Glyphs, font parts, image parts and relationship parts it finds along
 * the way. A second test builds an XpsDocument directly over a file buffer, to check that
 * hyperlink areas and their named targets end up inside the page markup.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using Synetors.Documents.Reports.Graphics;
using Synetors.Documents.Reports.Report;
using Synetors.Documents.Reports.Report.Section;
using Synetors.Documents.Reports.Report.Text;
using Xunit;
using Image = Synetors.Documents.Reports.Graphics.Image;
using PageSize = Synetors.Documents.Reports.Report.PageSize;

namespace Synetors.Tests.Documents
{
    public class XpsPublishTests
    {
        /// <summary>
        /// Namespace of the fixed-document and fixed-page markup; the Rels namespace below is the
        /// one relationship parts use. Elements are looked up by these names.
        /// </summary>
        private static readonly XNamespace Xps = "http://schemas.microsoft.com/xps/2005/06";
        private static readonly XNamespace Rels = "http://schemas.openxmlformats.org/package/2006/relationships";

        /// <summary>
        /// Loads one package part as XML. If the part is missing, the assertion failure names it.
        /// </summary>
        private static XDocument Read(ZipArchive zip, string name)
        {
            ZipArchiveEntry entry = zip.GetEntry(name);
            Assert.True(entry != null, name + " is in the package");
            using (Stream stream = entry.Open())
            {
                return XDocument.Load(stream);
            }
        }

        /// <summary>
        /// Adds a 300 × 20 group at height y that holds one text in the given font with a red
        /// brush.
        /// </summary>
        private static IText Text(ISite site, float y, string content, Font font)
        {
            IGroup group = site.AddGroup(0, y);
            group.Width = new FixedWidth(300);
            group.Height = new FixedHeight(20);
            IText text = group.AddText();
            text.Style.Font = font;
            text.Style.Brush = new SolidColorBrush(new Color(255, 200, 0, 0));
            text.AddContent(content);
            return text;
        }

        // A tree as the PDF/XPS exporter builds it:
        // two pages of labels, one with a picture, published as XPS.
        [Fact]
        public void TreePublishesAZipOfFixedPagesWithTheirTextsFontsAndImages()
        {
            Report report = new Report();
            Font bold = new Font("DejaVu Sans", 12);
            bold.Style |= FontStyle.Bold;
            ISection first = report.AddSection();
            first.PageSize = new PageSize(612, 792);
            ISite site = first.AddSite().AddSite(36, 36);
            Text(site, 0, "Quarterly sales", bold);
            Text(site, 30, "North 42", new Font("Verdana", 9));
            System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(20, 10);
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bitmap))
            {
                g.Clear(System.Drawing.Color.SteelBlue);
            }
            Image image = new Image(bitmap, false);
            image.Preferences.Compressor = new FlateCompressor();
            IImage placed = site.AddImage(image, 0, 60);
            placed.Width = new FixedWidth(40);
            placed.Height = new FixedHeight(20);
            ISection second = report.AddSection();
            second.PageSize = new PageSize(792, 612);
            // A string that begins with '{' checks that the writer escapes it in the page markup.
            Text(second.AddSite(), 0, "{Total} 100", new Font("DejaVu Sans", 10));

            MemoryStream stream = new MemoryStream();
            report.Publish(stream, FileFormat.XPS);
            // Publish must leave the caller's stream open, as the PDF tests also require.
            Assert.True(stream.CanWrite, "the stream is left open");

            using (ZipArchive zip = new ZipArchive(new MemoryStream(stream.ToArray())))
            {
                // The root relationship must point at the fixed document sequence. The sequence's
                // DocumentReference then gives the path of the fixed document.
                Assert.Equal("/FixedDocumentSequence.fdseq", Read(zip, "_rels/.rels").Root.Element(Rels + "Relationship").Attribute("Target").Value);
                XDocument fdoc = Read(zip, Read(zip, "FixedDocumentSequence.fdseq").Root.Element(Xps + "DocumentReference").Attribute("Source").Value);
                XElement[] pages = fdoc.Root.Elements(Xps + "PageContent").ToArray();
                Assert.Equal(new[] { "Pages/1.fpage", "Pages/2.fpage" }, pages.Select(p => p.Attribute("Source").Value));
                // XPS sizes are in 1/96 inch, so a 612 pt page is 612 × 96 / 72 = 816 units wide.
                Assert.Equal("816", pages[0].Attribute("Width").Value);

                XDocument page1 = Read(zip, "Documents/1/Pages/1.fpage");
                XElement[] glyphs = page1.Descendants(Xps + "Glyphs").ToArray();
                Assert.Equal(new[] { "Quarterly sales", "North 42" }, glyphs.Select(g => g.Attribute("UnicodeString").Value));
                // FF is the alpha and C8 is red 200, the same values as the brush's Color(255,
                // 200, 0, 0).
                Assert.Equal("#FFC80000", glyphs[0].Attribute("Fill").Value);
                // A value starting with '{' gets a "{}" prefix so that readers do not take it for
                // a markup extension.
                Assert.Equal("{}{Total} 100", Read(zip, "Documents/1/Pages/2.fpage").Descendants(Xps + "Glyphs").Single().Attribute("UnicodeString").Value);

                // Every font and image the page names is a part of the package, named in the page's relationships.
                string[] resources = page1.Descendants().Attributes().Where(a => a.Name == "FontUri" || a.Name == "ImageSource")
                    .Select(a => a.Value).Distinct().ToArray();
                // The three resources here are the fonts of the two texts and the one picture.
                Assert.Equal(3, resources.Length);
                string[] related = Read(zip, "Documents/1/Pages/_rels/1.fpage.rels").Root.Elements(Rels + "Relationship")
                    .Select(r => r.Attribute("Target").Value).ToArray();
                // Both lists are sorted, so the order of the relationships does not matter.
                Assert.Equal(resources.OrderBy(r => r), related.OrderBy(r => r));
                foreach (string resource in resources)
                {
                    // Page URIs are relative to Documents/1/Pages. Dropping the leading "../"
                    // gives the part name under Documents/1.
                    Assert.NotNull(zip.GetEntry("Documents/1/" + resource.Substring(3)));
                }
                // The fonts are cut down to the glyphs used and obfuscated with the key their name
                // gives (XPS 1.0, 9.1.7.3): undone, the bold one is DejaVu Sans Bold with its widths.
                string boldFont = glyphs[0].Attribute("FontUri").Value;
                ZipArchiveEntry fontPart = zip.GetEntry("Documents/1/" + boldFont.Substring(3));
                // A glyph subset must be at least 1000 bytes and smaller than half the installed
                // font file.
                Assert.InRange(fontPart.Length, 1000, new FileInfo("/usr/share/fonts/truetype/dejavu/DejaVuSans-Bold.ttf").Length / 2);
                MemoryStream data = new MemoryStream();
                using (Stream part = fontPart.Open())
                {
                    part.CopyTo(data);
                }
                byte[] bytes = data.ToArray();
                // The part's file name without extension and hyphens is 32 hex digits, the 16 key
                // bytes.
                string key = System.IO.Path.GetFileNameWithoutExtension(boldFont).Replace("-", string.Empty);
                for (int i = 0; i < 32; i++)
                {
                    // Byte i is XORed with the hex pair at (15 − i % 16) × 2. Bytes 0 and 16 use
                    // the last pair and bytes 15 and 31 use the first. Applying the same XOR again
                    // undoes it.
                    bytes[i] ^= System.Convert.ToByte(key.Substring((15 - i % 16) * 2, 2), 16);
                }
                Synetors.Documents.Reports.TTF.Font font = new Synetors.Documents.Reports.TTF.Font(new MemoryStream(bytes));
                Assert.False(font.Corrupted);
                Assert.Equal("DejaVuSans-Bold", font.Name);
                Assert.Equal(FontStyle.Bold, font.Style);
                // Glyph id 0 is .notdef, so a non-zero id shows the subset kept each character
                // used in the text.
                Assert.All(new[] { 'Q', 'u', ' ' }, c => Assert.NotEqual(0, font.GlyphId(c)));
                // Each Indices entry is "index,advance". The first entry leaves the index empty
                // and gives Q's advance as GlyphWidth('Q') / 10, formatted in the invariant
                // culture.
                Assert.StartsWith("," + (font.GlyphWidth('Q') / 10f).ToString(System.Globalization.CultureInfo.InvariantCulture) + ";", glyphs[0].Attribute("Indices").Value);
                string imageName = resources.Single(r => r.EndsWith(".png"));
                using (Stream png = zip.GetEntry("Documents/1/" + imageName.Substring(3)).Open())
                using (System.Drawing.Bitmap read = new System.Drawing.Bitmap(png))
                {
                    Assert.Equal(20, read.Width);
                    // The pixel must come back as exactly SteelBlue, not just close to it.
                    Assert.Equal(System.Drawing.Color.SteelBlue.ToArgb(), read.GetPixel(5, 5).ToArgb());
                }
            }
        }

        // FixContent inserts link areas and targets before the page's closing markup, whose length
        // it counts in bytes; with a file buffer each finished page waits in it until saved.
        [Fact]
        public void PageLinksAndTargetsGoInsideThePageMarkup()
        {
            // A temporary file serves as the buffer that finished pages wait in until Save.
            string buffer = System.IO.Path.GetTempFileName();
            Synetors.Documents.Reports.XPS.XpsDocument document = new Synetors.Documents.Reports.XPS.XpsDocument(new Synetors.Documents.Reports.Utils.FileBuffer(buffer));
            // The filled rectangle gives page one content besides its links.
            document.AddPage(200, 100).Graphics.FillRectangle(new Color(255, 0, 0, 0), 0, 0, 10, 10);
            Synetors.Documents.Reports.XPS.XpsPage second = (Synetors.Documents.Reports.XPS.XpsPage)document.AddPage(200, 100);
            // Creates a named target at (5, 6) on the second page for the first link to jump to.
            Synetors.Documents.Reports.XPS.Target target = second.GetTarget(5, 6);
            document.Pages[0].AddHyperlink(new Rectangle(1, 1, 20, 10), new Synetors.Documents.Reports.XPS.GotoAction(target));
            document.Pages[0].AddHyperlink(new Rectangle(21, 1, 20, 10), new Synetors.Documents.Reports.XPS.URIAction("http://example.org/"));
            MemoryStream stream = new MemoryStream();
            document.Save(stream);
            // The buffer is closed only after Save has read the buffered pages back out of it.
            document.FileBuffer.Close();

            using (ZipArchive zip = new ZipArchive(new MemoryStream(stream.ToArray())))
            {
                XElement[] links = Read(zip, "Documents/1/Pages/1.fpage").Descendants(Xps + "Path")
                    .Where(p => p.Attribute("FixedPage.NavigateUri") != null).ToArray();
                // The links keep the order they were added in. The internal one reaches the target
                // through the fixed document by its generated name.
                Assert.Equal(new[] { "../FixedDocument.fdoc#Target0", "http://example.org/" }, links.Select(l => l.Attribute("FixedPage.NavigateUri").Value));
                // Page two has one Path, the target's, and its Name matches the link's fragment.
                Assert.Equal("Target0", Read(zip, "Documents/1/Pages/2.fpage").Descendants(Xps + "Path").Single().Attribute("Name").Value);
            }
        }
    }
}

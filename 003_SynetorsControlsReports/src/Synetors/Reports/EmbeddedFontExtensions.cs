using Synetors.Reports;

namespace Synetors.Reports
{
    /// <summary>
    /// Extensions providing the mean to add font data to pdf documents.
    /// </summary>
    public static class EmbeddedFontExtensions
    {
        /// <summary>
        /// Adds font data to for embedded font.
        /// </summary>
        /// <param name="embeddedFont">The embedded font.</param>
        /// <param name="fontData">The font data.</param>
        public static void AddFontData(this EmbeddedFont embeddedFont, byte[] fontData)
        {
            // A TrueType collection holds several fonts in one file and needs its own path. Any
            // other data is handed on as a single TrueType font.
            if(TtcSplitter.IsTtcFont(fontData))
            {
                Synetors.Reports.Pdf.EmbeddedFontExtensions.AddTtcFontData(embeddedFont, fontData);
            }
            else
            {
                Synetors.Reports.Pdf.EmbeddedFontExtensions.AddTtfFontData(embeddedFont, fontData);
            }
        }
    }
}

using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Synetors.Reports;
using Synetors.Reports.Pdf;
using Synetors.Reports.Instance;
using Synetors.Documents.Reports.TTF;

namespace Synetors.Reports.Pdf
{
    /// <summary>
    /// Extensions for <see cref="EmbeddedFont"/>.
    /// </summary>
    internal static class EmbeddedFontExtensions
    {
        /// <summary>
        /// Adds Ttc data.
        /// </summary>
        /// <remarks>Ttc file is split into collection of Ttf files.</remarks>
        /// <param name="embeddedFont">The embedded font.</param>
        /// <param name="ttcFontData">The TTF font data.</param>
        internal static void AddTtcFontData(this EmbeddedFont embeddedFont, byte[] ttcFontData)
        {
            // A TrueType collection is split into single fonts, each added under its own style and
            // weight.
            DataContract.NotNull(ttcFontData, "ttcFontData");

            TtcSplitter splitter = new TtcSplitter(ttcFontData);
            var newData = splitter.Split();
            foreach (var data in newData)
            {
                embeddedFont.AddTtfFontData(data);
            }
        }

        /// <summary>
        /// Adds Ttf data.
        /// </summary>
        /// <param name="embeddedFont">The embedded font.</param>
        /// <param name="fontData">The TTF font data.</param>
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "This method does not create unmanaged resources")]
        internal static void AddTtfFontData(this EmbeddedFont embeddedFont, byte[] fontData)
        {
            DataContract.NotNull(fontData, "fontData");

            using (MemoryStream streamFontFile = new MemoryStream(fontData))
            {
                // Bold and italic flags read from the font decide which style and weight slot its
                // data fills.
                Font font = new Font(streamFontFile);
                FontWeight fontWeight = font.Style.HasFlag(Documents.Reports.Graphics.FontStyle.Bold) ? FontWeight.Bold : FontWeight.Normal;
                Reports.FontStyle fontStyle = font.Style.HasFlag(Documents.Reports.Graphics.FontStyle.Italic) ? Reports.FontStyle.Italic : Reports.FontStyle.Normal;
                embeddedFont.AddFontData(fontStyle, fontWeight, fontData);
            }
        }

    }
}

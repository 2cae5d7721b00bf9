/*
 * Tests the table-driven encodings, the service that finds encodings exported through MEF, the
 * culture helper and the string settings defaults. The encodings are built from 256-entry char?
 * tables in which null marks a byte with no character. Text that cannot be encoded, and byte
 * sequences that cannot be decoded, come out as '?' in these tests. The service test puts one
 * exported single-byte encoding into the composition host before loading.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Globalization;
using System.Text;
using System.Threading;
using Synetors;
using Synetors.Controls.Menus;
using Xunit;

namespace Synetors.Tests
{
    public class EncodingTests
    {
        /// <summary>
        /// Maps bytes 0–127 to the same ASCII characters and maps byte b to c. Every other byte
        /// from 128 to 255 stays null, meaning unmapped.
        /// </summary>
        internal static char?[] AsciiWith(int b, char c)
        {
            var layout = new char?[256];
            for (int i = 0; i < 128; i++)
                layout[i] = (char)i;
            layout[b] = c;
            return layout;
        }

        [Fact]
        public void SingleByteEncodingRoundTripsAndFallsBack()
        {
            // 0xC6 maps to 'Ж', so "AЖ" encodes to 41 C6 and decodes back to the same string.
            Encoding encoding = new SingleByteEncoding(1251, AsciiWith(0xC6, 'Ж'), "test-1251");
            Assert.Equal(1251, encoding.CodePage);
            Assert.Equal(new byte[] { 0x41, 0xC6 }, encoding.GetBytes("AЖ"));
            Assert.Equal("AЖ", encoding.GetString(new byte[] { 0x41, 0xC6 }));
            // 'ß' has no byte in the table and is written as '?'.
            Assert.Equal(new byte[] { (byte)'?' }, encoding.GetBytes("ß"));
        }

        [Fact]
        public void DoubleByteEncodingRoundTripsAndFallsBack()
        {
            var lead = new char?[256];
            lead[0x40] = '漢';
            // The tables are keyed by lead byte. Key 0 holds the single bytes, and key 0x81 holds
            // the second bytes that follow a 0x81 lead. Mapping 0x7F to itself leaves the ASCII
            // table unchanged.
            Encoding encoding = new DoubleByteEncoding(932, new Dictionary<int, char?[]> { { 0, AsciiWith(0x7F, '\x7F') }, { 0x81, lead } });
            Assert.Equal(932, encoding.CodePage);
            byte[] bytes = encoding.GetBytes("A漢");
            Assert.Equal(new byte[] { 0x41, 0x81, 0x40 }, bytes);
            Assert.Equal("A漢", encoding.GetString(bytes));
            Assert.Equal(new byte[] { (byte)'?' }, encoding.GetBytes("ß"));
            // Trail byte 0x41 is null under lead 0x81, so the whole pair decodes to one '?'.
            Assert.Equal("?", encoding.GetString(new byte[] { 0x81, 0x41 }));
        }

        /// <summary>
        /// Exported as IEncoding so the catalog below can find it. MEF constructs it through the
        /// parameterless constructor.
        /// </summary>
        [Export(typeof(IEncoding))]
        public class ExportedSingleByte : SingleByteEncoding
        {
            public ExportedSingleByte() : base(1251, AsciiWith(0xC6, 'Ж'), "test-1251") { }
        }

        [Fact]
        public void EncodingServiceFindsExportedEncodings()
        {
            var empty = new EncodingService { Encodings = new EncodingsCollection() };
            // A service with an empty collection rejects every lookup with this message.
            Assert.Equal("No encodings are loaded.", Assert.Throws<ArgumentException>(() => empty.GetEncoding(1251)).Message);

            // The catalog holds only this one type, so exactly one encoding gets loaded.
            CompositionHost.Initialize(new TypeCatalog(typeof(ExportedSingleByte)));
            var service = new EncodingService();
            service.LoadEncodings();
            Assert.Single(service.Encodings);
            Assert.Equal(1251, service.GetEncoding(1251).CodePage);
            // Looking up by code page and by name must return the same instance.
            Assert.Same(service.GetEncoding(1251), service.GetEncoding("test-1251"));
            // UTF-8 is not among the loaded encodings, yet the service still resolves it.
            Assert.Equal("UTF-8", service.GetEncoding("UTF-8").WebName.ToUpperInvariant());
            // The error message quotes the requested code page.
            Assert.Contains("'437'", Assert.Throws<ArgumentException>(() => service.GetEncoding(437)).Message);
        }

        [Fact]
        public void CultureToUseIsInvariantForNeutralCultures()
        {
            // The culture is per thread and is restored in finally, so other tests on this thread
            // keep their own culture.
            CultureInfo saved = Thread.CurrentThread.CurrentCulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("fr");
                // The neutral culture "fr" gives way to the invariant culture, while the specific
                // "fr-FR" is used as it is.
                Assert.Same(CultureInfo.InvariantCulture, CultureInfoHelper.CultureToUse);
                Thread.CurrentThread.CurrentCulture = new CultureInfo("fr-FR");
                Assert.Equal("fr-FR", CultureInfoHelper.CultureToUse.Name);
            }
            finally { Thread.CurrentThread.CurrentCulture = saved; }
        }

        [Fact]
        public void StringSettingsDefaultsComeFromResourcesAndKeepSetValues()
        {
            var settings = new StringSettings();
            Assert.Equal("Navigation Pane Options", settings.NavigationPaneOptionsDialogTitle);
            Assert.Equal("OK", settings.NavigationPaneOptionsControlOkButton);
            // A set value is kept, and the other properties keep their default texts.
            settings.NavigationPaneOptionsControlOkButton = "Fine";
            Assert.Equal("Fine", settings.NavigationPaneOptionsControlOkButton);
            Assert.Equal("Navigation Pane", settings.NavigationPaneMinimizedText);
        }
    }
}

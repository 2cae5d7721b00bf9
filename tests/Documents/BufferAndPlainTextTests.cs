/*
 * Covers two pieces of the report engine. FileBuffer stores separately closed blocks of typed
 * values in a temporary file and reads each back from its marker. The plain-text Writer prints a
 * report's info and then every section's texts in document order.
 */
using System.IO;
using System.Linq;
using Synetors.Documents.Reports.Report;
using Synetors.Documents.Reports.Report.Grid;
using Synetors.Documents.Reports.Report.Section;
using Synetors.Documents.Reports.Utils;
using Xunit;
using PlainTextWriter = Synetors.Documents.Reports.Report.IO.PlainText.Writer;

namespace Synetors.Tests.Documents
{
    public class BufferAndPlainTextTests
    {
        [Fact]
        public void FileBufferGivesEachBlockBackAsWritten()
        {
            // GetTempFileName creates the file, so the buffer starts on an existing empty file.
            string path = Path.GetTempFileName();
            FileBuffer buffer = new FileBuffer(path);
            IWriter first = buffer.GetWriter();
            first.WriteInt(-123456);
            first.WriteShort(-2);
            first.WriteChar('\u20AC');
            first.WriteFloat(2.5f);
            first.WriteBoolean(true);
            first.WriteBlock(new byte[] { 1, 2, 3 });
            // Close ends the block and returns the marker from which GetReader reads it back.
            IMarker firstMarker = first.Close();
            IWriter second = buffer.GetWriter();
            second.WriteBlock(new byte[1000]);
            second.WriteInt(7);
            IMarker secondMarker = second.Close();

            // The second block is read first, so a marker must locate its block regardless of
            // reading order.
            IReader reader = buffer.GetReader(secondMarker);
            Assert.Equal(new byte[1000], reader.ReadBlock(1000));
            Assert.Equal(7, reader.ReadInt());
            reader = buffer.GetReader(firstMarker);
            Assert.Equal(-123456, reader.ReadInt());
            Assert.Equal(-2, reader.ReadShort());
            // The char is outside ASCII, so both of its bytes must survive.
            Assert.Equal('\u20AC', reader.ReadChar());
            Assert.Equal(2.5f, reader.ReadFloat());
            Assert.True(reader.ReadBoolean());
            Assert.Equal(new byte[] { 1, 2, 3 }, reader.ReadBlock(3));

            buffer.Close();
            // Closing the buffer must also remove its backing file.
            Assert.False(File.Exists(path), "the buffer's file is deleted");
        }

        [Fact]
        public void PlainTextWriterWritesTheInfoThenEachSectionsTextsInOrder()
        {
            Report report = new Report();
            report.Info.Title = "Sales";
            ISite site = report.AddSection().AddSite();
            site.AddGroup(0, 0).AddText().AddContent("Title");
            // The grid sits in a nested site at (0,20), yet its texts are still expected after the
            // title text.
            IGrid grid = site.AddSite(0, 20).AddGrid(0, 0);
            IGridRow row = grid.AddRow();
            row.AddCell().AddGroup().AddText().AddContent("North");
            // The newline in 4\n2 is expected to come out as two lines.
            row.AddCell().AddGroup().AddText().AddContent("4\n2");
            report.AddSection().AddSite().AddGroup(0, 0).AddText().AddContent("Total");

            MemoryStream stream = new MemoryStream();
            new PlainTextWriter(report).Write(stream);
            // Splitting on either line ending lets the test pass whether the writer emits CRLF or
            // LF.
            string[] lines = System.Text.Encoding.UTF8.GetString(stream.ToArray()).Split(new[] { "\r\n", "\n" }, System.StringSplitOptions.None);

            Assert.Equal("Title : Sales", lines[0]);
            Assert.Equal(new[] { "=================================================="
                , "Title", "North", "4", "2", "==================================================", "Total", "" },
                lines.Skip(12));
        }
    }
}

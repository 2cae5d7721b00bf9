/*
 * Writes a report to a stream as plain text, ignoring styles. It first writes a header with one
 * labelled line per info field, then walks the report as a visitor, so sections and texts add
 * their own lines. Write creates the StreamWriter that the Process overrides write to, so those
 * overrides depend on Write having started the pass. Write closes the writer at the end, which
 * also closes the given stream.
 */
using System;
using System.Runtime;
using System.Security;
using System.IO;
using Synetors.Documents.Reports.Report.Section;
using Synetors.Documents.Reports.Report.Text;
using Synetors.Documents.Reports.Report.Text.Atoms;
using Synetors.Documents.Reports.Utils;


namespace Synetors.Documents.Reports.Report.IO.PlainText
{
  /// <summary>
  /// Note that element style and appearance is ignored to ensure a plain text format.
  /// </summary>
  internal class Writer : Visitor
  {
    #region Constructors

    /// <summary>
    /// The report is only stored here; nothing is written until Write is called.
    /// </summary>
    public Writer(Report report)
    {
      _report = report;
    }

    #endregion

    #region Methods

    #region API Methods

    /// <summary>
    /// Each call wraps the stream in a new StreamWriter and closes it when done, so a closed stream
    /// cannot be reused for a second call.
    /// </summary>
    public void Write(Stream stream)
    {
      _writer = new StreamWriter(stream);

      IInfo info = _report.Info;

      _writer.Write("Title : ");
      _writer.WriteLine(info.Title);

      _writer.Write("Subject : ");
      _writer.WriteLine(info.Subject);

      _writer.Write("Author : ");
      _writer.WriteLine(info.Author);

      _writer.Write("Manager : ");
      _writer.WriteLine(info.Manager);

      _writer.Write("Company : ");
      _writer.WriteLine(info.Company);

      _writer.Write("Creator : ");
      _writer.WriteLine(info.Creator);

      _writer.Write("Copyright : ");
      _writer.WriteLine(info.Copyright);

      _writer.Write("Category : ");
      _writer.WriteLine(info.Category);

      _writer.Write("Keywords : ");
      _writer.WriteLine(info.Keywords);

      _writer.Write("Comments : ");
      _writer.WriteLine(info.Comments);

      _writer.Write("Created : ");
      // Both dates are formatted with the format provider from Converter.
      _writer.WriteLine(
              Convert.ToString(info.Created, Converter.DateTimeFormatInfo));

      _writer.Write("Modified : ");
      _writer.WriteLine(
              Convert.ToString(info.Modified, Converter.DateTimeFormatInfo));

      // The visitor pass must run after the header, and before the close below, because it writes
      // to the same writer.
      _report.Process(this);

      // Closing flushes the buffered text; without it, output could be lost.
      _writer.Close();
    }

    #endregion

    #region Visitor Members

    /// <summary>
    /// A section adds only a fixed separator line; its content reaches the output through the other
    /// visitor calls.
    /// </summary>
    public override void Process(Section.Section section)
    {
      _writer.WriteLine("==================================================");
    }

    /// <summary>
    /// Serializes the given text.
    /// </summary>
    /// <param name="text">Target text to write in the output stream.</param>
    public override void Process(Text.Text text)
    {
      // Only Char atoms are copied; any other atom type is dropped from the output.
      CharBuffer buffer = new CharBuffer();

      foreach (Atom atom in text.Atoms)
      {
        if (atom.Type == AtomType.Char)
        {
          char ch = ((Text.Atoms.Char)atom).Value;

          // A lone '\n' is written as "\r\n", so "a\nb" becomes "a\r\nb".
          if (ch == '\n')
          {
            // CRLF
            buffer.Add('\r');
          }

          buffer.Add(ch);
        }
      }

      // Each text ends with a line break, even when it has no Char atoms.
      _writer.WriteLine(buffer.ToString());
    }

    #endregion

    #endregion

    #region Internal Fields

    /// <summary>
    /// Holds the report.
    /// </summary>
    private Report _report;
    /// <summary>
    /// Holds the writer.
    /// </summary>
    private StreamWriter _writer;

    #endregion
  }
}

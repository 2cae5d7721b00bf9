namespace Synetors.Documents.Excel
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// The file format a workbook is saved in.
    /// </summary>
    public enum WorkbookFormat
    {
        /// <summary>The binary format of Excel 97-2003 (.xls).</summary>
        Excel97To2003,

        /// <summary>The Office Open XML format of Excel 2007 and later (.xlsx).</summary>
        Excel2007
    }

    /// <summary>
    /// A workbook: its worksheets hold the values, formats, merged regions and shapes, and
    /// <see cref="Save"/> writes them all in the workbook's format.
    /// </summary>
    public class Workbook
    {
        /// <summary>
        /// The width in pixels of the widest digit of the default font (Arial 10 in the older
        /// format, Calibri 11 in the newer; both 7 pixels at 96 dpi), the unit of column widths.
        /// </summary>
        private const double MaxDigitWidthInPixels = 7;

        private readonly WorksheetCollection _worksheets;

        public Workbook(WorkbookFormat format)
        {
            Format = format;
            _worksheets = new WorksheetCollection(this);
        }

        internal WorkbookFormat Format { get; private set; }

        public WorksheetCollection Worksheets { get { return _worksheets; } }

        /// <summary>
        /// A column width in 256ths of the default font's digit width, in pixels.
        /// </summary>
        public double CharacterWidth256thsToPixels(int width)
        {
            return width * MaxDigitWidthInPixels / 256;
        }

        /// <summary>
        /// A width in pixels as a column width in 256ths of the default font's digit width.
        /// </summary>
        public double PixelsToCharacterWidth256ths(double pixels)
        {
            return pixels * 256 / MaxDigitWidthInPixels;
        }

        /// <summary>
        /// Writes the workbook to the stream, which stays open.
        /// </summary>
        public void Save(Stream stream)
        {
            new NpoiWorkbookWriter(this).Write(stream);
        }
    }

    /// <summary>
    /// The worksheets of a workbook, in their order.
    /// </summary>
    public class WorksheetCollection : IEnumerable<Worksheet>
    {
        private readonly Workbook _workbook;
        private readonly List<Worksheet> _worksheets = new List<Worksheet>();

        internal WorksheetCollection(Workbook workbook)
        {
            _workbook = workbook;
        }

        public Worksheet Add(string name)
        {
            var worksheet = new Worksheet(_workbook, name);
            _worksheets.Add(worksheet);
            return worksheet;
        }

        public IEnumerator<Worksheet> GetEnumerator()
        {
            return _worksheets.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}

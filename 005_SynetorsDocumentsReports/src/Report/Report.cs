using System;
using System.Collections.Generic;
using System.IO;
using Synetors.Documents.Reports.Report.Section;

namespace Synetors.Documents.Reports.Report
{
    /// <summary>
    /// The formats a <see cref="Report"/> is published in.
    /// </summary>
    public enum FileFormat
    {
        PDF,
        XPS
    }

    /// <summary>
    /// A document of sections, one page each, published to a stream.
    /// </summary>
    public class Report
    {
        private readonly List<Section.Section> _sections = new List<Section.Section>();
        private readonly Info _info = new Info();

        public IInfo Info
        {
            get { return this._info; }
        }

        internal List<Section.Section> Sections
        {
            get { return this._sections; }
        }

        /// <summary>
        /// Takes the visitor through the sections in order.
        /// </summary>
        internal void Process(Visitor visitor)
        {
            foreach (Section.Section section in this._sections)
            {
                section.Process(visitor);
            }
        }

        public ISection AddSection()
        {
            Section.Section section = new Section.Section();
            this._sections.Add(section);
            return section;
        }

        /// <summary>
        /// Writes the report to the stream, which is left open.
        /// </summary>
        public void Publish(Stream stream, FileFormat format)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }
            switch (format)
            {
                case FileFormat.PDF:
                    new IO.Pdf.Writer(this).Write(stream);
                    break;

                case FileFormat.XPS:
                    new IO.Xps.Writer(this).Write(stream);
                    break;

                default:
                    throw new NotSupportedException("The report cannot be published as " + format + ".");
            }
        }
    }
}

/*
 * Stores report pages through IReportStorage: each page is serialized under the PAGES module as an
 * ITEM entry keyed by its page number, and the count lives in a separate COUNT entry. TotalPages
 * reads or writes that entry on every access, AddNewPage sets it to the number of the page just
 * added, and ClearAll overwrites the pages with empty entries before resetting it to 0.
 * PageSerializer turns a page into XML text bound to the report and writes it as one
 * length-prefixed string, writing null as an empty string that is read back as null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Synetors.Models.Data;
using Synetors.Models.Data.Serialization;
using Synetors.Reports.Instance;

namespace Synetors.Reports.Engine
{
    internal class PagesManager : IPagesManager
    {
        // CONST ==================================================================

        private const string ModuleName = "PAGES";

        private const string PagesCountEntry = "COUNT";

        private const string PagesEntry = "ITEM";

        // FIELDS =================================================================

        private readonly IReportStorage _storage;

        private readonly ISerializer<Page> _pageSerializer;

        // CONSTRUCTION ===========================================================

        public PagesManager(IReportStorage storage, Report report)
        {
            _storage = storage;
            _pageSerializer = new PageSerializer(report);
        }

        /// <summary>
        /// Nothing to release; the storage passed to the constructor is not disposed here.
        /// </summary>
        public void Dispose()
        {
        }

        // PUBLIC =================================================================

        public void AddNewPage(Page page)
        {
            Synetors.Reports.DataContract.NotNull(page, "page");
            // The count becomes this page's number rather than an increment, so adding page 3
            // after page 5 sets TotalPages to 3.
            TotalPages = page.PageNumber;
            _storage.Save<Page>(PagesManager.ModuleName, PagesManager.PagesEntry, page.PageNumber, page, _pageSerializer);
        }

        public Page GetPage(int pageNumber)
        {
            return _storage.Restore<Page>(ModuleName, PagesEntry, pageNumber, _pageSerializer);
        }

        public IEnumerable<Page> GetPageRange(int from, int to)
        {
            // Both ends are clamped to at least 1, and the upper end also to TotalPages, which is
            // reread from storage on each test; e.g. from 0 to 10 with 5 pages yields pages 1 to
            // 5, and with 0 pages page 1 is still requested. Pages are restored lazily as the
            // caller enumerates.
            for (var i = Math.Max(1, from); i <= Math.Max(1, Math.Min(TotalPages, to)); i++)
                yield return GetPage(i);
        }

        public int TotalPages
        {
            get
            {
                return _storage.Restore<int>(ModuleName, PagesCountEntry);
            }
            set
            {
                _storage.Save(ModuleName, PagesCountEntry, value);
            }
        }

        public void ClearAll()
        {
            // Writing null stores an empty string through PageSerializer, which GetPage turns back
            // into null.
            for (var i = TotalPages; i > 0; i--)
                _storage.Save<Page>(ModuleName, PagesEntry, i, null, _pageSerializer);
            TotalPages = 0;
        }
    }

    internal class PageSerializer : ISerializer<Page>
    {
        private readonly Report _report;
        private readonly DataDocument _document;
        private readonly DataXmlReaderSettings _readerSettings;
        private readonly DataXmlWriterSettings _writterSettings;

        public PageSerializer(Report report)
        {
            _report = report;
            _document = new DataDocument(_report);
            // Reader and writer share one document built from the report, so pages are saved and
            // loaded against the same report.
            _readerSettings = new DataXmlReaderSettings() { ExternalDocuments = new DataDocument[] { _document }, ReferenceCollector = null };
            _writterSettings = new DataXmlWriterSettings() { ExternalDocuments = new DataDocument[] { _document } };
        }

        public void Serialize(Stream stream, Page page)
        {
            // The writer is not disposed, which leaves the caller's stream open.
            BinaryWriter oWriter = new BinaryWriter(stream);
            // BinaryWriter.Write(string) length-prefixes the text, and ReadString in Deserialize
            // relies on that prefix.
            oWriter.Write(SaveToString(page, _writterSettings));
        }

        public Page Deserialize(Stream stream)
        {
            BinaryReader oReader = new BinaryReader(stream);
            return RestoreFromString(oReader.ReadString(), _readerSettings);
        }

        private static string SaveToString(DataObject page, DataXmlWriterSettings settings)
        {
            if (page != null)
                return DataXmlWriter.SaveToString(page, settings);
            return string.Empty;
        }

        private static Page RestoreFromString(string page, DataXmlReaderSettings settings)
        {
            if (!string.IsNullOrEmpty(page))
                return DataXmlReader.LoadFromString<Page>(page, settings);
            return null;
        }
    }
}

using System.Collections.Generic;

namespace Synetors.Documents.Reports.Report.Section
{
    /// <summary>
    /// One page of the report: its size, its margins and the sites on it.
    /// </summary>
    public interface ISection
    {
        PageSize PageSize { get; set; }

        PageMargins PageMargins { get; }

        /// <summary>
        /// A site that takes the page's content area.
        /// </summary>
        ISite AddSite();
    }

    internal class Section : ISection
    {
        // A4 until the caller sets the size.
        private PageSize _pageSize = new PageSize(595.276f, 841.89f);
        private readonly PageMargins _pageMargins = new PageMargins();
        private readonly List<Site> _sites = new List<Site>();

        public PageSize PageSize
        {
            get { return this._pageSize; }
            set { this._pageSize = value ?? this._pageSize; }
        }

        public PageMargins PageMargins
        {
            get { return this._pageMargins; }
        }

        internal List<Site> Sites
        {
            get { return this._sites; }
        }

        public ISite AddSite()
        {
            Site site = new Site();
            this._sites.Add(site);
            return site;
        }

        internal void Process(Visitor visitor)
        {
            visitor.Process(this);
            foreach (Site site in this._sites)
            {
                site.Process(visitor);
            }
            visitor.Exit(this);
        }
    }
}

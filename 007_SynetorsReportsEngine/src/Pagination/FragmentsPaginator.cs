/*
 * Turns the stream of rendered report fragments into pages. Sections are taken out of each
 * fragment and queued, or handed to the join manager when they are continuations. Once the queue
 * holds enough to fill a page, or the last fragment arrives, sections are cut to the page height
 * through the split manager and stacked top to bottom. Content wider than one page is spread over
 * a row of PageColumns pages: each column takes the items that fit and shifts the rest left for
 * the next. A finished page gets its page footer and empty-space filler, goes to the pages manager
 * and raises PageCreatedHandler, while PageCount, PageRow, PageColumn and CurrentPage carry the
 * layout state from one step to the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Synetors.Reports.Engine.Measuring;
using Synetors.Reports.Instance;
using Section=Synetors.Reports.Section;

namespace Synetors.Reports.Engine.Pagination
{
    /// <summary>
    /// Keeps pagination state across calls (queued sections, page counters, current page), so one
    /// instance is fed the fragments of one report through ProcessFragment, one call per fragment.
    /// </summary>
    internal class FragmentsPaginator
    {
        #region Attributes

        private readonly IFragmentsManager _fragmentsManager;
        private readonly IPagesManager _pagesManager;
        private readonly DisplacementManagerForJoin _displacementManagerForJoin;
        private readonly DisplacementManagerForSplit _displacementManagerForSplit;
        private readonly CancelationStatus _cancelationStatus;
        /// <summary>
        /// Backing field of PageSettings; the setter validates the page and derives PageColumns
        /// from it.
        /// </summary>
        private PageSettings _pageSetings;
        /// <summary>
        /// Text drawn in debug mode on continuation sections (at their left edge) and split
        /// sections (at their right edge).
        /// </summary>
        private readonly string _continuationMark = new string('<', 60);
        private readonly string _splittingMark = new string('>', 62);
        /// <summary>
        /// Counts the sections queued by AppendFragment, not counting continuation pieces; if it is
        /// still zero when the last fragment arrives, ProcessFragment emits a page with no content.
        /// </summary>
        private int _sectionCounter;
        /// <summary>
        /// Sections taken from fragments but not yet placed, in arrival order; EnoughForARowOfPages
        /// consumes them from the front and keeps a section queued while only part of it has been
        /// placed.
        /// </summary>
        private readonly IList<Instance.Section> _awaitingSections = new List<Instance.Section>();

        #endregion Attributes

        #region Public Properties
        /// <summary>
        /// When true, each fragment becomes a page of its own with boundary markers instead of
        /// being paginated.
        /// </summary>
        public bool DebugMode { get; set; }
        public bool ExtendSectionsToFillPage { get; set; }
        /// <summary>
        /// Setting this value also recomputes PageColumns and throws if the margins, header and
        /// footer leave no room for content.
        /// </summary>
        public PageSettings PageSettings
        {
            get { return _pageSetings; }
            set
            {
                _pageSetings = value;
                // The values are rounded first, so an available width or height below half a pixel
                // counts as no room.
                if (Math.Round(ContentAvailableWidth) <= 0 || Math.Round(ContentAvailableHeight) <= 0)
                    throw new InternalEngineException(SR.NotEnoughSpaceForContentErrorMsg);
                // For example, a content width of 1500px over 700px of available width gives
                // ceil(2.14) = 3 pages per row; content no wider than the page gives 1.
                PageColumns = (int)Math.Ceiling(Math.Round(ContentWidth) / Math.Round(ContentAvailableWidth));
            }
        }
        #endregion

        #region Private Properties

        private Report ReportDefinition { get; set; }

        /// <summary>
        /// Width of the report design: the design surface width when design-time settings exist,
        /// otherwise the report's own oriented page width, minus the report's left and right
        /// margins.
        /// </summary>
        private double ContentWidth
        {
            get
            {
                var marginLeft = (ReportDefinition.Margin != null) ? ReportDefinition.Margin.Left.InPixels : 0d;
                var marginRight = (ReportDefinition.Margin != null) ? ReportDefinition.Margin.Right.InPixels : 0d;
                var deviceWidth = (ReportDefinition.DesignTimeSettings != null) ? ReportDefinition.DesignTimeSettings.DesignSurfaceWidth.InPixels
                                                                                : ReportDefinition.PageSettings.OrientedWidth.InPixels;
                return deviceWidth - marginLeft - marginRight;
            }
        }

        private PageSection PageHeader
        {
            // Only the height and visibility of this definition are used here; the header content
            // placed on pages comes from _fragmentsManager.
            get { return ReportDefinition.Sections.OfType<PageHeaderSection>().FirstOrDefault(); }
        }

        private PageSection PageFooter
        {
            get { return ReportDefinition.Sections.OfType<PageFooterSection>().FirstOrDefault(); }
        }

        private double PageWidth
        {
            get { return PageSettings.OrientedWidth.InPixels; }
        }

        private double PageHeight
        {
            get { return PageSettings.OrientedHeight.InPixels; }
        }

        private bool Mirrored
        {
            // With mirrored margins, even-numbered pages swap their left and right margins.
            get { return PageSettings != null && PageSettings.Margin != null && PageSettings.Margin.Mirrored;}
        }

        private double PageMarginTop
        {
            get { return PageSettings != null && PageSettings.Margin != null ? Math.Max(0, PageSettings.Margin.Top.InPixels) : 0; }
        }

        private double PageMarginBottom
        {
            get { return PageSettings != null && PageSettings.Margin != null ? Math.Max(0, PageSettings.Margin.Bottom.InPixels) : 0; }
        }

        private double PageMarginLeft
        {
            get { 
                if (PageSettings != null && PageSettings.Margin != null) {
                    // For example, with left 50px and right 20px, page 2 uses 20px on the left and
                    // page 3 uses 50px; negative margins count as 0.
                    return Mirrored && CurrentPage != null && (CurrentPage.PageNumber%2)==0
                               ? Math.Max(0, PageSettings.Margin.Right.InPixels)
                               : Math.Max(0, PageSettings.Margin.Left.InPixels); 
                }
                return 0;
            }
        }

        private double PageMarginRight
        {
            get
            {
                if (PageSettings != null && PageSettings.Margin != null)
                {
                    return Mirrored && CurrentPage != null && (CurrentPage.PageNumber % 2) == 0
                               ? Math.Max(0, PageSettings.Margin.Left.InPixels)
                               : Math.Max(0, PageSettings.Margin.Right.InPixels);
                }
                return 0;
            }
        }

        /// <summary>
        /// Depends on CurrentPage when margins are mirrored, so it can differ between odd and even
        /// pages.
        /// </summary>
        private double ContentAvailableWidth
        {
            get { return PageWidth - PageMarginLeft - PageMarginRight; }
        }

        private double ContentAvailableHeight
        {
            // Height left for content on pages that carry the page header and footer; pages
            // without them use the page height minus margins instead.
            get { return PageHeight - PageHeaderHeight - PageFooterHeight - PageMarginTop - PageMarginBottom; }
        }

        private double PageHeaderHeight
        {
            // A hidden header takes no space.
            get { return PageHeader != null && PageHeader.Visible? PageHeader.Height.InPixels : 0; }
        }

        private double PageFooterHeight
        {
            get { return PageFooter != null && PageFooter.Visible? PageFooter.Height.InPixels : 0; }
        }

        /// <summary>
        /// Number of the last page created; CreateNewPage and DebugFragment pre-increment it, so
        /// pages are numbered from 1.
        /// </summary>
        private int PageCount { get; set; }

        /// <summary>
        /// Index of the current row of pages; it grows once the last column of a row has been
        /// built.
        /// </summary>
        private int PageRow { get; set; }

        /// <summary>
        /// One-based column being built, used as the loop variable in ProcessFragment and read by
        /// Project and CreateNewPage.
        /// </summary>
        private int PageColumn { get; set; }

        private int PageColumns { get; set; }

        private Page CurrentPage { get; set; }
        #endregion

        #region Events
        /// <summary>
        /// Both events are raised with a null sender and the number of pages created so far.
        /// </summary>
        public event EventHandler<PageAvailableEventArgs> PageCreatedHandler;
        public event EventHandler<PageAvailableEventArgs> LastPageCreatedHandler;
        #endregion Events

        #region Contructor

        public FragmentsPaginator(Report report, IFragmentsManager fragmentsManager, IPagesManager pagesManager, CancelationStatus cancelationStatus)
        {
            DebugMode = false;
            ExtendSectionsToFillPage = true;
            ReportDefinition = report;
            // The PageSettings setter reads ReportDefinition for ContentWidth and the page header
            // and footer heights, so ReportDefinition must be assigned before this line; the
            // constructor throws when the page leaves no room.
            PageSettings = ReportDefinition.PageSettings;
            _fragmentsManager = fragmentsManager;
            _pagesManager = pagesManager;
            _displacementManagerForJoin = new DisplacementManagerForJoin();
            _displacementManagerForSplit = new DisplacementManagerForSplit();
            _cancelationStatus = cancelationStatus;
        }

        #endregion Contructor

        #region Public Methods
        /// <summary>
        /// Queues the fragment's sections, then builds rows of pages while enough content is queued
        /// and the report is not canceled; lastFragment makes the remaining queue flush onto pages.
        /// </summary>
        public void ProcessFragment(Instance.Fragment fragment, bool lastFragment)
        {
            if (DebugMode)
            {
                DebugFragment(fragment);
            }
            else
            {
                AppendFragment(fragment);
                
                if (lastFragment && _sectionCounter == 0)
                {
                    // The rows have already been processed, but an empty page with only header and footer must be added
                    CreateNewPage(true);
                    ++PageRow;
                    PageColumn = 1;
                    // An empty section gives the page content, because AddCurrentPage drops a page
                    // that has no sections.
                    CurrentPage.Sections.Add(new Instance.Section(new Section()));
                    AddCurrentPage();
                    if (PageCreatedHandler != null)
                        PageCreatedHandler(null, new PageAvailableEventArgs(PageCount));
                    if (LastPageCreatedHandler != null)
                        LastPageCreatedHandler(null, new PageAvailableEventArgs(PageCount));
                }

                if (_awaitingSections.Any())
                {
                    IList<Instance.Section> sections;
                    // Each pass takes the sections for one page height from the queue; the loop
                    // stops when the queue empties, a page cannot be filled yet, or the report is
                    // canceled.
                    while(ReportIsNotCanceled && EnoughForARowOfPages(lastFragment, out sections))
                    {
                        // Every column receives the same section objects; Project moves out what
                        // fits in each column and shifts the rest left, so the last column gets
                        // whatever remains.
                        for (PageColumn = 1; PageColumn <= PageColumns; PageColumn++)
                        {
                            ProcessARowOfPages(lastFragment, sections);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Continuation parts never force a break; for report footer, group and detail sections the
        /// definition's InsertPageBreakBefore decides, and any other section gives false.
        /// </summary>
        private static bool PageBreakBefore(Instance.Section section)
        {
            if (section.Continuation)
                return false;
            
            //Caso del section sea un ReportFooter
            var reportFooter = section.RelatedSection as ReportFooterSection;

            if (reportFooter!=null)
                return reportFooter.InsertPageBreakBefore;

            //Caso del section sea un group
            var groupSection = section.RelatedSection as GroupSection;

            if (groupSection != null)
                return groupSection.InsertPageBreakBefore;

            var detailSection = section.RelatedSection as DetailSection;
            return detailSection!=null && detailSection.InsertPageBreakBefore;
        }

        /// <summary>
        /// A section that is split in pieces never forces a break after it; for report header,
        /// group and detail sections the definition's InsertPageBreakAfter decides.
        /// </summary>
        private static bool PageBreakAfter(Instance.Section section)
        {
            if (section.SplittedItem)
                return false;
            
            //Caso del section sea un header
            var reportHeader = section.RelatedSection as ReportHeaderSection;

            if (reportHeader!=null)
                return reportHeader.InsertPageBreakAfter;


            //Caso del section sea un group
            var groupSection = section.RelatedSection as GroupSection;
            if (groupSection != null)
                return groupSection.InsertPageBreakAfter;

            var detailSection = section.RelatedSection as DetailSection;
            return detailSection!=null && detailSection.InsertPageBreakAfter;
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Returns the part of a section shown in the current column: items lying wholly inside the
        /// available width move into a new empty copy of the section, and items still reaching
        /// beyond it stay in the original and shift left for the next column.
        /// </summary>
        private Instance.Section Project(Instance.Section section)
        {
            // In the last column the section itself is used, holding every item not taken by
            // earlier columns.
            if (PageColumn == PageColumns) // If is the last column then no need to project
            {
                section.PositionXInPx = PageMarginLeft;
                return section;
            }
            var newSection = section.CreateNewEmptyReportItemBasedOn() as Instance.Section;
            if (newSection != null)
            {
                newSection.WidthInPx = ContentAvailableWidth;

                var reportItems = section.Items.ToList();
                foreach (var reportItem in reportItems)
                {
                    var rect = reportItem.InstanceRect;
                    // For example, with 700px available, an item spanning 100 to 300 moves wholly
                    // into this column, while an item spanning 650 to 900 gets an empty copy here
                    // and then shifts to -50..200 for the next column.
                    if (rect.Right < ContentAvailableWidth)
                    {
                        section.Items.Remove(reportItem);
                        newSection.Items.Add(reportItem);
                        continue;
                    }

                    if (reportItem.InstanceRect.Left < ContentAvailableWidth)
                    {
                        //Apply Project for each item
                        #region
                        
                        var oldTable = reportItem as Instance.Table;
                        // A table straddling the edge gets a new table with empty copies of its
                        // records, clipped to this column's band.
                        if (oldTable != null)
                        {
                            var newTable = oldTable.CreateNewEmptyReportItemBasedOn() as Instance.Table;
                            if (newTable != null)
                            {
                                foreach (var record in oldTable.Records)
                                {
                                    newTable.Records.Add(Project(record));
                                }
                                // In column 2 with 700px available, ClipX is 700 and ClipW is 700.
                                newTable.ClipX = ContentAvailableWidth * (PageColumn - 1);
                                newTable.ClipW = ContentAvailableWidth;
                                newSection.Items.Add(newTable);
                            }
                        }
                        else
                        {
                            newSection.Items.Add(reportItem.CreateNewEmptyReportItemBasedOn());
                        }
                        #endregion
                    }

                    // Items kept in the original move left by one page width, so in the next
                    // column they are measured from that column's left edge.
                    reportItem.PositionXInPx -= ContentAvailableWidth;
                }

                newSection.PositionXInPx = PageMarginLeft;
            }
            return newSection;
        }

        /// <summary>
        /// Returns an empty copy built from the record; it is used for the tables that straddle a
        /// column edge.
        /// </summary>
        private Instance.TableRecord Project(Instance.TableRecord record)
        {
            DataContract.NotNull(this, "this");
            return record.CreateNewEmptyReportItemBasedOn() as Instance.TableRecord;
        }

        private bool ReportIsNotCanceled
        {
            get { return !_cancelationStatus.IsCanceled; }
        }

        /// <summary>
        /// Decides whether the queue can fill a page and collects the sections, or their split
        /// parts, that go onto it, removing them from _awaitingSections.
        /// </summary>
        private bool EnoughForARowOfPages(bool lastFragment, out IList<Instance.Section> sections)
        {
            sections = new List<Instance.Section>();
            if (!_awaitingSections.Any())
                return false;

            double currentHeight = 0d;
            var sectionsToProcess = _awaitingSections.ToList();
            var isHeaderAndFooterPage = sectionsToProcess.First().HeaderAndFooter;
            // The page type follows the first queued section: pages with header and footer get
            // ContentAvailableHeight, other pages the full height minus top and bottom margins.
            var maxHeight = isHeaderAndFooterPage ? ContentAvailableHeight : PageHeight - PageMarginTop - PageMarginBottom;

            #region lastFragment = false
            // Before the last fragment, a page is built only when the queued heights already
            // overflow it or the page type changes; otherwise more content may still arrive.
            if (!lastFragment)
            {
                currentHeight = 0d;
                var processSplittedSection = false;
                foreach (var section in sectionsToProcess)
                {
                    // A section that may be split counts with its SafeHeight.
                    currentHeight += section.SplittedItem ? section.SafeHeight : section.HeightInPx;
                    // A change between sections with and without header and footer only ends the
                    // page when the report defines a page header or footer.
                    if (section.HeaderAndFooter != isHeaderAndFooterPage && (PageHeader != null || PageFooter != null)
                        || currentHeight > maxHeight)
                    {
                        processSplittedSection = true;
                        break;
                    }
          
                    // If the section height can be splitted we have to wait for the next Fragment for is the last item
                    if (section.SplittedItem)
                        break;
                }

                if (!processSplittedSection)
                    return false;
            }
            #endregion
            
            // Places the sections in order until the page is full, a break is required, or the
            // queue is empty.
            foreach (var section in sectionsToProcess)
            {
                if (sections.Any())
                {
                    // A page break before a section ends the page only after something is on it; a
                    // report footer also starts a new page when the report has a page footer.
                    if (PageBreakBefore(section) || section.RelatedSection is ReportFooterSection && PageFooter != null)
                        return true;
                }

                var sectionMaxHeight = section.HeaderAndFooter ? ContentAvailableHeight : PageHeight - PageMarginTop - PageMarginBottom;

                // We split and section -------------------------------------
                _displacementManagerForSplit.NotifyNewInstanceToSplit(section);
                // The split manager gets the full height allowed for the section's page type and
                // the room still left on this page.
                var newSection = _displacementManagerForSplit.Split(sectionMaxHeight, sectionMaxHeight - currentHeight); // We always use the content available height
                // ----------------------------------------------------------

                if (newSection == null) // We could NOT split
                    return sections.Any();

                var notify = false;
                // We split correctly
                if (newSection == section || section.HeightInPx <= 0)
                    _awaitingSections.Remove(section);
                else
                {
                    // Only part of the section fitted; it stays queued for the next page and the
                    // join manager is told about the progress of the split.
                    notify = true;

                    // At this point we need to tell the displacement manager to notify us when the a section is added
                    _displacementManagerForJoin.NotifyProgress(_displacementManagerForSplit);
                }

                sections.Add(newSection);
                currentHeight += newSection.HeightInPx;

                // After a split part or a page break after the section, the page is closed.
                if (notify || PageBreakAfter(section)) // we notify so we know a section is splitted and we know how the other end looks like
                    return true;
            }
            // The queue emptied without filling the page; this is reached on the last fragment or
            // when the look-ahead found a change of page type.
            return true;
        }

        /// <summary>
        /// Builds the page for the current column from the collected sections and hands it over.
        /// </summary>
        private void ProcessARowOfPages(bool lastFragment, IEnumerable<Instance.Section> sections)
        {
            if (!sections.Any())
                return;

            CreateNewPage(sections.First().HeaderAndFooter);

            // Content starts below the page header when one was added, otherwise at the top
            // margin.
            double positionY = CurrentPage.Sections.Any() ? CurrentPage.Sections.Last().InstanceRect.Bottom : PageMarginTop;
            foreach (var section in sections)
            {
                section.PositionXInPx = PageMarginLeft;
                section.PositionYInPx = positionY;
                section.WidthInPx = ContentAvailableWidth;
                CurrentPage.Sections.Add(Project(section));
                // The next section starts at the bottom of this original section, whose position
                // was just set, not at the bottom of the projected copy.
                positionY = section.InstanceRect.Bottom;
            }

            // A new row is available once the last column of this row is built
            if (PageColumn == PageColumns)
                PageRow++;
            AddCurrentPage();

            // All the sections have been processed and this is the last Fragment and we need to generate the last page.
            if (lastFragment && PageColumn == PageColumns && !_awaitingSections.Any() && LastPageCreatedHandler != null)
                LastPageCreatedHandler(null, new PageAvailableEventArgs(PageCount));
        }

        /// <summary>
        /// Takes the sections out of a fragment and either queues them or passes continuation
        /// pieces to the join manager.
        /// </summary>
        private void AppendFragment(Instance.Fragment fragment)
        {
            // Fragments of the page header and footer are skipped here; each page takes those
            // sections from _fragmentsManager.
            if (fragment.BelongsToPageHeader || fragment.BelongsToPageFooter)
                return;

            var sections = fragment.Items.OfType<Instance.Section>().ToArray();
            foreach (var section in sections)
            {
                // The section is removed from the fragment so that it belongs only to the
                // paginator from here on.
                fragment.Items.Remove(section);

                if (section.Continuation)
                {
                    // If a section is say that is a continuation it isn't a new section
                    // So, it only has to be added to the displacment manager for the join analisys
                    _displacementManagerForJoin.Join(section);
                }
                else
                {
                    _awaitingSections.Add(section);
                    _sectionCounter++;
                    // A section that may be split is registered with the join manager so its later
                    // continuations can be joined to it.
                    if (section.SplittedItem)
                        _displacementManagerForJoin.NotifyNewInstanceToJoin(section);
                }
            }
        }

        /// <summary>
        /// Starts a new page with the next number at the current row and column, and adds the page
        /// header when the page carries one.
        /// </summary>
        private void CreateNewPage(bool headerAndFooter)
        {
            var page = new Page(PageSettings)
                           {
                               PageNumber = ++PageCount,
                               PageRow = PageRow,
                               PageColumn = PageColumn,
                               WidthInPx = PageWidth,
                               HeightInPx = PageHeight,
                               HeaderAndFooter = headerAndFooter
                           };
            // CurrentPage must be the new page before the header is placed, because mirrored
            // margins read its page number.
            CurrentPage = page;
            AddPageHeader();
        }

        /// <summary>
        /// Skips a page with no sections; otherwise it adds the footer and filler, passes the page
        /// to the pages manager and raises PageCreatedHandler.
        /// </summary>
        private void AddCurrentPage()
        {
            if (CurrentPage == null || !CurrentPage.Sections.Any())
                return;

            AddPageFooter();

            _pagesManager.AddNewPage(CurrentPage);
            if(PageCreatedHandler != null)
                PageCreatedHandler(null, new PageAvailableEventArgs(PageCount));
        }

        private void AddPageHeader()
        {
            // Pages built from sections without header and footer get no page header.
            if (!CurrentPage.HeaderAndFooter)
                return;

            var header = _fragmentsManager.PageHeader;

            if (header != null)
            {
                // The header is projected like content, so each column of a wide report shows its
                // own part of the header.
                var newHeader = Project(header);
                newHeader.PositionYInPx = PageMarginTop;
                newHeader.WidthInPx = ContentAvailableWidth;
                CurrentPage.Sections.Add(newHeader);
            }
        }

        private void AddPageFooter()
        {
            // Filling runs before the footer is added, so the last section is still a content
            // section and the gap ends at the footer's top edge.
            FillPageEmptySpaces();

            if (!CurrentPage.HeaderAndFooter)
                return;

            var footer = _fragmentsManager.PageFooter;
            if (footer != null)
            {
                var newFooter = Project(footer);
                // The footer's bottom sits on the bottom margin: a 1100px page with a 40px margin
                // and a 60px footer puts it at 1000.
                newFooter.PositionYInPx = PageHeight - PageMarginBottom - newFooter.HeightInPx;
                newFooter.WidthInPx = ContentAvailableWidth;
                CurrentPage.Sections.Add(newFooter);
            }
        }

        /// <summary>
        /// Closes the gap between the last section and the bottom of the content area, either by
        /// stretching that section or by adding a filler section.
        /// </summary>
        private void FillPageEmptySpaces()
        {
            var lastSection = CurrentPage.Sections.LastOrDefault();
            double currentHeight = lastSection==null?PageMarginTop:lastSection.PositionYInPx+lastSection.HeightInPx;
            var defaultColor = (ExtendSectionsToFillPage && lastSection != null && !(lastSection.RelatedSection is PageHeaderSection)) ? new Color(lastSection.RelatedSection.Background.Value) : new Color("White");
            // For example, on a 1100px page with a 40px bottom margin, a 60px footer and content
            // ending at 900, the gap is 100px.
            var diff = PageHeight - PageMarginBottom - (CurrentPage.HeaderAndFooter ? PageFooterHeight : 0) - currentHeight;
            if (diff > 0)
            {
                if (lastSection != null && !(lastSection.RelatedSection is PageHeaderSection))
                {
                    // A content section is stretched to cover the gap instead of adding a new
                    // section.
                    lastSection.HeightInPx +=diff;
                    return;
                }
                // With no sections or only the page header on the page, a filler section covers
                // the gap.
                CurrentPage.Sections.Add(new Instance.Section
                    {
                        PositionXInPx = PageMarginLeft,
                        PositionYInPx = currentHeight,
                        WidthInPx = ContentAvailableWidth,
                        HeightInPx = diff,
                        RelatedSection = new Section { Background = defaultColor }
                });
            }
        }

        /// <summary>
        /// Places the sections of one fragment on a page of the fragment's own size and draws
        /// markers: a blue line at the overlapped height, a red line ending at the safe height, and
        /// marks for continuation and split sections.
        /// </summary>
        private void DebugFragment(Instance.Fragment fragment)
        {
            if (fragment.Items.Any())
            {
                var w = new Measure(fragment.WidthInPx, Unit.Pixel);
                var h = new Measure(fragment.HeightInPx, Unit.Pixel);
                // The oriented size is rebuilt by swapping width and height for landscape, so the
                // page matches the fragment's width and height.
                var ps = new PageSettings
                             {
                                 Landscape = PageSettings.Landscape, 
                                 PaperSize = new PaperSize
                                                 {
                                                     Width = PageSettings.Landscape ? h : w, 
                                                     Height = PageSettings.Landscape ? w : h
                                                 }
                             };
                // Append
                var page = new Page(ps)
                               {
                                   PageNumber = ++PageCount,
                                   WidthInPx = fragment.WidthInPx,
                                   HeightInPx = fragment.HeightInPx
                               };
                CurrentPage = page;

                // Takes sections from the front of the fragment, one per pass, and moves them onto
                // the page.
                while (fragment.Items.Any())
                {
                    var section = fragment.Items.FirstOrDefault() as Instance.Section;
                    if(section != null)
                    {
                        fragment.Items.Remove(section);
                        CurrentPage.Sections.Add(section);
                        section.Items.Add(new Instance.HorizontalLine(new HorizontalLine
                                                                          {
                                                                              LineColor = new Color("Blue"),
                                                                              LineStyle = LineStyle.Solid,
                                                                              LineThickness = new Measure(4, Unit.Pixel)
                                                                          })
                                              {
                                                  PositionYInPx = section.OverlappedHeight,
                                                  WidthInPx = section.WidthInPx,
                                                  HeightInPx = 4,
                                                  ZIndex = section.Items.Count
                                              });
                        section.Items.Add(new Instance.HorizontalLine(new HorizontalLine
                        {
                            LineColor = new Color("Red"),
                            LineStyle = LineStyle.Solid,
                            LineThickness = new Measure(4, Unit.Pixel)
                        })
                                              {
                                                  // The 4px line is raised by its own thickness so
                                                  // that its lower edge lies on the safe height.
                                                  PositionYInPx = section.SafeHeight - 4,
                                                  WidthInPx = section.WidthInPx,
                                                  HeightInPx = 4,
                                                  ZIndex = section.Items.Count
                                              });
                        if(section.Continuation)
                        {
                            section.Items.Add(new Instance.Label(new Label
                                                                     {
                                                                         Foreground = new Color("Black"),
                                                                         FontWeight = FontWeight.Bold,
                                                                         FontSize = new Measure(25, Unit.Point),
                                                                         VerticalTextAlignment = VerticalAlign.Middle
                                                                     })
                                                  {
                                                      Text = _continuationMark,
                                                      WidthInPx = 75,
                                                      HeightInPx = section.HeightInPx,
                                                      ZIndex = section.Items.Count
                                                  });
                        }
                        if (section.SplittedItem)
                        {
                            section.Items.Add(new Instance.Label(new Label
                                                                     {
                                                                         Foreground = new Color("Black"),
                                                                         FontWeight = FontWeight.Bold,
                                                                         FontSize = new Measure(25, Unit.Point),
                                                                         VerticalTextAlignment = VerticalAlign.Middle
                                                                     })
                                                  {
                                                      Text = _splittingMark,
                                                      PositionXInPx = section.WidthInPx - 75,
                                                      WidthInPx = 75,
                                                      HeightInPx = section.HeightInPx,
                                                      ZIndex = section.Items.Count
                                                  });
                        }
                    }
                }

                _pagesManager.AddNewPage(CurrentPage);
                if (PageCreatedHandler != null)
                    PageCreatedHandler(null, new PageAvailableEventArgs(PageCount));
            }
        }

        #endregion
    }
}

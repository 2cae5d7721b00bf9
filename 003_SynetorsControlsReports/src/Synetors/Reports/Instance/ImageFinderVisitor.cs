namespace Synetors.Reports.Instance
{
    using System.Collections.Generic;

    /// <summary>
    /// Walks a page and collects its images, in the order the walk meets them.
    /// </summary>
    internal class ImageFinderVisitor : ReportItemVisitorBase
    {
        private readonly Page _page;
        private readonly List<Image> _foundImages = new List<Image>();

        public ImageFinderVisitor(Page page)
        {
            DataContract.NotNull(page, "page");
            _page = page;
        }

        public IEnumerable<Image> FoundImages
        {
            get { return _foundImages; }
        }

        public override void VisitEnter()
        {
            new VisitedBase(this).Accept(_page);
        }

        public override void VisitEnter(Image image)
        {
            _foundImages.Add(image);
        }
    }
}

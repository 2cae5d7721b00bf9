// Stand-in for Silverlight's System.Windows.Printing: a PrintDocument that asks for one page visual
// at a time (PrintPage, until HasMorePages is false) between BeginPrint and EndPrint (EndPrint alone
// when the print dialog is cancelled). On the desktop the print dialog chooses the printer; its
// printable area is handed to each PrintPage and the collected page visuals are printed as one
// document.
using System.Collections.Generic;
using System.Windows.Documents;
using System.Windows.Media;

namespace System.Windows.Printing
{
    public sealed class BeginPrintEventArgs : EventArgs
    {
    }

    public sealed class EndPrintEventArgs : EventArgs
    {
        public Exception Error { get; internal set; }
    }

    public sealed class PrintPageEventArgs : EventArgs
    {
        internal PrintPageEventArgs(Size printableArea)
        {
            PrintableArea = printableArea;
        }

        public UIElement PageVisual { get; set; }

        public Size PrintableArea { get; private set; }

        public bool HasMorePages { get; set; }
    }

    public class PrintDocument
    {
        public event EventHandler<BeginPrintEventArgs> BeginPrint;

        public event EventHandler<PrintPageEventArgs> PrintPage;

        public event EventHandler<EndPrintEventArgs> EndPrint;

        public void Print(string documentName)
        {
            var dialog = new System.Windows.Controls.PrintDialog();
            if (dialog.ShowDialog() != true)
            {
                // A job cancelled in the print dialog ends without having begun.
                EndPrint?.Invoke(this, new EndPrintEventArgs());
                return;
            }

            Exception error = null;
            try
            {
                BeginPrint?.Invoke(this, new BeginPrintEventArgs());
                var area = new Size(dialog.PrintableAreaWidth, dialog.PrintableAreaHeight);
                var pages = new List<Visual>();
                PrintPageEventArgs args;
                do
                {
                    args = new PrintPageEventArgs(area);
                    PrintPage?.Invoke(this, args);
                    if (args.PageVisual != null)
                    {
                        // The same visual may be handed again for the next page: each page is
                        // printed from a picture of it taken now.
                        args.PageVisual.Measure(area);
                        args.PageVisual.Arrange(new Rect(area));
                        var brush = new VisualBrush(args.PageVisual);
                        var page = new DrawingVisual();
                        using (var context = page.RenderOpen())
                        {
                            context.DrawRectangle(brush, null, new Rect(args.PageVisual.RenderSize));
                        }
                        brush.Freeze();
                        pages.Add(page);
                    }
                }
                while (args.HasMorePages);

                dialog.PrintDocument(new VisualsPaginator(pages, area), documentName);
            }
            catch (Exception exception)
            {
                error = exception;
            }

            EndPrint?.Invoke(this, new EndPrintEventArgs { Error = error });
        }

        private sealed class VisualsPaginator : DocumentPaginator
        {
            private readonly IList<Visual> _pages;

            public VisualsPaginator(IList<Visual> pages, Size pageSize)
            {
                _pages = pages;
                PageSize = pageSize;
            }

            public override DocumentPage GetPage(int pageNumber)
            {
                return new DocumentPage(_pages[pageNumber], PageSize, new Rect(PageSize), new Rect(PageSize));
            }

            public override bool IsPageCountValid
            {
                get { return true; }
            }

            public override int PageCount
            {
                get { return _pages.Count; }
            }

            public override Size PageSize { get; set; }

            public override IDocumentPaginatorSource Source
            {
                get { return null; }
            }
        }
    }
}

/*
 * Prints a report in stages. PrintWithDialog fetches every page on a background worker, and
 * ReportToPrint downloads their images. A confirmation child window then asks before a
 * PrintDocument is started. The PrintDocument callbacks render one page at a time into a shared
 * StackPanel, scaling it down when the printable area is smaller than the page settings. Progress
 * is reported through preparing, page-ready, dialog and print events; once Cancel sets the cancel
 * flag, every raiser except the bool PreparingFinished one and ClosePrintDialog returns early.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Printing;
using Synetors.Controls.Reports.Primitives;
using Synetors.Reports;
using Synetors.Reports.Client;
using Synetors.Reports.Engine;
using Synetors.Reports.Instance;

using Page = Synetors.Reports.Instance.Page;
namespace Synetors.Controls.Reports
{
    using Synetors.Models.Presentation;
    using Synetors.Reports.Logging;

    internal class ReportPrintService : IReportPrintService
    {
        private readonly ILogger _log;
        private readonly IReportProcessor _reportProcessor;
        /// <summary>
        /// Reused for every page range request; GetPagesDoWork replaces its Result and AsyncError
        /// handlers on each job.
        /// </summary>
        private readonly IAsyncReportProcessorAction<IEnumerable<Page>> _getPageRangeCallback = new AsyncReportProcessorAction<IEnumerable<Page>>();
        private readonly Func<Page, RenderedObject> _renderingFunction;
        /// <summary>
        /// Recreated by each PrintWithDialog call; holds the fetched pages and their downloaded
        /// images until the job prints.
        /// </summary>
        private ReportToPrint _reportToPrint;
        private PrintDocument _printDocument;
        /// <summary>
        /// True from just before PrintDocument.Print until ClosePrintDialog runs, so
        /// PrintDialogClosed fires once per opened dialog.
        /// </summary>
        private bool _printDialogOpen;
        /// <summary>
        /// Set by Cancel and cleared only at the start of PrintWithDialog; while it is true, the
        /// raisers that check it do nothing.
        /// </summary>
        private bool _printCancelled;
        /// <summary>
        /// Keeps the scaling question to one prompt per job; PrintWithDialog resets it.
        /// </summary>
        private bool _scalingConfirmed;
        /// <summary>
        /// Set when SetPageVisual has already raised PrintFinished, so PrintDocumentEndPrint does
        /// not raise it a second time.
        /// </summary>
        private bool _printFinishedRaised;
        /// <summary>
        /// Number of the page the next PrintPage call expects to print; together with
        /// _printedPageCount it decides whether a page is rendered.
        /// </summary>
        private int _currentPrintPage;
        private int _printedPageCount;
        private int _nextPageNumber;
        private PageSettingsData _pageSettingsData;
        /// <summary>
        /// Single container reused as PageVisual for every page; its children are cleared before
        /// each page is added.
        /// </summary>
        private readonly StackPanel _visualRoot = new StackPanel();

        public ReportPrintService(IReportProcessor reportProcessor, Func<Page, RenderedObject> renderingFunction, IDictionary<string, object> viewerSettings)
        {
            DataContract.NotNull(reportProcessor, "reportProcessor");
            DataContract.NotNull(renderingFunction, "renderingFunction");

            _reportProcessor = reportProcessor;
            _renderingFunction = renderingFunction;
            _log = LogManager.GetLogger(new[] { "Viewer", "Print" });

            // Without settings both styles stay null and the dialogs keep their default look.
            if (viewerSettings == null)
            {
                return;
            }

            object confirmationDialogStyle;
            if (viewerSettings.TryGetValue("ConfirmationDialogStyle", out confirmationDialogStyle))
            {
                // A value that is not a Style becomes null here, which again leaves the default
                // style.
                ConfirmationDialogStyle = confirmationDialogStyle as Style;
            }

            object childWindowStyle;
            if (viewerSettings.TryGetValue("ChildWindowStyle", out childWindowStyle))
            {
                ChildWindowStyle = childWindowStyle as Style;
            }
        }

        public void PrintWithDialog(PageSettingsData pageSettingsData)
        {
            // Cleared first, because every raiser below returns early while it is set.
            _printCancelled = false;
            RaisePrintPreparingStarted();
            _pageSettingsData = pageSettingsData;
            // Reports page 0 of 0 so listeners can reset their progress before any page arrives.
            RaiseReportToPrintPageReady(0, 0);
            _reportToPrint = new ReportToPrint(_renderingFunction);
            _reportToPrint.PageReady += ReportToPrintPageReady;

            var worker = new BackgroundWorker();
            // Counters start at 1 and 0, the pair PrintDocumentPrintPage needs before it will
            // print page 1.
            _currentPrintPage = 1;
            _printedPageCount = 0;
            _scalingConfirmed = false;
            _printFinishedRaised = false;
            worker.DoWork += GetPagesDoWork;
            worker.RunWorkerCompleted += GetPagesRunWorkerCompleted;
            // Fetching pages and images runs off the UI thread; GetPagesRunWorkerCompleted
            // continues once the work ends.
            worker.RunWorkerAsync();
        }

        private void GetPagesDoWork(object sender, DoWorkEventArgs e)
        {
            // Blocks this worker thread until the asynchronous page range request answers through
            // either callback.
            ManualResetEvent mre = new ManualResetEvent(false);

            _getPageRangeCallback.Result = pages =>
                                               {
                                                   _reportToPrint.AddPages(pages);
                                                   mre.Set();
                                               };

            // The error is stored in e.Result so the completed handler can tell this case apart,
            // and it is reported on the UI thread.
            _getPageRangeCallback.AsyncError = error =>
                                                   {
                                                       e.Result = error;
                                                       mre.Set();
                                                       Action action = () => RaisePrintPreparingFinished(error);
                                                       action.DoInUiThread(exception => exception);
                                                   };

            // "*" is passed as the range; the Result callback receives the pages to add.
            _reportProcessor.GetPageRange("*", _getPageRangeCallback);
            mre.WaitOne();
            // Downloads images page by page on this worker thread, raising PageReady for each one.
            _reportToPrint.RetrieveImages();
        }

        private void GetPagesRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A job cancelled while pages were fetched ends here without further events.
            if (_printCancelled)
            {
                return;
            }

            if (e.Error != null)
            {
                // An exception thrown inside GetPagesDoWork itself.
                RaisePrintPreparingFinished(e.Error);
                return;
            }

            // An error from the page range request was already reported by its callback.
            if (e.Result != null)
            {
                return;
            }

            // Stays true unless OK is clicked, so closing the window any other way reports
            // preparing as cancelled.
            bool cancelled = true;  
            ChildWindow childWindow = new ChildWindow
            {
                Title = SR.ConfirmationTitle
            };

            if (ChildWindowStyle != null)
            {
                childWindow.Style = ChildWindowStyle;
            }
            
            childWindow.Closed += (cancelSender, args) => 
                {
                    if (cancelled)
                    {
                        RaisePrintPreparingFinished(true);
                    }
                };

            ConfirmationDialog confirmationDialog = new ConfirmationDialog
                {
                    Message = SR.PrintConfirmationMessage
                };

            if (ConfirmationDialogStyle != null)
            {
                confirmationDialog.Style = ConfirmationDialogStyle;
            }

            confirmationDialog.OkClicked += (okSender, args) =>
            {
                // Cleared before Close so the Closed handler does not also report a cancel.
                cancelled = false;
                childWindow.Close();
                RaisePrintPreparingFinished(false);
                _printDocument = new PrintDocument();
                _printDocument.PrintPage += PrintDocumentPrintPage;
                _printDocument.EndPrint += PrintDocumentEndPrint;
                _printDocument.BeginPrint += PrintDocumentBeginPrint;
                // Print shows the print dialog: the job begins once it is accepted, and ends at
                // once when it is cancelled.
                _printDialogOpen = true;
                if (PrintDialogOpened != null)
                {
                    PrintDialogOpened(this, EventArgs.Empty);
                }
                // The report definition name is passed as the document name of the print job.
                _printDocument.Print(_reportProcessor.ReportDefinition.Name);
            };

            confirmationDialog.CancelClicked += (okSender, args) =>
            {
                childWindow.Close();              
            };

            childWindow.Content = confirmationDialog;

            childWindow.Show();
        }

        private void PrintDocumentBeginPrint(object sender, BeginPrintEventArgs e)
        {
            // Accepting the print dialog begins the job, so the dialog is reported closed without
            // cancel.
            ClosePrintDialog(false);
            RaisePrintStartedEvent();
        }

        private void PrintDocumentPrintPage(object sender, PrintPageEventArgs e)
        {
            // After Cancel the job is told there are no more pages.
            if (_printCancelled)
            {
                e.HasMorePages = false;
                RaisePrintFinishedEvent(true);
                return;
            }

            // Page N is rendered only when exactly N-1 pages were counted. At start, current is 1
            // and printed is 0, so next is 1; page 1 prints and they become 2 and 1. If
            // SetPageVisual stops without counting (null page, declined scaling or an exception),
            // current still moves to 2 while next stays 1, and later calls render nothing.
            _nextPageNumber = _printedPageCount + 1;
            if (_currentPrintPage == _nextPageNumber)
            {
                SetPageVisual(_nextPageNumber, e);
                _currentPrintPage++;
            }
        }

        private void PrintDocumentEndPrint(object sender, EndPrintEventArgs e)
        {
            // A job that ends without having begun was cancelled in the print dialog.
            ClosePrintDialog(true);
            // Zeroed counters make any later PrintPage call render nothing until PrintWithDialog
            // resets them, since next becomes 1 and current is 0.
            _currentPrintPage = 0;
            _printedPageCount = 0;
            // SetPageVisual already raised PrintFinished for a declined scaling prompt or an
            // exception.
            if (_printFinishedRaised)
            {
                return;
            }

            if (e.Error != null)
            {
                RaisePrintFinishedEvent(e.Error);
                return;
            }

            RaisePrintFinishedEvent(false);
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Need to catch generic Exception here.")]
        private void SetPageVisual(int pageToPrintNumber, PrintPageEventArgs e)
        {
            try
            {
                // Page numbers are 1-based; an out-of-range number yields null and ends the job
                // below.
                var renderedPage = _reportToPrint.GetRenderedPage(pageToPrintNumber) as FrameworkElement;

                // In case last page was removed - complete print process. 
                if (renderedPage == null)
                {
                    e.HasMorePages = false;
                    return;
                }
                
                _visualRoot.Children.Clear();
                _visualRoot.Children.Add(renderedPage);
                _visualRoot.HorizontalAlignment = HorizontalAlignment.Center;
                e.PageVisual = _visualRoot;
                // Images fetched during preparation are pushed into the image controls of this
                // freshly rendered page.
                var imageRendererControls = renderedPage.FindVisualChildren<ImageRendererControl>();
                _reportToPrint.SetDownloadedImages(imageRendererControls);

                // Scaling branch.
                if (decimal.Truncate((decimal)e.PrintableArea.Width) < decimal.Truncate((decimal)_pageSettingsData.OrientedWidth)
                    || decimal.Truncate((decimal)e.PrintableArea.Height) < decimal.Truncate((decimal)_pageSettingsData.OrientedHeight))
                {
                    // Reached when the truncated printable width or height is below the oriented
                    // page size; 767.9 against 767.2 truncates to 767 for both and counts as
                    // fitting. The user is asked only once per job.
                    if (!_scalingConfirmed)
                    {
                        var confirmationResult = MessageBox.Show(SR.PageSettingsScalingConfirmationMsg, SR.PageSettingsConfirmationTitle, MessageBoxButton.OKCancel);
                        if (confirmationResult == MessageBoxResult.Cancel)
                        {
                            // Declining stops the job, and the flag keeps PrintDocumentEndPrint
                            // from reporting it again.
                            e.HasMorePages = false;
                            RaisePrintFinishedEvent(true);
                            _printFinishedRaised = true;
                            return;
                        }
                        
                        _scalingConfirmed = true;
                    }

                    // One factor for both axes keeps the aspect ratio: printable 760 by 1000 for
                    // an 816 by 1056 page gives 0.931 and 0.947, so 0.931 is used.
                    double widthRatio = e.PrintableArea.Width / renderedPage.Width;
                    double heightRatio = e.PrintableArea.Height / renderedPage.Height;
                    var scale = new ScaleTransform();
                    double minRatio = Math.Min(widthRatio, heightRatio);
                    scale.ScaleX = minRatio;
                    scale.ScaleY = minRatio;
                    renderedPage.RenderTransform = scale;
                }

                // Layout is done at the unscaled page size; the render transform shrinks only the
                // drawn result.
                _visualRoot.Measure(new Size(renderedPage.Width, renderedPage.Height));
                _visualRoot.Arrange(new Rect(0, 0, renderedPage.Width, renderedPage.Height));
                _visualRoot.UpdateLayout();
                _printedPageCount++;
                // With 3 pages, the third call makes the count 3 and HasMorePages false, ending
                // the job.
                e.HasMorePages = _printedPageCount < _reportToPrint.PagesCount;
            }
            catch (Exception exc)
            {
                // Unsubscribe from event in case there is exception.
                _printDocument.PrintPage -= PrintDocumentPrintPage;
                // The flag keeps PrintDocumentEndPrint from raising PrintFinished a second time
                // for this failure.
                RaisePrintFinishedEvent(exc);
                _printFinishedRaised = true;
            }
        }

        public void Cancel()
        {
            // Stops image retrieval and pending downloads, then silences the raisers that check
            // the flag.
            _reportToPrint.Cancel();
            _printCancelled = true;
        }

        private void ClosePrintDialog(bool canceled)
        {
            // Lets each opened dialog be reported closed once, whether BeginPrint or EndPrint gets
            // here first.
            if (!_printDialogOpen)
            {
                return;
            }
            _printDialogOpen = false;
            if (PrintDialogClosed != null)
            {
                PrintDialogClosed(this, new PrintServicePrintDialogClosedEventArgs(canceled));
            }
        }

        private void RaisePrintStartedEvent()
        {
            if (_printCancelled)
            {
                return;
            }

            _log.Info("Print Started.");
            if (PrintStarted != null)
            {
                PrintStarted(this, new PrintServiceStartedEventArgs());
            }
        }

        private void RaisePrintFinishedEvent(bool cancelled)
        {
            if (_printCancelled)
            {
                return;
            }

            _log.Info(string.Format(CultureInfo.CurrentCulture, "Print Finished: Cancelled {0}", cancelled));
            if (PrintFinished != null)
            {
                PrintFinished(this, new PrintServiceFinishedEventArgs(cancelled));
            }
        }

        private void RaisePrintFinishedEvent(Exception error)
        {
            if (_printCancelled)
            {
                return;
            }

            _log.Error("Print Finished: Error occurred while printing.", error);
            if (PrintFinished != null)
            {
                PrintFinished(this, new PrintServiceFinishedEventArgs(error));
            }
        }

        private void RaisePrintPreparingStarted()
        {
            if (_printCancelled)
            {
                return;
            }

            _log.Info("Print Preparing Started.");
            if (PreparingStarted != null)
            {
                PreparingStarted(this, new PrintServicePreparingStartedEventArgs());
            }
        }

        /// <summary>
        /// Unlike the other raisers, this one does not check the cancel flag, so a cancel from the
        /// confirmation window is still reported.
        /// </summary>
        private void RaisePrintPreparingFinished(bool cancelled)
        {
            _log.Info(string.Format(CultureInfo.CurrentCulture, "Print Preparing Finished: Cancelled {0}", cancelled));
            if (PreparingFinished != null)
            {
                PreparingFinished(this, new PrintServicePreparingFinishedEventArgs(cancelled));
            }
        }

        private void RaisePrintPreparingFinished(Exception error)
        {
            if (_printCancelled)
            {
                return;
            }

            _log.Error("Print Preparing Finished: Error occurred while getting pages.", error);
            if (PreparingFinished != null)
            {
                PreparingFinished(this, new PrintServicePreparingFinishedEventArgs(error));
            }
        }

        private void RaiseReportToPrintPageReady(int pageNumber, int totalPages)
        {
            if (_printCancelled)
            {
                return;
            }
            
            _log.Info(string.Format(CultureInfo.CurrentCulture, "Preparing Page Ready: Page Number {0} - TotalPages {1}", pageNumber, totalPages));
            if (PageReady != null)
            {
                PageReady(this, new PrintServicePageReadyEventArgs(pageNumber, totalPages));
            }
        }

        // Here only to raise the event and forward it.
        private void ReportToPrintPageReady(object sender, PrintServicePageReadyEventArgs e)
        {
            if (_printCancelled)
            {
                return;
            }

            _log.Info(string.Format(CultureInfo.CurrentCulture, "Preparing Page Ready: Page Number {0} - TotalPages {1}", e.PageNumber, e.TotalPages));
            if (PageReady != null)
            {
                PageReady(this, e);
            }
        }

        #region IReportPrintService Members

        public event EventHandler<PrintServicePreparingStartedEventArgs> PreparingStarted;

        public event EventHandler<PrintServicePreparingFinishedEventArgs> PreparingFinished;

        public event EventHandler<PrintServiceStartedEventArgs> PrintStarted;

        public event EventHandler<PrintServiceFinishedEventArgs> PrintFinished;

        public event EventHandler<PrintServicePageReadyEventArgs> PageReady;

        public event EventHandler<EventArgs> PrintDialogOpened;
        
        public event EventHandler<PrintServicePrintDialogClosedEventArgs> PrintDialogClosed;
        #endregion

        /// <summary>
        /// Optional style from the viewer settings, applied to the confirmation child window when
        /// not null.
        /// </summary>
        internal Style ChildWindowStyle { get; set; }

        internal Style ConfirmationDialogStyle { get; set; }
    }

    /// <summary>
    /// Holds the pages of one print job, downloads their images ahead of printing and renders a
    /// single page on demand with the supplied function.
    /// </summary>
    internal class ReportToPrint
    {
        readonly Func<Page, RenderedObject> _pageRenderingFunction;
        readonly List<Page> _pagesToRender = new List<Page>();
        private readonly ImagesDownloader _imagesDownloader = new ImagesDownloader();

        public ReportToPrint(Func<Page, RenderedObject> pageRenderingFunction)
        {
            _pageRenderingFunction = pageRenderingFunction;
        }

        public event EventHandler<PrintServicePageReadyEventArgs> PageReady;

        public void RetrieveImages()
        {
            foreach (Page page in _pagesToRender)
            {
                // Checked before each page, so Cancel takes effect between pages.
                if (IsCancelled)
                {
                    return;
                }

                var imageFinderVisitor = new ImageFinderVisitor(page);
                imageFinderVisitor.VisitEnter();
                IEnumerable<Synetors.Reports.Instance.Image> foundImages = imageFinderVisitor.FoundImages;
                // Pages without images skip the downloader but still report ready.
                if (foundImages.Count() > 0)
                {
                    _imagesDownloader.DownloadImages(foundImages);
                }

                // Reports the page's own number against the total page count, for example page 2
                // of 5.
                RaisePageReadyEvent(page.PageNumber, _pagesToRender.Count);
            }
        }

        public void AddPages(IEnumerable<Page> pages)
        {
            _pagesToRender.AddRange(pages);
        }

        public int PagesCount
        {
            get { return _pagesToRender.Count; }
        }

        public UIElement GetRenderedPage(int pageNumber)
        {
            // For 5 pages only 1 to 5 are valid; 0 or 6 return null.
            if (pageNumber > _pagesToRender.Count || pageNumber < 1)
            {
                return null;
            }

            var pageToRender = _pagesToRender[pageNumber - 1];    
            var renderedObject = _pageRenderingFunction(pageToRender);
            var imageFinderVisitor = new ImageFinderVisitor(pageToRender);
            imageFinderVisitor.VisitEnter();
            // Each image found on the page is looked up in the rendered output, and its ImageView,
            // when present, is set to render explicitly.
            foreach (Synetors.Reports.Instance.Image downloadedImage in imageFinderVisitor.FoundImages)
            {
                var imageView = renderedObject.ToUIElement(downloadedImage).FirstOrDefault() as ImageView;
                if (imageView != null)
                {
                    imageView.RenderExplicitly = true;
                }
            }

            return renderedObject.Representation;
        }

        public void SetDownloadedImages(IEnumerable<ImageRendererControl> imageRendererControls)
        {
            // Nothing was downloaded, so the controls keep their own sources.
            if (_imagesDownloader.DownloadedImagesCount <= 0)
            {
                return;
            }

            foreach (ImageRendererControl imageRendererControl in imageRendererControls)
            {
                // Only controls whose model is a report image get a downloaded source.
                var image = imageRendererControl.Model as Synetors.Reports.Instance.Image;
                
                if (image != null)
                {
                    var downloadResult = _imagesDownloader.GetDownloadedImageResult(image);
                    imageRendererControl.SetSource(downloadResult);
                }
            }
        }

        public void CleanDownloadedImages()
        {
            _imagesDownloader.CleanDownloadedImages();
        }

        public void Cancel()
        {
            IsCancelled = true;
            // Sets the flag read by RetrieveImages, then cancels downloads still pending.
            _imagesDownloader.CancelPendingDownloads();
        }

        public bool IsCancelled { get; private set; }

        #region EventRasiing

        private void RaisePageReadyEvent(int pageNumber, int totalPages)
        {
            if (PageReady != null)
            {
                PageReady(this, new PrintServicePageReadyEventArgs(pageNumber, totalPages));
            }
        }

        #endregion
    }
}

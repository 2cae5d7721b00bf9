/*
 * Hosts a report inside a templated WPF control and hands rendering, paging, parameter loading,
 * export and printing to an IViewerStateMachine created in the constructor, which calls back
 * through the internal Notify, toolbar, Render and SetVisualState methods. OnApplyTemplate
 * resolves the named template parts and builds a canvas stack inside the report panel: a scroll
 * helper sized to the zoomed content, a margin container scaled by a ScaleTransform, and a page
 * container holding the rendered page. Dependency property callbacks pass setting, page and zoom
 * changes on to the state machine or to the layout helpers AdjustMargins, ApplyPageFit and
 * AdjustViewport. The state machine is told the visuals are ready only after both OnApplyTemplate
 * and the Loaded event have run, in either order, with _lock guarding that handshake. In design
 * mode the state machine, renderer and parameters view model are never created, so almost every
 * member returns early there.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Threading;
using Synetors.Controls.Reports.Primitives;
using Synetors.Models.Data;
using Synetors.Models.Presentation;
using Synetors.Reports;
using Synetors.Reports.Client;
using Synetors.Reports.DataMappings;
using Synetors.Reports.Engine;
using Synetors.Reports.Expressions;
using Synetors.Reports.Instance;

using Page = Synetors.Reports.Instance.Page;
using ErrorEventArgs = Synetors.Reports.ErrorEventArgs;
using Thickness = System.Windows.Thickness;
using Visibility = System.Windows.Visibility;
namespace Synetors.Controls.Reports
{
    /// <summary>
    /// Control for viewing Synetors Report Definition (*.igrd).
    /// </summary>
    [TemplatePart(Name = EmbeddedToolBar, Type = typeof(ReportViewerToolBar))]
    [TemplatePart(Name = DocumentPlaceHolder, Type = typeof(Grid))]
    [TemplatePart(Name = ReportPanelPlaceHolder, Type = typeof(Grid))]
    [TemplatePart(Name = ScvReportPanel, Type = typeof(ScrollViewer))]
    [TemplatePart(Name = ParametersPanePlaceHolder, Type = typeof(ReportParametersPaneControl))]
    [TemplatePart(Name = ExportPanel, Type = typeof(ExportProgressControl))]
    [TemplatePart(Name = TbkPreparingToPrint, Type = typeof(TextBlock))]
    [TemplatePart(Name = BtnCancelPrinting, Type = typeof(Button))]
    [TemplatePart(Name = ReportViewerError, Type = typeof(ReportViewerError))]
    [TemplateVisualState(Name = VisualEmptyState, GroupName = VisualNormalStateGroup)]
    [TemplateVisualState(Name = VisualStartedState, GroupName = VisualNormalStateGroup)]
    [TemplateVisualState(Name = VisualLoadingState, GroupName = VisualNormalStateGroup)]
    [TemplateVisualState(Name = VisualParametersCollapsedState, GroupName = VisualParametersStateGroup)]
    [TemplateVisualState(Name = VisualParametersExpandedState, GroupName = VisualParametersStateGroup)]
    [TemplateVisualState(Name = VisualExportingCollapsedState, GroupName = VisualExportingStateGroup)]
    [TemplateVisualState(Name = VisualExportingExpandedState, GroupName = VisualExportingStateGroup)]
    [TemplateVisualState(Name = VisualLoadedState, GroupName = VisualNormalStateGroup)]
    [TemplateVisualState(Name = VisualPrintingState, GroupName = VisualNormalStateGroup)]
    [TemplateVisualState(Name = VisualNonFatalErrorOccurredState, GroupName = VisualNormalStateGroup)]
    [TemplateVisualState(Name = VisualFatalErrorOccurredState, GroupName = VisualNormalStateGroup)]
    [TemplateVisualState(Name = VisualPreparingToPrintState, GroupName = VisualNormalStateGroup)]
    public sealed class XamReportViewer : Control
    {
        #region Constants

        // ReSharper disable MemberCanBePrivate.Global
        internal const string VisualEmptyState = "Empty";
        // Names passed to VisualStateManager.GoToState; each one must match a state in the control
        // template, or GoToState finds no state and the look does not change.
        internal const string VisualStartedState = "Started";
        internal const string VisualLoadingState = "Loading";
        internal const string VisualParametersCollapsedState = "ParametersCollapsed";
        internal const string VisualParametersExpandedState = "ParametersExpanded";
        internal const string VisualExportingCollapsedState = "ExportingCollapsed";
        internal const string VisualExportingExpandedState = "ExportingExpanded";
        internal const string VisualLoadedState = "Loaded";
        internal const string VisualPrintingState = "Printing";
        internal const string VisualNonFatalErrorOccurredState = "NonFatalErrorOccurred";
        internal const string VisualFatalErrorOccurredState = "FatalErrorOccurred";
        internal const string VisualPreparingToPrintState = "PreparingToPrint";

        // ReSharper restore MemberCanBePrivate.Global
        private const string VisualNormalStateGroup = "NormalStates";
        // The parameters and exporting groups run alongside the normal group, so SetVisualState
        // does not record their states as the current or previous state.
        private const string VisualParametersStateGroup = "ParametersPaneStates";
        private const string VisualExportingStateGroup = "ExportingPanelStates";
        // Element names looked up with FindName on the main panel in OnApplyTemplate; the first
        // six must exist or OnApplyTemplate throws, while the print text block and cancel button
        // may be missing.
        private const string DocumentPlaceHolder = "MainPanel";
        private const string ReportPanelPlaceHolder = "ReportPanel";
        private const string ParametersPanePlaceHolder = "ParametersPane";
        private const string ScvReportPanel = "ScvReportPanel";
        private const string EmbeddedToolBar = "EmbeddedToolBar";
        private const string ReportViewerError = "ReportViewerError";
        private const string ExportPanel = "ExportPanel";
        private const string TbkPreparingToPrint = "TbkPreparingToPrint";
        private const string BtnCancelPrinting = "BtnCancelPrinting";

        // Zoom limits in percent; OnZoomScaleChanged pulls any value outside 10..250 back to the
        // nearer limit, so the smallest scale factor is 0.1 and the largest 2.5.
        private const int MinZoomValue = 10;
        private const int MaxZoomValue = 250;
        // Step handed to the toolbar zoom slider for each Ctrl+wheel notch, plus for wheel up and
        // minus for wheel down.
        private const double MouseWheelFactor = 5.0;
        // Pixels scrolled for each plain or Shift wheel notch in ViewerMouseWheel.
        private const double ScrollFactor = 50.0;
        // Name of a RectangleGeometry in the template that MainPanelLayoutUpdated resizes to the
        // viewer's size on every layout pass.
        private const string ClippingGeometry = "ClippingGeometry";

        #endregion // Constants

        #region ZoomScale

        /// <summary>
        /// Identifies the <see cref="ZoomScale"/> dependency property 
        /// </summary>
        public static readonly DependencyProperty ZoomScaleProperty =
            DependencyProperty.Register("ZoomScale", typeof(int), typeof(XamReportViewer),
                                        new PropertyMetadata(100, OnZoomScaleChanged));

        /// <summary>
        /// Invoked when the value of the <see cref="ZoomScale"/> property changes.
        /// </summary>
        [LocalizedDescription("ZoomScaleEventDescription")]
        [LocalizedCategory("ViewerEvents")]
        [Browsable(true)]
        public event EventHandler<EventArgs> ZoomScaleChanged;

        /// <summary>
        /// Gets or sets the scale factor to zoom into the rendered <see cref="Report"/> document.
        /// </summary>
        /// <remarks>The default value is 100 (i.e. no zooming).</remarks>
        [LocalizedDescription("ZoomScaleDescription")]
        [LocalizedCategory("SettingsCategory")]
        [Browsable(true)]
        public int ZoomScale
        {
            get
            {
                return (int)GetValue(ZoomScaleProperty);
            }
            set
            {
                SetValue(ZoomScaleProperty, value);
            }
        }

        // Clamps the new zoom, raises ZoomScaleChanged once, rescales the content through
        // AdjustViewport and then moves the scroll offsets so the view keeps roughly the same
        // place in the larger or smaller content. For example, a horizontal offset of 200 with a
        // scroll helper 1600 wide after the change and a report panel 800 wide scrolls to 200 *
        // 1600 / 800 = 400.
        private static void OnZoomScaleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewer = (XamReportViewer)d;
            var oldZoomScale = (int)e.OldValue;
            var newZoomScale = (int)e.NewValue;
            // The offsets are read before AdjustViewport resizes the scroll helper, so they still
            // belong to the old zoom.
            var offsetX = viewer._scvReportPanel != null ? viewer._scvReportPanel.HorizontalOffset : 0.0;
            var offsetY = viewer._scvReportPanel != null ? viewer._scvReportPanel.VerticalOffset : 0.0;
            // The panel height and width are the report panel's, even though the guard tests the
            // scroll viewer. Both are used as divisors below, so a zero size gives an infinite or
            // NaN offset.
            var panelHeight = viewer._scvReportPanel != null ? viewer._reportPanel.ActualHeight : 0.0;
            var panelWidth = viewer._scvReportPanel != null ? viewer._reportPanel.ActualWidth : 0.0;

            // Monitor locks are reentrant, so the nested ZoomScale set below comes back into this
            // callback on the same thread and takes the lock again without blocking.
            lock (viewer._lock)
            {
                if (oldZoomScale != newZoomScale)
                {
                    // A value outside the range is never reported. The nested set triggers a
                    // second callback, which does not raise ZoomScaleChanged while the flag is
                    // set; the event is raised here afterwards for the clamped value.
                    if (newZoomScale < MinZoom || newZoomScale > MaxZoom)
                    {
                        // Trace for a value of 300: this call sets the flag and writes 250, the
                        // nested callback sees 300 to 250, finds it in range but flagged and
                        // raises nothing, then runs its own AdjustViewport; back here the flag is
                        // cleared and the event is raised once, and 250 is the stored value.
                        viewer._changingZoomDemarcationFlag = true;
                        if (newZoomScale < MinZoom)
                        {
                            viewer.ZoomScale = MinZoom;
                        }
                        else if (newZoomScale > MaxZoom)
                        {
                            viewer.ZoomScale = MaxZoom;
                        }
                        viewer._changingZoomDemarcationFlag = false;
                        // ZoomScaleChanged is always raised with null event arguments, so handlers
                        // must read ZoomScale from the sender instead of the arguments.
                        if (viewer.ZoomScaleChanged != null)
                        {
                            viewer.ZoomScaleChanged(viewer, null);
                        }
                    }
                    else if (!viewer._changingZoomDemarcationFlag)
                    {
                        if (viewer.ZoomScaleChanged != null)
                        {
                            viewer.ZoomScaleChanged(viewer, null);
                        }
                    }
                }
            }

            // This runs even when the value was clamped or did not change, so the scale transform
            // and scroll helper size always follow the stored ZoomScale.
            viewer.AdjustViewport();
            // Before the template is applied the panels are null, and the scroll helper's Width
            // and Height stay NaN until AdjustMargins has given the margin container an explicit
            // size, so the scroll offsets are only moved once there is laid-out content.
            if (viewer._scrollHelperPanel == null ||
                viewer._scvReportPanel == null ||
                double.IsNaN(viewer._scrollHelperPanel.Width) ||
                double.IsNaN(viewer._scrollHelperPanel.Height))
            {
                return;
            }
            // The old offset is scaled by the ratio of the new scroll helper size to the report
            // panel size measured before the change.
            viewer._scvReportPanel.ScrollToHorizontalOffset(offsetX * viewer._scrollHelperPanel.Width / panelWidth);
            viewer._scvReportPanel.ScrollToVerticalOffset(offsetY * viewer._scrollHelperPanel.Height / panelHeight);
        }

        // Handler for the Canceled event of the export progress panel; CancelExport ignores it
        // when nothing is being exported.
        private void OnExportControlCancelClick(object sender, EventArgs e)
        {
            CancelExport();
        }

        #endregion // ZoomScale

        #region AvailableExportFormats

        /// <summary>
        /// Gets the available export formats of the viewer.
        /// </summary>
        /// <returns>Collection of the available export formats of the viewer.</returns>
        public static IEnumerable<string> AvailableExportFormats
        {
            get
            {
                // A new array is built on each read, so a caller that changes its copy does not
                // change what the next caller gets.
                return new[] { "PDF", "XLS", "XLSX" };
            }
        }

        #endregion // AvailableExportFormats

        #region RenderSettings

        /// <summary>
        /// Identifies the <see cref="RenderSettings"/> dependency property 
        /// </summary>
        public static readonly DependencyProperty RenderSettingsProperty =
            DependencyProperty.Register("RenderSettings", typeof(ViewerRenderSettings), typeof(XamReportViewer),
                                        new PropertyMetadata(OnRenderSettingsChanged));

        /// <summary>
        /// Gets or sets the rendering settings of the current report document.
        /// </summary>
        /// <remarks>These are the settings used to get and render the <see cref="XamReportViewer"/> content.</remarks>
        [LocalizedCategory("SettingsCategory")]
        [LocalizedDescription("RenderSettingsDescription")]
        [Browsable(true)]
        public ViewerRenderSettings RenderSettings
        {
            get
            {
                return (ViewerRenderSettings)GetValue(RenderSettingsProperty);
            }
            set
            {
                SetValue(RenderSettingsProperty, value);
            }
        }

        // Moves the PropertyChanged and DataReady subscriptions from the old settings object to
        // the new one and pushes the new object's values into the state machine by replaying
        // property change notifications, then sets the processing mode from the settings type. A
        // settings object that is neither client nor server settings is subscribed to but pushes
        // nothing and leaves the processing mode as it was.
        private static void OnRenderSettingsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewer = (XamReportViewer)d;
            var oldSettings = e.OldValue as ViewerRenderSettings;
            var newSettings = e.NewValue as ViewerRenderSettings;
            // ViewerStateMachine is null in design mode, so every line below would fail there.
            if (viewer.IsInDesignMode())
            {
                return;
            }
            // Clearing SubmitClicked makes the next Refresh call go through RenderReport and read
            // the bound Parameters again, instead of reusing values submitted for the previous
            // settings.
            viewer.SubmitClicked = false;
            // The page settings belong to the previous report, so they are dropped before the new
            // settings are applied.
            viewer.ViewerStateMachine.CurrentPageSettingsData = null;
            // Unsubscribing from the old object keeps a settings object that has been replaced
            // from still driving this viewer through its PropertyChanged or DataReady events.
            if (oldSettings != null)
            {
                oldSettings.PropertyChanged -= viewer.RenderSettingsPropertyChanged;
                viewer.UnsubscribeDataReadyNotification(oldSettings);
            }
            if (newSettings != null)
            {
                newSettings.PropertyChanged += viewer.RenderSettingsPropertyChanged;
                // _lock is held for the whole replay, so it cannot run at the same time as a zoom
                // callback or the template and Loaded readiness handshake.
                lock (viewer._lock)
                {
                    // The state machine sees this flag raised for the whole replay; the finally
                    // block lowers it even when one of the setters throws.
                    viewer.ViewerStateMachine.ChangingSettingsDemarcationFlag = true;
                    if (viewer._selectedParameterValues != null)
                    {
                        viewer._selectedParameterValues.Clear();
                    }
                    // Clearing the selected parameter values before the replay means a Refresh
                    // after a settings change never sends parameter values picked for the old
                    // report.
                    try
                    {
                        // For client settings the definition URI is pushed before the data
                        // sources; for server settings the endpoint is pushed before the
                        // definition URI, and in both cases the processing mode is set last.
                        if (newSettings is ClientRenderSettings)
                        {
                            viewer.RenderSettingsPropertyChanged(viewer, new PropertyChangedEventArgs("DefinitionUri"));
                            viewer.RenderSettingsPropertyChanged(viewer, new PropertyChangedEventArgs("DataSources"));
                            viewer.ViewerStateMachine.ProcessingMode = ReportProcessingMode.InMemory;
                        }
                        else if (newSettings is ServerRenderSettings)
                        {
                            viewer.RenderSettingsPropertyChanged(viewer, new PropertyChangedEventArgs("ServiceEndpointUri"));
                            viewer.RenderSettingsPropertyChanged(viewer, new PropertyChangedEventArgs("DefinitionUri"));
                            viewer.ViewerStateMachine.ProcessingMode = ReportProcessingMode.Server;
                        }
                    }
                    finally
                    {
                        viewer.ViewerStateMachine.ChangingSettingsDemarcationFlag = false;
                    }
                }
            }
        }

        #endregion // RenderSettings

        #region AutoRender

        /// <summary>
        /// Identifies the <see cref="AutoRender"/> dependency property 
        /// </summary>
        public static readonly DependencyProperty AutoRenderProperty =
            DependencyProperty.Register("AutoRender", typeof(bool), typeof(XamReportViewer),
                                        new PropertyMetadata(true, OnAutoRenderChanged));

        /// <summary>
        /// Gets or sets a value indicating if the current report document should be rendered automatically.
        /// </summary>
        /// <remarks>The default value is true. This property should be set to true if automatic rendering of the report is desired.</remarks>
        [LocalizedCategory("SettingsCategory")]
        [LocalizedDescription("AutoRenderDescription")]
        [Browsable(true)]
        public bool AutoRender
        {
            get
            {
                return (bool)GetValue(AutoRenderProperty);
            }
            set
            {
                SetValue(AutoRenderProperty, value);
            }
        }

        // Setting AutoRender to false has no further effect here because ApplyAutoRender returns
        // at once; setting it to true asks the state machine to auto-render straight away.
        private static void OnAutoRenderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewer = (XamReportViewer)d;
            viewer.ApplyAutoRender();
        }

        #endregion // AutoRender

        #region PageFit

        /// <summary>
        /// Identifies the <see cref="PageFit"/> dependency property 
        /// </summary>
        public static readonly DependencyProperty PageFitProperty =
            DependencyProperty.Register("PageFit", typeof(PageFit), typeof(XamReportViewer),
            new PropertyMetadata(Reports.PageFit.ZoomScale, OnPageFitChanged));

        /// <summary>
        /// Gets or sets a value indicating the report fitting in the <see cref="XamReportViewer"/>.
        /// </summary>
        /// <remarks>The default value is <see cref="Reports.PageFit.ZoomScale"/>.</remarks>
        [LocalizedCategory("SettingsCategory")]
        [LocalizedDescription("PageFitDescription")]
        [Browsable(true)]
        public PageFit PageFit
        {
            get
            {
                return (PageFit)GetValue(PageFitProperty);
            }
            set
            {
                SetValue(PageFitProperty, value);
            }
        }

        // PageFit.Width and PageFit.Page recompute ZoomScale at once; switching back to
        // PageFit.ZoomScale keeps the current zoom.
        private static void OnPageFitChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewer = (XamReportViewer)d;
            viewer.ApplyPageFit();
        }

        #endregion // PageFit

        #region PageMargin

        /// <summary>
        /// Identifies the <see cref="PageMargin"/> dependency property 
        /// </summary>
        public static readonly DependencyProperty PageMarginProperty =
            DependencyProperty.Register("PageMargin", typeof(Thickness), typeof(XamReportViewer),
                                        new PropertyMetadata(new Thickness(20.0), OnPageMarginChanged));

        /// <summary>
        /// Gets or sets the margin of the page.
        /// </summary>
        public Thickness PageMargin
        {
            get
            {
                return (Thickness)GetValue(PageMarginProperty);
            }
            set
            {
                SetValue(PageMarginProperty, value);
            }
        }

        // A new margin resizes the margin container, moves the page inside it and applies the page
        // fit again, all through AdjustMargins.
        private static void OnPageMarginChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewer = (XamReportViewer)d;
            viewer.AdjustMargins();
        }

        #endregion // PageMargin

        #region CurrentPage

        /// <summary>
        /// Identifies the <see cref="CurrentPage"/> dependency property 
        /// </summary>
        public static readonly DependencyProperty CurrentPageProperty =
            DependencyProperty.Register("CurrentPage", typeof(int), typeof(XamReportViewer),
                                        new PropertyMetadata(0, OnCurrentPageChanged));

        /// <summary>
        /// Gets or sets the current page of the report document.
        /// </summary>
        /// <returns>The current page.</returns>
        /// <remarks>
        /// Note that setting the current page is a useful alternative to calling the 
        /// <see cref="M:XamReportViewer.MoveToFirstPage"/>, <see cref="M:XamReportViewer.MoveToLastPage"/>, 
        /// <see cref="M:XamReportViewer.MoveToNextPage"/>, and <see cref="M:XamReportViewer.MoveToPreviousPage"/> methods.
        /// </remarks>
        [LocalizedDescription("CurrentPageDescription")]
        [LocalizedCategory("SettingsCategory")]
        [Browsable(false)]
        public int CurrentPage
        {
            get
            {
                return (int)GetValue(CurrentPageProperty);
            }
            set
            {
                SetValue(CurrentPageProperty, value);
            }
        }

        /// <summary>
        /// Goes to the first page of the rendered <see cref="Report"/> content.
        /// </summary>
        /// <exception cref="ReportViewerException"><see cref="Report"/> has not finished loading.</exception>
        public void MoveToFirstPage()
        {
            // In design mode the page move is silently skipped; at run time it throws while the
            // state machine says navigation is not possible.
            if (IsInDesignMode())
            {
                return;
            }
            if (!ViewerStateMachine.CanNavigate())
            {
                throw new ReportViewerException(SR.ReportHasNotFinishedLoadingErrorMsg);
            }
            // Assigning the value the property already holds raises no change callback, so moving
            // to page 1 while on page 1 does nothing further.
            CurrentPage = 1;
        }

        /// <summary>
        /// Goes to the last page of the rendered <see cref="Report"/> content.
        /// </summary>
        /// <exception cref="ReportViewerException"><see cref="Report"/> has not finished loading.</exception>
        public void MoveToLastPage()
        {
            if (IsInDesignMode())
            {
                return;
            }
            if (!ViewerStateMachine.CanNavigate())
            {
                throw new ReportViewerException(SR.ReportHasNotFinishedLoadingErrorMsg);
            }
            // The last page number comes from the state machine's TotalPages at the time of the
            // call.
            CurrentPage = ViewerStateMachine.TotalPages;
        }

        /// <summary>
        /// Goes to the next page of the rendered <see cref="Report"/> content.
        /// </summary>
        /// <exception cref="ReportViewerException"><see cref="Report"/> has not finished loading.</exception>
        public void MoveToNextPage()
        {
            if (IsInDesignMode())
            {
                return;
            }
            if (!ViewerStateMachine.CanNavigate())
            {
                throw new ReportViewerException(SR.ReportHasNotFinishedLoadingErrorMsg);
            }
            // The bound keeps the page within the document: on page 3 of 3 the call changes
            // nothing and raises no callback.
            if (CurrentPage < ViewerStateMachine.TotalPages)
            {
                CurrentPage++;
            }
        }

        /// <summary>
        /// Goes to the previous page of the rendered <see cref="Report"/> content.
        /// </summary>
        /// <exception cref="ReportViewerException"><see cref="Report"/> has not finished loading.</exception>
        public void MoveToPreviousPage()
        {
            if (IsInDesignMode())
            {
                return;
            }
            if (!ViewerStateMachine.CanNavigate())
            {
                throw new ReportViewerException(SR.ReportHasNotFinishedLoadingErrorMsg);
            }
            // Pages are 1-based here, so the call does nothing on page 1.
            if (CurrentPage > 1)
            {
                CurrentPage--;
            }
        }

        // Forwards every change, from any setter, to the state machine with both the old and the
        // new page number; this callback does no range check of its own.
        private static void OnCurrentPageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewer = (XamReportViewer)d;
            var oldPage = (int)e.OldValue;
            var newPage = (int)e.NewValue;
            if (viewer.IsInDesignMode())
            {
                return;
            }
            viewer.ViewerStateMachine.CurrentPageChanged(oldPage, newPage);
        }

        #endregion // CurrentPage

        #region ToolBarSettings

        /// <summary>
        /// Identifies the <see cref="ToolBarSettings"/> dependency property 
        /// </summary>
        public static readonly DependencyProperty ToolBarSettingsProperty =
            DependencyProperty.Register("ToolBarSettings", typeof(ToolBarSettings), typeof(XamReportViewer), 
            new PropertyMetadata(OnToolBarSettingsChanged));

        /// <summary>
        /// Gets or sets the configuration settings of the built in <see cref="ReportViewerToolBar"/>.
        /// </summary>
        /// <returns>The configuration settings of the built in <see cref="ReportViewerToolBar"/>.</returns>
        [LocalizedDescription("ToolBarSettingsDescription")]
        [LocalizedCategory("SettingsCategory")]
        [Browsable(true)]
        public ToolBarSettings ToolBarSettings
        {
            get
            {
                return (ToolBarSettings)GetValue(ToolBarSettingsProperty);
            }
            set
            {
                SetValue(ToolBarSettingsProperty, value);
            }
        }

        /// <summary>
        /// Sets the <see cref="XamReportViewer"/> toolbar.
        /// </summary>
        internal ReportViewerToolBar ToolBar
        {
            // A toolbar given through this setter is only stored here; OnApplyTemplate then
            // removes the template's embedded toolbar instead of looking one up, and later
            // ToolBarSettings changes are pushed to the stored toolbar.
            set
            {
                _toolBar = value;
            }
        }

        // Settings set before any toolbar exists are not lost: OnApplyTemplate copies
        // ToolBarSettings to the embedded toolbar when it finds one.
        private static void OnToolBarSettingsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewer = (XamReportViewer)d;
            var newToolBarSettings = (ToolBarSettings)e.NewValue;
            if (viewer._toolBar != null)
            {
                viewer._toolBar.ToolBarSettings = newToolBarSettings;
            }
        }

        #endregion // ToolBarSettings

        #region EmbeddedFonts

        /// <summary>
        /// Identifies the <see cref="EmbeddedFonts"/> dependency property 
        /// </summary>
        public static readonly DependencyProperty EmbeddedFontsProperty =
            DependencyProperty.Register("EmbeddedFonts", typeof(ObservableCollection<EmbeddedFont>), typeof(XamReportViewer),
                                        null);

        /// <summary>
        /// Gets the collection of <see cref="EmbeddedFont"/> to be used by the PDF exporter.
        /// </summary>
        public ObservableCollection<EmbeddedFont> EmbeddedFonts
        {
            // Created in the constructor only outside design mode, so it can be null in the
            // designer; Export falls back to an empty sequence in that case.
            get
            {
                return (ObservableCollection<EmbeddedFont>)GetValue(EmbeddedFontsProperty);
            }
            private set
            {
                SetValue(EmbeddedFontsProperty, value);
            }
        }

        #endregion // EmbeddedFonts

        #region Parameters

        /// <summary>
        /// Identifies the <see cref="Parameters"/> dependency property 
        /// </summary>
        public static readonly DependencyProperty ParametersProperty =
            DependencyProperty.Register("Parameters", typeof(ParameterCollection), typeof(XamReportViewer),
                                        null);

        /// <summary>
        /// Gets or sets the list of parameters that should be used.
        /// </summary>
        [LocalizedDescription("ParametersDescription")]
        [LocalizedCategory("SettingsCategory")]
        [Browsable(false)]
        public ParameterCollection Parameters
        {
            get
            {
                return (ParameterCollection)GetValue(ParametersProperty);
            }
            set
            {
                SetValue(ParametersProperty, value);
            }
        }

        // Attaches ParameterReady only to the first item in NewItems; removals and resets carry no
        // new items and return at the first check.
        private void ParametersCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems == null || e.NewItems.Count <= 0)
            {
                return;
            }
            var parameter = e.NewItems[0] as Parameter;
            if (parameter == null)
            {
                return;
            }
            // These handlers are removed from every parameter by
            // UnsubscribeParameterReadyNotification once all parameters have a name and a value.
            parameter.ParameterReady += ParameterReady;
        }

        #endregion // Parameters

        #region IsParametersPaneVisible

        /// <summary>
        /// Identifies the <see cref="IsParametersPaneVisible"/> dependency property 
        /// </summary>
        public static readonly DependencyProperty IsParametersPaneVisibleProperty =
            DependencyProperty.Register("IsParametersPaneVisible", typeof(bool), typeof(XamReportViewer),
                                        new PropertyMetadata(true));

        /// <summary>
        /// Gets or sets a value indicating whether the <see cref="XamReportViewer"/> parameters pane should be visible.
        /// </summary>
        [LocalizedCategory("SettingsCategory")]
        [LocalizedDescription("IsParametersPaneVisibleDescription")]
        [Browsable(true)]
        public bool IsParametersPaneVisible
        {
            get
            {
                return (bool)GetValue(IsParametersPaneVisibleProperty);
            }
            set
            {
                SetValue(IsParametersPaneVisibleProperty, value);
            }
        }

        #endregion // IsParametersPaneVisible

        #region Properties

        /// <summary>
        /// Gets a min pages zoom scale.
        /// </summary>
        internal static int MinZoom
        {
            get
            {
                return MinZoomValue;
            }
        }

        /// <summary>
        /// Gets a max pages zoom scale.
        /// </summary>
        internal static int MaxZoom
        {
            get
            {
                return MaxZoomValue;
            }
        }

        // ReSharper disable InconsistentNaming
        private readonly object _lock = new object();
        // ReSharper restore InconsistentNaming

        /// <summary>
        /// Gets or sets the state of the viewer before entering the fatal or non fatal error state.
        /// </summary>
        internal string PreviousState
        {
            // Written by SetVisualState whenever a normal-group state is entered, and left alone
            // while the viewer moves from one error state to another.
            get;
            set;
        }

        /// <summary>
        /// Gets a value indicating if the submit button has been clicked.
        /// </summary>
        internal bool SubmitClicked
        {
            // True only after a parameter submit that passed validation; RenderReport and a new
            // RenderSettings value clear it, and Refresh uses it to choose between reusing the
            // submitted values and a full render.
            get;
            private set;
        }

        /// <summary>
        /// Gets the internal state machine that is used to handle the <see cref="XamReportViewer"/> logic.
        /// </summary>
        internal IViewerStateMachine ViewerStateMachine
        {
            // Null in design mode, since the constructor returns before creating it.
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets the report definition to display in the viewer.
        /// </summary>
        internal Report ReportDefinition
        {
            // Once a definition is set here, HasValidSettings returns true without looking at
            // RenderSettings, and AreLocalSettingsSpecified returns true as well.
            get
            {
                if (IsInDesignMode())
                {
                    return null;
                }
                return ViewerStateMachine.ReportDefinition;
            }
            set
            {
                if (IsInDesignMode())
                {
                    return;
                }
                ViewerStateMachine.ReportDefinition = value;
            }
        }

        /// <summary>
        /// Gets the page setting data of the current report page.
        /// </summary>
        internal PageSettingsData CurrentPageSettingsData
        {
            get
            {
                if (IsInDesignMode())
                {
                    return null;
                }
                return ViewerStateMachine.CurrentPageSettingsData;
            }
        }

        // Kept on the viewer as well as passed to the error control, so an error loaded before the
        // template exists is shown once OnApplyTemplate runs.
        ErrorState _errorState;
        private ErrorState ErrorState
        {
            get
            {
                return _errorState;
            }
            // The error control is updated at once when the template has already been applied.
            set
            {
                _errorState = value;
                if (_errorControl != null)
                {
                    _errorControl.ErrorReport = _errorState;
                }
            }
        }

        // Null in design mode because the constructor returns before it is assigned; it turns
        // report pages into visual elements for display and printing.
        readonly DataRenderer _renderer;

        /// <summary>
        /// Gets or sets a value indicating whether current instance of XamReportViewer belongs to a WPF context or WF context.
        /// </summary>
        internal bool IsWindowsFormsContext { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="IRegionInfo"/> that is used when formatting views.
        /// </summary>
        internal IRegionInfo RegionInfo
        {
            // Built on first read; assigning null makes the next read build a new
            // CurrentRegionInfo. GetCurrentPageSettings uses it to pick millimetres or inches.
            get { return _regionInfo ?? (_regionInfo = new CurrentRegionInfo()); }
            set { _regionInfo = value; }
        }

        #endregion // Properties

        #region Children

        private Grid _mainPanel;
        private ReportParametersPaneControl _parametersPane;
        private ReportViewerToolBar _toolBar;
        private ReportViewerError _errorControl;
        private ExportProgressControl _exportControl;
        // Null in design mode; outside it, the parameters pane uses it as its DataContext and its
        // three events drive parameter loading and submission.
        private readonly ReportParametersViewModel _parametersViewModel;
        // Values from the last parameter submit or from an automatic pass with no parameters;
        // RefreshInternal sends them again without reading the bound Parameters.
        private IDictionary<string, string> _selectedParameterValues;
        // Added with zero opacity to column 1 of the main panel and given to the viewbox factory
        // as its root, so it takes part in layout without showing anything.
        private Viewbox _renderingViewbox;
        // Shared with every exporter made by CreateExporter and with Export, so they all use the
        // same root viewbox and the readiness flag set by the Loaded handshake.
        private readonly IViewboxFactory _viewboxFactory = new ViewboxFactory();
        private TextBlock _tbkPreparingToPrint;
        private Button _btnCancelPrinting;

        #endregion //Children

        #region Member Variables

        // Added to the report panel with zero width and height, so it takes no visible room.
        private TextBox _focusableTextBox = new TextBox();
        // True between a left button press on the report area and its release;
        // ReportPanelMouseMove only drag-scrolls while it is set.
        private bool _isMouseCapture;
        private Point _clickPosition;
        // Keeps SubscribeDataReadyNotification from attaching the same DataReady handler more than
        // once.
        private bool _subscribedToDataNotificationFlag;
        // Makes the Loaded handler run once per load; the Unloaded handler clears it.
        private bool _viewerControlLoadedFlag;
        // The template flag and the Loaded flag are both read under _lock, and the state machine
        // is told the visuals are ready only when both are set.
        private bool _templateApplied;
        // Raised while OnZoomScaleChanged writes a clamped value, so the nested callback does not
        // raise ZoomScaleChanged a second time.
        private bool _changingZoomDemarcationFlag;
        private bool _loadedEventCalled;
        private IRegionInfo _regionInfo;

        #endregion // Member Variables

        #region Events


        /// <summary>
        /// Invoked when the <see cref="XamReportViewer"/> is about to check for parameters.
        /// </summary>
        [LocalizedDescription("ReportProcessingRequestedEventDescription")]
        [LocalizedCategory("ViewerEvents")]
        [Browsable(true)]
        public event EventHandler<EventArgs> ReportProcessingRequested;

        /// <summary>
        /// Invoked when the <see cref="XamReportViewer"/> fails while processing the parameters of the report.
        /// </summary>
        [LocalizedDescription("ReportParametersProcessingErrorEventDescription")]
        [LocalizedCategory("ViewerEvents")]
        [Browsable(true)]
        public event EventHandler<ErrorEventArgs> ReportParametersProcessingError;

        /// <summary>
        /// Invoked when the parameters Submit button is clicked.
        /// </summary>
        [LocalizedDescription("ReportParametersSubmitEventDescription")]
        [LocalizedCategory("ViewerEvents")]
        [Browsable(true)]
        public event EventHandler<EventArgs> ReportParametersSubmit;

        /// <summary>
        /// Invoked when the <see cref="XamReportViewer"/> encounters an error while rendering a report.
        /// </summary>
        [LocalizedDescription("RenderingErrorDescription")]
        [LocalizedCategory("ViewerEvents")]
        [Browsable(true)]
        public event EventHandler<ErrorEventArgs> RenderingError;

        /// <summary>
        /// Invoked when the export of the <see cref="XamReportViewer"/> is started.
        /// </summary>
        [LocalizedDescription("ExportStartedEventDescription")]
        [LocalizedCategory("ViewerEvents")]
        [Browsable(true)]
        public event EventHandler<EventArgs> ExportStarted;

        /// <summary>
        /// Invoked when the export of the <see cref="XamReportViewer"/> is completed.
        /// </summary>
        [LocalizedDescription("ExportCompletedEventDescription")]
        [LocalizedCategory("ViewerEvents")]
        [Browsable(true)]
        public event EventHandler<ExportCompletedEventArgs> ExportCompleted;

        /// <summary>
        /// Invoked when the process of exporting is canceled.
        /// </summary>
        [LocalizedDescription("ExportCanceledEventDescription")]
        [LocalizedCategory("ViewerEvents")]
        [Browsable(true)]
        public event EventHandler<ExportCanceledEventArgs> ExportCanceled;

        /// <summary>
        /// Invoked while the progress of exporting the report document is changing.
        /// </summary>
        [LocalizedDescription("ExportProgressEventDescription")]
        [LocalizedCategory("ViewerEvents")]
        [Browsable(true)]
        public event EventHandler<ExportProgressEventArgs> ExportProgress;

        /// <summary>
        /// Invoked when the processing of the report document is started.
        /// </summary>
        [LocalizedDescription("ProcessingStartedEventDescription")]
        [LocalizedCategory("ViewerEvents")]
        [Browsable(true)]
        public event EventHandler<ProcessingStartedEventArgs> ProcessingStarted;

        /// <summary>
        /// Invoked while the progress of processing report document is changing.
        /// </summary>
        [LocalizedDescription("ProcessingProgressEventDescription")]
        [LocalizedCategory("ViewerEvents")]
        [Browsable(true)]
        public event EventHandler<ProcessingProgressEventArgs> ProcessingProgress;

        /// <summary>
        /// Invoked when the processing of the report document is canceled.
        /// </summary>
        [LocalizedDescription("ProcessingCanceledEventDescription")]
        [LocalizedCategory("ViewerEvents")]
        [Browsable(true)]
        public event EventHandler<ProcessingCanceledEventArgs> ProcessingCanceled;

        /// <summary>
        /// Invoked when the processing of the report document is completed.
        /// </summary>
        [LocalizedDescription("ProcessingCompletedEventDescription")]
        [LocalizedCategory("ViewerEvents")]
        [Browsable(true)]
        public event EventHandler<ProcessingCompletedEventArgs> ProcessingCompleted;

        /// <summary>
        /// Invoked when the document is about to be printed.
        /// </summary>
        [LocalizedDescription("PrintStartedEventDescription")]
        [LocalizedCategory("ViewerEvents")]
        [Browsable(true)]
        public event EventHandler<EventArgs> PrintStarted;

        /// <summary>
        /// Invoked when printing of the document has finished.
        /// </summary>
        [LocalizedDescription("PrintFinishedEventDescription")]
        [LocalizedCategory("ViewerEvents")]
        [Browsable(true)]
        public event EventHandler<PrintFinishedEventArgs> PrintFinished;


        /// <summary>
        /// Gets the report document for printing will soon be ready.
        /// </summary>
        [LocalizedDescription("PrintPreparingStartedEventDescription")]
        [LocalizedCategory("ViewerEvents")]
        [Browsable(true)]
        public event EventHandler<EventArgs> PrintPreparingStarted;

        /// <summary>
        /// Gets the report document for printing is ready.
        /// </summary>
        [LocalizedDescription("PrintPreparingFinishedEventDescription")]
        [LocalizedCategory("ViewerEvents")]
        [Browsable(true)]
        public event EventHandler<PrintPreparingFinishedEventArgs> PrintPreparingFinished;

        #region ChildWindowStyle

        /// <summary>
        /// Identifies the <see cref="ChildWindowStyle"/> dependency property 
        /// </summary>
        public static readonly DependencyProperty ChildWindowStyleProperty =
        DependencyProperty.Register("ChildWindowStyle", typeof(Style), typeof(XamReportViewer),
                                            null);

        /// <summary>
        /// Gets or sets the childwindow style.
        /// </summary>
        [LocalizedCategory("SettingsCategory")]
        [LocalizedDescription("ChildWindowStyleDescription")]
        [Browsable(true)]
        public Style ChildWindowStyle
        {
            get
            {
                return (Style)GetValue(ChildWindowStyleProperty);
            }
            set
            {
                SetValue(ChildWindowStyleProperty, value);
            }
        }

        #endregion //ChildWindowStyle

        #region ConfirmationDialogStyle

        /// <summary>
        /// Identifies the <see cref="ConfirmationDialogStyle"/> dependency property 
        /// </summary>
        public static readonly DependencyProperty ConfirmationDialogStyleProperty =
        DependencyProperty.Register("ConfirmationDialogStyle", typeof(Style), typeof(XamReportViewer),
                                            null);

        /// <summary>
        /// Gets or sets the confirmation dialog style.
        /// </summary>
        [LocalizedCategory("SettingsCategory")]
        [LocalizedDescription("ConfirmationDialogStyleDescription")]
        [Browsable(true)]
        public Style ConfirmationDialogStyle
        {
            get
            {
                return (Style)GetValue(ConfirmationDialogStyleProperty);
            }
            set
            {
                SetValue(ConfirmationDialogStyleProperty, value);
            }
        }

        #endregion //ConfirmationDialogStyle

        #endregion // Events

        #region Delegates

        internal delegate void GoToErrorStateDelegate(bool hideReport);

        internal delegate void LoadErrorStateDelegate(ErrorState errorState);

        #endregion // Delegates

        #region Constructors

        /// <summary>
        /// Initializes a new instance of <see cref="XamReportViewer"/>.
        /// </summary>
        public XamReportViewer()
        {
            // The parameter collection is set before the design-mode check, so bindings and
            // designers always find a collection even though nothing else is wired up there.
            SetValue(ParametersProperty, new ParameterCollection());
            DefaultStyleKey = typeof(XamReportViewer);
            Synetors.Controls.Charts.GenericTheme.ApplyDefaultTemplate(this);
            // The reporting controls meet the user here: the viewer shows the trial watermark.
            TrialHelper.SetWatermark(this);
            if (IsInDesignMode())
            {
                return;
            }
            // The state machine gets a reference to this viewer and calls back into its internal
            // methods to show pages, change visual state and raise events.
            ViewerStateMachine = new ViewerStateMachine(this);
            EmbeddedFonts = new ObservableCollection<EmbeddedFont>();
            // Only the collection created here is watched; a collection assigned later through the
            // Parameters setter is not subscribed by this constructor.
            Parameters.CollectionChanged += ParametersCollectionChanged;

            RegisterMappings.RegisterViewerMappings();
            // The renderer is given its styles once here and is then reused for every page shown
            // and every page printed.
            _renderer = new DataRenderer();
            _renderer.AddStyles(ViewerBindings.DataTypeInstance);
            // Loaded and Unloaded drive the readiness flags the state machine and viewbox factory
            // rely on before they render.
            Loaded += ReportViewerLoaded;
            Unloaded += ReportViewerUnloaded;
            // The view model's events feed back into the parameter flow: processing finished,
            // reload needed and submit clicked.
            _parametersViewModel = new ReportParametersViewModel();
            _parametersViewModel.ParametersProcessingFinished += ParametersViewModelParametersProcessingFinished;
            _parametersViewModel.ParametersNeedToReload += ParametersViewModelParametersNeedToReload;
            _parametersViewModel.SubmitClicked += ParametersViewModelSubmitClicked;
        }

        #endregion // Constructors

        #region Methods

        #region Public Methods

        #region CreateExporter

        /// <summary>
        /// Creates a new client exporter, used to manually export a <see cref="Report"/> to a stream.
        /// </summary>
        /// <param name="definitionUri">The URI to the <see cref="Report"/> document to export.</param>
        /// <returns>A new client exporter or null if the passed value for the report definition is not a valid URI.</returns>
        public IClientExporter CreateExporter(Uri definitionUri)
        {
            // Builds an exporter that works apart from the report shown in the viewer but shares
            // its viewbox factory, its rendering engine factory and its Windows Forms context
            // flag.
            var exporter = new ClientExporter(_viewboxFactory, definitionUri)
            {
                RenderingEngineFactory = ViewerStateMachine.RenderingEngineFactory,
                IsWindowsFormsContext = IsWindowsFormsContext
            };
            return exporter;
        }


        /// <summary>
        /// Creates a new client exporter, used to manually export a <see cref="Report"/> to a stream.
        /// </summary>
        /// <param name="definitionUri">The URI to the <see cref="Report"/> document to export.</param>
        /// <param name="serviceEndpointDefinitionUri">The service endpoint to use.</param>
        /// <returns>A new client exporter or null if the passed value for the report definition is not a valid URI.</returns>
        public IClientExporter CreateExporter(Uri definitionUri, Uri serviceEndpointDefinitionUri)
        {
            // Same as the other overload, with a service endpoint passed to the exporter as well.
            var exporter = new ClientExporter(_viewboxFactory, definitionUri, serviceEndpointDefinitionUri)
            {
                RenderingEngineFactory = ViewerStateMachine.RenderingEngineFactory,
                IsWindowsFormsContext = IsWindowsFormsContext
            };
            return exporter;
        }

        #endregion //CreateExporter

        #region Export

        /// <summary>
        /// Exports the report document in the specified format.
        /// </summary>
        /// <param name="targetStream">The stream to export to.</param>
        /// <param name="renderingFormat">The format to which the report document should be exported.</param>
        public void Export(Stream targetStream, string renderingFormat)
        {
            if (IsInDesignMode())
            {
                return;
            }
            // EmbeddedFonts is never replaced outside the constructor, but the fallback keeps the
            // call from passing null in the designer.
            var embeddedFonts = EmbeddedFonts ?? Enumerable.Empty<EmbeddedFont>();
            ViewerStateMachine.Export(targetStream, renderingFormat, _viewboxFactory, embeddedFonts);
            // The export buttons are disabled after the state machine has accepted the export;
            // EnableToolBarExportButtons turns them on again.
            DisableToolBarExportButtons();
        }

        /// <summary>
        /// Cancels the current export.
        /// </summary>
        public void CancelExport()
        {
            // Calling this when nothing is being exported, or in design mode, does nothing.
            if (IsInDesignMode() || !ViewerStateMachine.IsExporting)
            {
                return;
            }
            ViewerStateMachine.CancelExport();
        }

        #endregion // Export

        #region RenderReport, Refresh, Cancel

        /// <summary>
        /// Renders the report document.
        /// </summary>
        public void RenderReport()
        {
            if (IsInDesignMode())
            {
                return;
            }
            // A fresh render always starts from the bound Parameters, so any earlier submit is
            // forgotten.
            SubmitClicked = false;
            // The event is raised before the bound parameter values are read, so a handler can
            // still change Parameters and have those changes used by this render.
            NotifyReportProcessingRequested();
            // Passes true together with the values read from the bound Parameters; RefreshInternal
            // passes false together with the last submitted values.
            ViewerStateMachine.Render(true, GetParameterValuesFromBinding());
        }

        /// <summary>
        /// Refreshes the rendered <see cref="Report"/>.
        /// </summary>
        /// <remarks>Unlike the <see cref="RenderReport"/>, this method does nothing if the report is not loaded, its definition is not set or if the parameters pane is still visible.</remarks>
        public void Refresh()
        {
            if (IsInDesignMode())
            {
                return;
            }
            // After a submit the refresh reuses the submitted values; otherwise it behaves exactly
            // like RenderReport.
            if (SubmitClicked)
            {
                NotifyReportProcessingRequested();
                RefreshInternal();
            }
            else
            {
                RenderReport();
            }
        }

        internal void RefreshInternal()
        {
            // Sends the stored selection as it stands, which is null when no submit or automatic
            // pass has filled it, or empty after RenderSettings has changed.
            ViewerStateMachine.Render(false, _selectedParameterValues);
        }

        /// <summary>
        /// Cancels ongoing document rendering.
        /// </summary>
        public void Cancel()
        {
            if (IsInDesignMode())
            {
                return;
            }
            // ProcessingCanceled is raised with isRepaginating false and no error before the state
            // machine is asked to cancel, whether or not processing was running.
            NotifyProcessingCanceled(false, null);
            ViewerStateMachine.Cancel();
        }

        #endregion // RenderReport, Refresh, Cancel

        #region FitToWidth, FitToPage

        /// <summary>
        /// Sets the <see cref="ZoomScale"/> to such that the page width is fitted to the width of the <see cref="XamReportViewer"/>.
        /// </summary>
        public void FitToWidth()
        {
            // The margin container has no size until a page has been rendered and laid out, so
            // fitting is skipped before that.
            if (_marginContainer == null ||
                _marginContainer.ActualWidth <= 0 ||
                _marginContainer.ActualHeight <= 0)
            {
                return;
            }
            // ActualWidth ignores the render transform, so this divides by the unscaled
            // page-plus-margins width with 20 pixels held back; a viewer 820 wide and a container
            // 840 wide give (820 - 20) / 840 = 0.952, truncated to a zoom of 95.
            var widthScale = (_scvReportPanel.ActualWidth - 20) / _marginContainer.ActualWidth;
            // Writing ZoomScale runs OnZoomScaleChanged, which clamps the result to 10..250 and
            // rescales the view.
            ZoomScale = (int)(widthScale * 100.0);
        }

        /// <summary>
        /// Sets the <see cref="ZoomScale"/> to such that the whole page can be viewed in the <see cref="XamReportViewer"/>.
        /// </summary>
        public void FitToPage()
        {
            if (_marginContainer == null ||
                _marginContainer.ActualWidth <= 0 ||
                _marginContainer.ActualHeight <= 0)
            {
                return;
            }
            // The viewport is the visible area of the scroll viewer, so the smaller of the two
            // ratios makes the whole page fit; a 600 by 500 viewport and an 840 by 1100 container
            // give 0.714 and 0.4545, so the zoom becomes 45.
            var widthScale = _scvReportPanel.ViewportWidth / _marginContainer.ActualWidth;
            var heightScale = _scvReportPanel.ViewportHeight / _marginContainer.ActualHeight;
            ZoomScale = (int)(Math.Min(widthScale, heightScale) * 100.0);
        }

        #endregion // FitToWidth, FitToPage

        #region OnApplyTemplate

        /// <summary>
        /// Builds the visual parts of the viewer when the control template is applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Every named part below is found inside the main panel, so the main panel has to be
            // found first.
            base.OnApplyTemplate();
            _mainPanel = GetTemplateChild(DocumentPlaceHolder) as Grid;
            if (_mainPanel == null)
            {
                throw new ReportViewerException(SR.MissingMainPanelErrorMsg);
            }
            // Created in code rather than taken from the template, so every template gets the same
            // hidden viewbox for the factory.
            _renderingViewbox = new Viewbox
                                    {
                                        Opacity = 0
                                    };
            _mainPanel.Children.Add(_renderingViewbox);
            Grid.SetColumn(_renderingViewbox, 1);
            _viewboxFactory.RootViewbox = _renderingViewbox;
            _reportPanel = _mainPanel.FindName(ReportPanelPlaceHolder) as Grid;
            // The remaining required parts each throw when missing; the preparing-to-print text
            // and the cancel-printing button are optional and are only wired up when found.
            if (_reportPanel == null)
            {
                throw new ReportViewerException(SR.MissingPagePanelErrorMsg);
            }
            // Wheel events on the report panel are marked handled here; the viewer's own wheel
            // handler still runs because it is registered with handledEventsToo.
            _reportPanel.MouseWheel += ReportPanelMouseWheel;
            _scvReportPanel = _mainPanel.FindName(ScvReportPanel) as ScrollViewer;
            if (_scvReportPanel == null)
            {
                throw new ReportViewerException(SR.MissingPageScrollBarErrorMsg);
            }
            _parametersPane = _mainPanel.FindName(ParametersPanePlaceHolder) as ReportParametersPaneControl;
            if (_parametersPane == null)
            {
                throw new ReportViewerException(SR.MissingParametersPaneErrorMsg);
            }
            _errorControl = _mainPanel.FindName(ReportViewerError) as ReportViewerError;
            if (_errorControl == null)
            {
                throw new ReportViewerException(SR.MissingErrorsControlErrorMsg);
            }
            // Subscribing to ErrorClosed lets the state machine react when the user dismisses an
            // error.
            _errorControl.ErrorClosed += ErrorClosed;
            _exportControl = _mainPanel.FindName(ExportPanel) as ExportProgressControl;
            if (_exportControl == null)
            {
                throw new ReportViewerException(SR.MissingErrorsControlErrorMsg);
            }
            _exportControl.Canceled += OnExportControlCancelClick;
            _tbkPreparingToPrint = _mainPanel.FindName(TbkPreparingToPrint) as TextBlock;
            _btnCancelPrinting = _mainPanel.FindName(BtnCancelPrinting) as Button;
            if (_btnCancelPrinting != null)
            {
                _btnCancelPrinting.Click += BtnCancelPrintingClick;
            }
            // Replays an error that was loaded before the template existed.
            if (ErrorState != null)
            {
                _errorControl.ErrorReport = ErrorState;
            }
            // The pane starts collapsed; ParametersViewModelParametersProcessingFinished shows it
            // only when the report has parameters.
            _parametersPane.Visibility = Visibility.Collapsed;
            _parametersPane.DataContext = _parametersViewModel;
            // With no toolbar given through the ToolBar setter the embedded one is used and linked
            // to this viewer; with one given, the embedded one is taken out of the panel.
            if (_toolBar == null)
            {
                _toolBar = _mainPanel.FindName(EmbeddedToolBar) as ReportViewerToolBar;
                if (_toolBar != null)
                {
                    _toolBar.Viewer = this;
                    if (ToolBarSettings != null)
                    {
                        _toolBar.ToolBarSettings = ToolBarSettings;
                    }
                }
            }
            else
            {
                var oldToolbar = _mainPanel.FindName(EmbeddedToolBar) as ReportViewerToolBar;
                if (oldToolbar != null)
                {
                    _mainPanel.Children.Remove(oldToolbar);
                }
            }
            // The scroll helper is the only child of the report panel that the scroll viewer
            // measures for scrolling; AdjustViewport sizes it to the scaled content because a
            // render transform does not change layout size.
            _scrollHelperPanel = new Canvas
            {
                Background = new SolidColorBrush(Colors.Transparent),
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
            // The page container holds the rendered page at the top-left and is sized to it by
            // Render.
            _pageContainer = new Canvas
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top
            };
            // The margin container wraps the page with PageMargin on each side and carries the
            // zoom scale transform.
            _marginContainer = new Canvas
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top
            };
            _marginContainer.Children.Add(_pageContainer);
            _scrollHelperPanel.Children.Add(_marginContainer);
            _reportPanel.Children.Add(_scrollHelperPanel);
            // Zero size keeps the text box out of sight while it is still part of the report
            // panel.
            _focusableTextBox.Width = 0;
            _focusableTextBox.Height = 0;
            _reportPanel.Children.Add(_focusableTextBox);

            // Drag-scrolling is wired only at run time; the left button press handler is attached
            // to both the scroll helper and the report panel.
            if (!IsInDesignMode())
            {
                _scrollHelperPanel.MouseLeftButtonDown += ReportPanelMouseLeftButtonDown;
                _scrollHelperPanel.MouseLeftButtonUp += ReportPanelMouseLeftButtonUp;
                _scrollHelperPanel.MouseMove += ReportPanelMouseMove;
            }
            // The scale origin is the top-left corner, so zooming grows the content to the right
            // and down, matching the scroll helper size set by AdjustViewport.
            var group = new TransformGroup();
            _marginContainerScale = new ScaleTransform();
            group.Children.Add(_marginContainerScale);
            _marginContainer.RenderTransform = group;
            _marginContainer.RenderTransformOrigin = new Point(0.0, 0.0);

            if (!IsInDesignMode())
            {
                _reportPanel.SizeChanged += OnReportPanelSizeChanged;
                _reportPanel.MouseLeftButtonDown += ReportPanelMouseLeftButtonDown;
                // Both handlers are registered with handledEventsToo set to true, so keyboard
                // paging and wheel zoom or scroll still run after child controls such as the
                // scroll viewer have handled the event.
                AddHandler(KeyDownEvent, new KeyEventHandler(ViewerKeyDown), true);
                AddHandler(MouseWheelEvent, new MouseWheelEventHandler(ViewerMouseWheel), true);
            }
            // Keeps the clipping geometry sized to the viewer on every layout pass.
            _mainPanel.LayoutUpdated += MainPanelLayoutUpdated;
            // A freshly applied template always starts in the Empty state, whatever state the
            // viewer had before.
            SetVisualState(VisualEmptyState);

            if (!IsInDesignMode())
            {
                // Whichever of this method and the Loaded handler runs second sets IsVisualReady
                // on the factory and the state machine; doing it under _lock keeps both from
                // missing each other.
                lock (_lock)
                {
                    _templateApplied = true;
                    if (_loadedEventCalled)
                    {
                        _viewboxFactory.IsVisualReady = true;
                        ViewerStateMachine.IsVisualReady = true;
                    }
                }
            }
        }

        // Marks wheel events handled as soon as they reach the report panel.
        private static void ReportPanelMouseWheel(object sender, MouseWheelEventArgs e)
        {
            e.Handled = true;
        }

        #endregion // OnApplyTemplate

        #region Repaginate

        /// <summary>
        /// Re-paginates the report document using the specified <see cref="PageSettings"/>.
        /// </summary>
        /// <param name="pageSettings">The page settings to use during repagination.</param>
        public void Repaginate(PageSettings pageSettings)
        {
            if (IsInDesignMode())
            {
                return;
            }
            // The design-mode check comes first, so a null argument is only rejected at run time.
            DataContract.NotNull(pageSettings, "pageSettings");
            Repaginate(pageSettings.ToPageSettingsData());
        }

        #endregion // Repaginate

        #region GetCurrentPageSettings

        /// <summary>
        /// Gets the <see cref="PageSettings"/> which were used when rendering the current document.
        /// </summary>
        /// <returns></returns>
        public PageSettings GetCurrentPageSettings()
        {
            // The unit follows the region: millimetres when metric, inches otherwise.
            var unit = RegionInfo.IsMetric ? Unit.Millimeters : Unit.Inches;
            // Null until the state machine holds page settings, for example before the first
            // render or right after RenderSettings changes.
            if (CurrentPageSettingsData == null)
            {
                return null;
            }
            var result = new PageSettings
                             {
                                 PageOrientation = CurrentPageSettingsData.IsLandscape
                                                       ? PageOrientation.Landscape
                                                       : PageOrientation.Portrait
                             };
            var margins = new MarginSettings
                              {
                                  LeftMargin = new Measure(CurrentPageSettingsData.LeftMargin, Unit.Pixels),
                                  TopMargin = new Measure(CurrentPageSettingsData.TopMargin, Unit.Pixels),
                                  RightMargin = new Measure(CurrentPageSettingsData.RightMargin, Unit.Pixels),
                                  BottomMargin = new Measure(CurrentPageSettingsData.BottomMargin, Unit.Pixels),
                                  Mirrored = CurrentPageSettingsData.IsMirrored
                              };
            // The margins are stored in pixels, converted to the regional unit and rounded to two
            // decimal places.
            margins.ConvertMeasuresTo(unit);
            margins.RoundMeasuresTo(2);
            result.MarginSettings = margins;
            // The paper size is looked up from the pixel width and height and then converted and
            // rounded like the margins.
            result.PaperSize = PaperSize.GetPaperSizeByDimensions(CurrentPageSettingsData.Width, CurrentPageSettingsData.Height);
            result.PaperSize.ConvertMeasuresTo(unit);
            result.PaperSize.RoundMeasuresTo(2);
            return result;
        }

        #endregion //GetCurrentPageSettings

        #region PrintWithDialog

        /// <summary>
        /// Prints the report document by showing the print dialog.
        /// </summary>
        public void PrintWithDialog()
        {
            if (IsInDesignMode())
            {
                return;
            }
            ViewerStateMachine.PrintWithDialog();
        }

        #endregion //PrintWithDialog

        #endregion // Public Methods

        #region Internal Methods

        /// <summary>
        /// Determines whether the current <see cref="XamReportViewer"/> instance is in design mode (running in Blend or Visual Studio).
        /// </summary>
        /// <returns>True if currently in design mode; otherwise false.</returns>
        internal bool IsInDesignMode()
        {
            // True only when the WPF designer hosts the control; most members return early in that
            // case.
            return DesignerProperties.GetIsInDesignMode(this);
        }

        #region Can be merged - HasValidSettings

        /// <summary>
        /// Determines if the actual content has valid settings.
        /// </summary>
        /// <returns>True if viewer settings are valid otherwise False.</returns>
        internal bool HasValidSettings()
        {
            if (IsInDesignMode())
            {
                return false;
            }
            // A definition already set on the state machine is enough by itself, whatever
            // RenderSettings holds.
            if (ViewerStateMachine.ReportDefinition != null)
            {
                return true;
            }
            // RenderSettings without its required configuration yields false and leaves the
            // DataReady subscription as it is.
            if (RenderSettings != null && RenderSettings.IsRequiredConfigurationSet())
            {
                // When IsRequiredDataSource is true the DataReady wait is dropped and the answer
                // depends on every bound parameter having a name and a value; otherwise DataReady
                // is subscribed so ApplyAutoRender runs when data arrives, and the method returns
                // false.
                if (RenderSettings.IsRequiredDataSource())
                {
                    UnsubscribeDataReadyNotification();
                    return HasValidParameters();
                }
                SubscribeDataReadyNotification();
            }
            return false;
        }

        #endregion // HasValidSettings

        #region Can be merged - ClosePreview

        internal void ClosePreview()
        {
            if (IsInDesignMode())
            {
                return;
            }
            ViewerStateMachine.ClosePreview();
        }

        #endregion // ClosePreview


        #region NotifyProcessingStarted

        /// <summary>
        /// Notifies <see cref="ProcessingStarted"/>.
        /// </summary>
        internal void NotifyProcessingStarted(bool isRepaginating)
        {
            // Each Notify method raises its event synchronously on the caller's thread and does
            // nothing when no handler is attached.
            if (ProcessingStarted != null)
            {
                ProcessingStarted(this, new ProcessingStartedEventArgs(isRepaginating));
            }
        }

        #endregion //NotifyProcessingStarted

        #region NotifyProcessingProgress

        /// <summary>
        /// Notifies <see cref="ProcessingProgress"/>.
        /// </summary>
        internal void NotifyProcessingProgress(bool isRepaginating, int pagesProcessed)
        {
            if (ProcessingProgress != null)
            {
                ProcessingProgress(this, new ProcessingProgressEventArgs(isRepaginating, pagesProcessed));
            }
        }

        #endregion //NotifyProcessingProgress

        #region NotifyProcessingCanceled

        /// <summary>
        /// Notifies <see cref="ProcessingCanceled"/>.
        /// </summary>
        internal void NotifyProcessingCanceled(bool isRepaginating, Exception error)
        {
            if (ProcessingCanceled != null)
            {
                ProcessingCanceled(this, new ProcessingCanceledEventArgs(isRepaginating, error));
            }
        }

        #endregion //NotifyProcessingCanceled

        #region NotifyProcessingCompleted

        /// <summary>
        /// Notifies <see cref="ProcessingCompleted"/>.
        /// </summary>
        internal void NotifyProcessingCompleted(bool isRepaginating, int totalPages)
        {
            if (ProcessingCompleted != null)
            {
                ProcessingCompleted(this, new ProcessingCompletedEventArgs(isRepaginating, totalPages));
            }
        }

        #endregion // NotifyProcessingCompleted

        #region NotifyExportStarted

        internal void NotifyExportStarted()
        {
            if (ExportStarted != null)
            {
                ExportStarted(this, new EventArgs());
            }
        }

        #endregion // NotifyExportStarted

        #region NotifyReportProcessingRequested

        internal void NotifyReportProcessingRequested()
        {
            if (ReportProcessingRequested != null)
            {
                ReportProcessingRequested(this, new EventArgs());
            }
        }

        #endregion // NotifyReportProcessingRequested

        #region NotifyReportParametersProcessingError

        internal void NotifyReportParametersProcessingError(Exception error)
        {
            if (ReportParametersProcessingError != null)
            {
                // Parameter processing errors are always reported as fatal.
                ReportParametersProcessingError(this, new ErrorEventArgs(error) { IsFatal = true });
            }
        }

        #endregion // NotifyReportParametersProcessingError

        internal void NotifyReportParametersSubmit()
        {
            if (ReportParametersSubmit != null)
            {
                ReportParametersSubmit(this, new EventArgs());
            }
        }

        #region NotifyExportCompleted

        internal void NotifyExportCompleted(ExportCompletedEventArgs args)
        {
            // The progress bar reset is queued on the dispatcher, so ExportCompleted handlers run
            // before the bar shows zero.
            SetExportProgress(0);
            if (ExportCompleted != null)
            {
                ExportCompleted(this, args);
            }
        }

        #endregion // NotifyExportCompleted

        #region SetExportProgress

        internal void SetExportProgress(double newProgressValue)
        {
            if (_exportControl != null)
            {
                // BeginInvoke queues the update on the viewer's dispatcher, so this can be called
                // from a worker thread; nothing happens before the template has supplied the
                // export panel.
                Dispatcher.BeginInvoke(() =>
                                           {
                                               // NaN marks unknown progress and switches the bar to
                                               // indeterminate; any other value turns that off and
                                               // is shown as the progress.
                                               if (double.IsNaN(newProgressValue))
                                               {
                                                   _exportControl.IsIndeterminate = true;
                                               }
                                               else
                                               {
                                                   _exportControl.IsIndeterminate = false;
                                                   _exportControl.Progress = newProgressValue;
                                               }
                                           });
            }
        }

        #endregion // SetExportProgress

        #region NotifyExportProgress

        internal void NotifyExportProgress(int elementsProcessed, int totalElements, bool isSaving)
        {
            if (ExportProgress != null)
            {
                ExportProgress(this, new ExportProgressEventArgs(elementsProcessed, totalElements, isSaving));
            }
        }

        #endregion // NotifyExportProgress

        #region NotifyExportCanceled

        internal void NotifyExportCanceled(Exception error, Stream stream)
        {
            SetExportProgress(0);
            if (ExportCanceled != null)
            {
                ExportCanceled(this, new ExportCanceledEventArgs { Error = error, Stream = stream });
            }
        }

        #endregion // NotifyExportCanceled

        #region NotifyRenderingError

        internal bool NotifyRenderingError(ErrorEventArgs args)
        {
            if (RenderingError != null)
            {
                // Handlers run one at a time in subscription order, and the first one that sets
                // Handled stops the rest: with three handlers where the second sets Handled, the
                // third never runs and the method returns true.
                var handlers = RenderingError.GetInvocationList().Cast<EventHandler<ErrorEventArgs>>();
                foreach (var handler in handlers)
                {
                    handler(this, args);
                    if (args.Handled)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        #endregion // NotifyRenderingError

        #region NotifyPrintStarted

        internal void NotifyPrintStarted(EventArgs eventArgs)
        {
            if (PrintStarted != null)
            {
                PrintStarted(this, eventArgs);
            }
        }

        #endregion //NotifyPrintStarted

        #region NotifyPrintFinished

        internal void NotifyPrintFinished(PrintFinishedEventArgs eventArgs)
        {
            if (PrintFinished != null)
            {
                PrintFinished(this, eventArgs);
            }
        }

        #endregion //PrintingFinished

        #region NotifyPrintPreparingStarted

        internal void NotifyPrintPreparingStarted(EventArgs eventArgs)
        {
            if (PrintPreparingStarted != null)
            {
                PrintPreparingStarted(this, eventArgs);
            }
        }

        #endregion //NotifyPrintPreparingStarted

        #region NotifyPrintPreparingFinished

        internal void NotifyPrintPreparingFinished(PrintPreparingFinishedEventArgs eventArgs)
        {
            if (PrintPreparingFinished != null)
            {
                PrintPreparingFinished(this, eventArgs);
            }
        }

        #endregion //NotifyPrintPreparingFinished

        #region ClearPageContainer

        internal void ClearPageContainer()
        {
            if (_pageContainer != null)
            {
                // Removes the rendered page but leaves the page container's size as it was.
                _pageContainer.Children.Clear();
            }
        }

        #endregion // ClearPageContainer

        #region ApplyAutoRender

        /// <summary>
        /// Applies or removes AutoRender based on the value of the <see cref="AutoRender"/> property.
        /// </summary>
        internal void ApplyAutoRender()
        {
            // Auto-render requests from DataReady, from ParameterReady and from setting the
            // property all pass through this check, so nothing starts while AutoRender is false.
            if (IsInDesignMode() || !AutoRender)
            {
                return;
            }
            ViewerStateMachine.ApplyAutoRender();
        }

        #endregion // ApplyAutoRender

        #region RenderForPrinting

        internal RenderedObject RenderForPrinting(Page page)
        {
            // Passes true as the last argument, where Render passes false for on-screen display.
            var renderedPage = _renderer.Render(page, null, true);
            return renderedPage;
        }

        #endregion // RenderForPrinting

        #region LoadErrorState

        internal void LoadErrorState(ErrorState errorState)
        {
            // Goes through the ErrorState property so the error control, when present, shows the
            // error at once.
            ErrorState = errorState;
        }

        #endregion // LoadErrorState

        #region CollapseParametersPane

        internal void CollapseParametersPane()
        {
            if (_parametersPane != null)
            {
                // Only the pane's inner PanelVisibility is collapsed; its own Visibility is left
                // unchanged.
                _parametersPane.PanelVisibility = Visibility.Collapsed;
            }
        }

        #endregion // CollapseParametersPane

        #region toolbar actions

        // Disables navigation, export and zoom buttons and resets the page counters; every toolbar
        // helper below does nothing when no toolbar has been found or set.
        internal void DisableToolbar()
        {
            DisableToolBarNavigationButtons();
            DisableToolBarExportButtons();
            DisableToolBarZoomButtons();
            ResetToolBarPageCounters();
        }

        internal void EnableReportParametersPanelControlSubmitButton()
        {
            // Each of these helpers returns quietly before the template has supplied the
            // parameters pane.
            if (_parametersPane == null)
            {
                return;
            }
            _parametersPane.EnableSubmitButton();
        }

        internal void DisableReportParametersPanelControlSubmitButton()
        {
            if (_parametersPane == null)
            {
                return;
            }
            _parametersPane.DisableSubmitButton();
        }

        internal void EnableToolBarNavigationButtons()
        {
            if (_toolBar == null)
            {
                return;
            }
            _toolBar.EnableNavigationButtons();
        }

        internal void EnableToolBarZoomButtons()
        {
            if (_toolBar == null)
            {
                return;
            }
            _toolBar.EnableZoomButtons();
        }

        internal void EnableToolBarExportButtons()
        {
            if (_toolBar == null)
            {
                return;
            }
            _toolBar.EnableExportButtons();
        }

        internal void ResetToolBarPageCounters()
        {
            if (_toolBar == null)
            {
                return;
            }
            _toolBar.ResetPageCounters();
        }

        internal void DisableToolBarNavigationButtons()
        {
            if (_toolBar == null)
            {
                return;
            }
            _toolBar.DisableNavigationButtons();
        }

        internal void DisableToolBarZoomButtons()
        {
            if (_toolBar == null)
            {
                return;
            }
            _toolBar.DisableZoomButtons();
        }

        internal void DisableToolBarExportButtons()
        {
            if (_toolBar == null)
            {
                return;
            }
            _toolBar.DisableExportButtons();
        }

        internal void UpdateToolBarCurrentPage(int currentPage)
        {
            if (_toolBar == null)
            {
                return;
            }
            _toolBar.UpdatePageNumber(currentPage);
        }

        internal void UpdateToolBarTotalPages(int totalPages)
        {
            if (_toolBar == null)
            {
                return;
            }
            _toolBar.UpdateTotalPages(totalPages);
        }

        #endregion // toolbar actions

        #region CheckForReportParameters

        internal void CheckForReportParameters(bool reset)
        {
            // With reset, the viewer goes to the Started state, clears the shown page and prepares
            // the view model before parameters are requested again.
            if (reset)
            {
                SetVisualState(VisualStartedState);
                // Before the template is applied there is no page container, and the method
                // returns without loading parameters.
                if (_pageContainer == null)
                {
                    return;
                }
                _pageContainer.Children.Clear();
                // The view model hides the pane when IsParametersPaneVisible is false and starts
                // from the values read from the bound Parameters.
                _parametersViewModel.ForceHideParametersPane = !IsParametersPaneVisible;
                _parametersViewModel.BindedParameterValues = GetParameterValuesFromBinding();
                _parametersViewModel.Reset();
            }
            // Both paths end by asking the state machine for parameter values with the view
            // model's current selection.
            LoadReportParameters();
        }

        #endregion // CheckForReportParameters

        #region ReportPrintProgress

        internal void ReportPrintProgress(int pageNumber, int totalPages)
        {
            if (_tbkPreparingToPrint == null)
            {
                return;
            }
            // The zero check guards the division below and shows 0 percent before any page count
            // is known.
            if (pageNumber == 0 || totalPages == 0)
            {
                _tbkPreparingToPrint.Text = SR.PreparingToPrintMsg(0);
            }
            else
            {
                // Integer percent truncated towards zero: page 3 of 8 gives 300 / 8 = 37.
                _tbkPreparingToPrint.Text = SR.PreparingToPrintMsg(pageNumber * 100 / totalPages);
            }
        }

        #endregion // ReportPrintProgress

        #region SetVisualState

        /// <summary>
        /// Set a <see cref="T:System.Windows.VisualState"/> using the <see cref="M:System.Windows.VisualStateManager.GoToElementState(System.Windows.FrameworkElement,System.String,System.Boolean)"/> method when implemented in a derived class.
        /// </summary>
        /// <param name="state">The state.</param>
        internal void SetVisualState(string state)
        {
            // A null or blank state name is treated as the Empty state.
            if (String.IsNullOrWhiteSpace(state))
            {
                state = VisualEmptyState;
            }
            // States of the parameters and exporting groups go straight to GoToState without
            // touching the current or previous state.
            if (state != VisualParametersCollapsedState && state != VisualParametersExpandedState
                && state != VisualExportingCollapsedState && state != VisualExportingExpandedState)
            {
                // Moving from one error state to another is dropped entirely, so PreviousState
                // keeps the state from before the first error: Loaded, then FatalErrorOccurred,
                // then NonFatalErrorOccurred leaves the fatal state shown and PreviousState at
                // Loaded.
                if (state == VisualFatalErrorOccurredState || state == VisualNonFatalErrorOccurredState)
                {
                    if (_currentState == VisualFatalErrorOccurredState || _currentState == VisualNonFatalErrorOccurredState)
                    {
                        return;
                    }
                }
                PreviousState = _currentState;
                _currentState = state;
            }
            // The last argument is false, so the state changes without transition animations.
            VisualStateManager.GoToState(this, state, false);
        }

        #endregion // SetVisualState

        #region AreLocalSettingsSpecified

        internal bool AreLocalSettingsSpecified()
        {
            if (IsInDesignMode())
            {
                // In design mode there is no state machine, so only the settings type is checked.
                return RenderSettings is ClientRenderSettings;
            }
            return RenderSettings is ClientRenderSettings || ViewerStateMachine.ReportDefinition != null;
        }

        #endregion // AreLocalSettingsSpecified

        #region Render

        internal void Render(Page page, bool setLoadedState)
        {
            if (_pageContainer == null)
            {
                return;
            }
            // Callers choose whether showing a page also moves the viewer to the Loaded state.
            if (setLoadedState)
            {
                SetVisualState(VisualLoadedState);
            }
            _pageContainer.Children.Clear();
            // The container is cleared first, so a page whose representation is not a
            // FrameworkElement leaves the area empty and skips the margin and fit update.
            var renderedPage = _renderer.Render(page, null, false);
            var container = renderedPage.Representation as FrameworkElement;
            if (container == null)
            {
                return;
            }
            Canvas.SetTop(container, 0);
            Canvas.SetLeft(container, 0);
            // The page container takes the rendered element's explicit size, which AdjustMargins
            // uses to size the margin container.
            _pageContainer.Width = container.Width;
            _pageContainer.Height = container.Height;
            _pageContainer.Children.Add(container);
            // Margins, page fit and zoom are recomputed for each page shown, since pages may
            // differ in size.
            AdjustMargins();
        }

        #endregion // Render

        #region LoadParametersViewModel

        internal void LoadParametersViewModel(IEnumerable<Synetors.Reports.Engine.Parameter> parameters)
        {
            // The Started state is set before the view model receives the parameters.
            SetVisualState(VisualStartedState);
            _parametersViewModel.LoadReportParameters(parameters);
        }

        #endregion // LoadParametersViewModel

        /// <summary>
        /// The event handler of the <see cref="ErrorClosed"/> event.
        /// </summary>
        internal void ErrorClosed(object sender, EventArgs e)
        {
            // The state machine is null in design mode, so a closed error is ignored there.
            if (ViewerStateMachine != null)
            {
                ViewerStateMachine.ErrorClosed(sender, e);
            }
        }

        #region GetParameterValuesFromBinding

        internal IDictionary<string, string> GetParameterValuesFromBinding()
        {
            // An empty collection yields null, not an empty dictionary.
            if (Parameters.Count == 0)
            {
                return null;
            }
            // Duplicate names are found by comparing the distinct count with the total: names A, A
            // and B give 2 distinct against 3, so an error is reported and null is returned.
            var paramNames = Parameters.Select(x => x.ParameterName).Distinct();
            if (paramNames.Count() < Parameters.Count())
            {
                ViewerStateMachine.CheckIfErrorOccurred(new ReportViewerException(SR.ParameterNamesMustBeUniqueErrorMsg));
                return null;
            }
            // The first parameter missing a name or a value reports its error through the state
            // machine and stops; the caller then receives null, as for an empty collection.
            foreach (var item in Parameters)
            {
                if (!item.ParameterNameSet)
                {
                    ViewerStateMachine.CheckIfErrorOccurred(new ReportViewerException(SR.ParameterNameNotSetErrorMsg));
                    return null;
                }
                if (!item.ParameterValueSet)
                {
                    ViewerStateMachine.CheckIfErrorOccurred(new ReportViewerException(SR.ParameterValueNotSetErrorMsg));
                    return null;
                }
            }
            // Values are sent as strings from ToString, and a null value stays null in the
            // dictionary.
            return Parameters.ToDictionary(parameter => parameter.ParameterName, parameter =>
            {
                if (parameter.ParameterValue != null)
                {
                    return parameter.ParameterValue.ToString();
                }
                return null;
            });
        }

        #endregion // GetParameterValuesFromBinding

        #region Repaginate

        internal void Repaginate(PageSettingsData pageSettingsData)
        {
            ViewerStateMachine.Repaginate(pageSettingsData);
        }

        #endregion // Repaginate

        #endregion // Internal Methods

        #region Private Methods

        #region Can be merged - UnsubscribeDataReadyNotification

        private void UnsubscribeDataReadyNotification()
        {
            // Does nothing when there are no settings to detach from.
            if (RenderSettings != null)
            {
                UnsubscribeDataReadyNotification(RenderSettings);
            }
        }

        // Clearing the flag lets the next settings object subscribe again through
        // SubscribeDataReadyNotification.
        private void UnsubscribeDataReadyNotification(ViewerRenderSettings settings)
        {
            settings.DataReady -= OnDataReadyTriggerAutoRender;
            _subscribedToDataNotificationFlag = false;
        }

        #endregion // UnsubscribeDataReadyNotification

        #region Can be merged - ParameterReady

        private void ParameterReady(object sender, EventArgs e)
        {
            // Waits until every bound parameter has both a name and a value; until then each
            // ParameterReady notification is ignored.
            foreach (var item in Parameters)
            {
                if (!item.ParameterNameSet || !item.ParameterValueSet)
                {
                    return;
                }
            }
            // The handlers are removed before auto-rendering, so later parameter changes do not
            // start another render; parameters added later are subscribed again by
            // ParametersCollectionChanged.
            UnsubscribeParameterReadyNotification();
            ApplyAutoRender();
        }

        #endregion // ParameterReady

        #region Can be merged - UnsubscribeParameterReadyNotification

        private void UnsubscribeParameterReadyNotification()
        {
            foreach (var item in Parameters)
            {
                item.ParameterReady -= ParameterReady;
            }
        }

        #endregion // UnsubscribeParameterReadyNotification

        #region Can be merged - SubscribeDataReadyNotification

        private void SubscribeDataReadyNotification()
        {
            // Repeated HasValidSettings calls while data is missing attach the handler only once.
            if (_subscribedToDataNotificationFlag)
            {
                return;
            }
            RenderSettings.DataReady += OnDataReadyTriggerAutoRender;
            _subscribedToDataNotificationFlag = true;
        }

        #endregion // SubscribeDataReadyNotification

        #region Can be merged - OnDataReadyTriggerAutoRender

        // Data becoming ready goes through ApplyAutoRender, so it renders only when AutoRender is
        // true.
        private void OnDataReadyTriggerAutoRender(object sender, EventArgs e)
        {
            ApplyAutoRender();
        }

        #endregion // OnDataReadyTriggerAutoRender

        #region Can be merged - RenderSettingsPropertyChanged

        /// <summary>
        /// Method invoked when a property on the RenderSettings property value changes..
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">Arguments of the event.</param>
        private void RenderSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The settings are read from the current RenderSettings value, not from the sender,
            // because OnRenderSettingsChanged replays changes with the viewer as the sender.
            var newServerSettings = RenderSettings as ServerRenderSettings;
            var newClientSettings = RenderSettings as ClientRenderSettings;
            if (IsInDesignMode())
            {
                return;
            }
            // Server settings forward only the definition and endpoint URIs, client settings only
            // the definition URI and data sources; any other property name is ignored.
            if (newServerSettings != null)
            {
                switch (e.PropertyName)
                {
                    case "DefinitionUri":
                        ViewerStateMachine.DefinitionUri = newServerSettings.DefinitionUri;
                        break;
                    case "ServiceEndpointUri":
                        ViewerStateMachine.ServerUri = newServerSettings.ServiceEndpointUri;
                        break;
                }
            }
            else if (newClientSettings != null)
            {
                switch (e.PropertyName)
                {
                    case "DefinitionUri":
                        ViewerStateMachine.DefinitionUri = newClientSettings.DefinitionUri;
                        break;
                    case "DataSources":
                        ViewerStateMachine.DataSources = newClientSettings.DataSources;
                        break;
                }
            }
        }

        #endregion // RenderSettingsPropertyChanged

        // Reports the explicit Width and Height set by AdjustMargins, which stay NaN until it has
        // run.
        private Size ContentSize
        {
            get
            {
                if (_marginContainer != null)
                {
                    return new Size(_marginContainer.Width, _marginContainer.Height);
                }
                // AdjustViewport reads this only when the scroll helper exists, and the scroll
                // helper is created together with the margin container, so Size.Empty does not
                // reach the size calculation there.
                return Size.Empty;
            }
        }

        private ScaleTransform ContentScaleTransformation
        {
            get
            {
                return _marginContainerScale;
            }
        }

        #region Can be merged - AdjustMargins

        // Wraps the page in PageMargin and then refits: a page 800 by 1000 with the default margin
        // of 20 on each side gives a margin container of 840 by 1040 with the page placed at (20,
        // 20).
        private void AdjustMargins()
        {
            if (_marginContainer == null || _reportPanel == null || _pageContainer == null)
            {
                return;
            }
            _marginContainer.Width = _pageContainer.Width + PageMargin.Left + PageMargin.Right;
            _marginContainer.Height = _pageContainer.Height + PageMargin.Top + PageMargin.Bottom;
            Canvas.SetLeft(_pageContainer, PageMargin.Left);
            Canvas.SetTop(_pageContainer, PageMargin.Top);
            // Forcing layout here gives the margin container and scroll viewer up-to-date
            // ActualWidth and ActualHeight before FitToWidth or FitToPage read them.
            _reportPanel.UpdateLayout();
            // In Width or Page mode the new ZoomScale reaches AdjustViewport through
            // OnZoomScaleChanged; in ZoomScale mode the zoom does not change, so AdjustViewport is
            // called directly below.
            ApplyPageFit();
            if (PageFit == PageFit.ZoomScale)
            {
                AdjustViewport();
            }
        }

        #endregion // AdjustMargins

        #region Can be merged - ApplyPageFit()

        // Only the Width and Page modes change the zoom; any other value leaves ZoomScale as it
        // is.
        private void ApplyPageFit()
        {
            switch (PageFit)
            {
                case PageFit.Width:
                    FitToWidth();
                    break;
                case PageFit.Page:
                    FitToPage();
                    break;
                default:
                    return;
            }
        }

        #endregion // ApplyPageFit()

        #region Can be merged - AdjustViewport

        private void AdjustViewport()
        {
            // ZoomScale is a percentage, so 150 gives a scale factor of 1.5.
            double scale = ZoomScale / 100d;
            if (ContentScaleTransformation != null)
            {
                ContentScaleTransformation.ScaleX = scale;
                ContentScaleTransformation.ScaleY = scale;
            }
            if (_scrollHelperPanel != null)
            {
                // The scroll helper is given the scaled size so the scroll viewer's extent matches
                // what is drawn: a container of 840 by 1040 at 1.5 gives 1260 by 1560.
                _scrollHelperPanel.Width = ContentSize.Width * scale;
                _scrollHelperPanel.Height = ContentSize.Height * scale;
            }
        }

        #endregion // AdjustViewport

        #region ReportPanelMouseLeftButtonDown

        // Records the press point relative to the scroll viewer and the offsets at that moment, so
        // each move scrolls by the distance from the press instead of adding up small steps.
        private void ReportPanelMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _clickPosition = e.GetPosition(_scvReportPanel);
            // Capturing the mouse on the page container keeps move and release events arriving
            // while the pointer is dragged outside it.
            _pageContainer.CaptureMouse();
            _isMouseCapture = true;
            _currentHorizontalOffset = _scvReportPanel.HorizontalOffset;
            _currentVerticalOffset = _scvReportPanel.VerticalOffset;
        }

        #endregion // ReportPanelMouseLeftButtonDown

        #region ReportPanelMouseMove

        // Scrolls against the drag direction: pressing at (100, 100) and moving to (60, 130) gives
        // a vector of (40, -30), so the view scrolls 40 right and 30 up from where it was at the
        // press.
        private void ReportPanelMouseMove(object sender, MouseEventArgs e)
        {
            if (!_isMouseCapture)
            {
                return;
            }
            Point currentPosition = e.GetPosition(_scvReportPanel);
            Point scrollVector = new Point(_clickPosition.X - currentPosition.X, _clickPosition.Y - currentPosition.Y);
            _scvReportPanel.ScrollToHorizontalOffset(_currentHorizontalOffset + scrollVector.X);
            _scvReportPanel.ScrollToVerticalOffset(_currentVerticalOffset + scrollVector.Y);
        }

        #endregion // ReportPanelMouseMove

        #region ReportPanelMouseLeftButtonUp

        // Releases the capture and ends the drag; further moves do nothing until the next press.
        private void ReportPanelMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _pageContainer.ReleaseMouseCapture();
            _isMouseCapture = false;
        }

        #endregion // ReportPanelMouseLeftButtonUp

        #region OnReportPanelSizeChanged

        // Reapplies the zoom scale and scroll helper size whenever the report panel is resized.
        private void OnReportPanelSizeChanged(object sender, SizeChangedEventArgs e)
        {
            AdjustViewport();
        }

        #endregion // OnReportPanelSizeChanged

        #region Loaded/Unloaded

        // Marks the control loaded and, if the template has already been applied, tells the
        // factory and state machine that the visuals are ready.
        private void ReportViewerLoaded(object sender, RoutedEventArgs e)
        {
            // A second Loaded without an Unloaded in between is ignored.
            if (_viewerControlLoadedFlag)
            {
                return;
            }
            var isInDesignMode = IsInDesignMode();
            // The readiness check shares _lock with OnApplyTemplate, so whichever runs second sees
            // the other's flag.
            lock (_lock)
            {
                _loadedEventCalled = true;
                if (_templateApplied && !isInDesignMode)
                {
                    _viewboxFactory.IsVisualReady = true;
                    ViewerStateMachine.IsVisualReady = true;
                }
            }
            _viewerControlLoadedFlag = true;
        }

        // Clears readiness on unload, so the state machine and factory are told to wait until the
        // next Loaded makes the visuals ready again.
        private void ReportViewerUnloaded(object sender, RoutedEventArgs e)
        {
            if (IsInDesignMode())
            {
                return;
            }
            // _loadedEventCalled stays true after this, so a later template application marks the
            // visuals ready at once.
            _viewerControlLoadedFlag = false;
            _viewboxFactory.IsVisualReady = false;
            ViewerStateMachine.IsVisualReady = false;
        }

        #endregion // Loaded/Unloaded

        #region ViewerPreviewMouseWheel

        // Ctrl with the wheel zooms through the toolbar slider, Shift scrolls horizontally and a
        // plain wheel scrolls vertically, each by a fixed step per notch.
        private void ViewerMouseWheel(object sender, MouseWheelEventArgs e)
        {
            try
            {
                //If the zoom key is pressed zoom the page
                if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                {
                    // Any wheel zoom switches to free zoom, so a later AdjustMargins does not
                    // refit over the user's zoom.
                    PageFit = PageFit.ZoomScale;
                    if (_toolBar != null)
                    {
                        // The zoom change goes through the toolbar slider; with no toolbar the fit
                        // mode changes but the zoom stays where it is.
                        _toolBar.SetSliderZoomScale(e.Delta > 0 ? MouseWheelFactor : -MouseWheelFactor);
                    }
                    _reportPanel.UpdateLayout();
                }
                else if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                {
                    // With Shift, a positive delta scrolls 50 pixels to the right and a negative
                    // one 50 to the left.
                    _scvReportPanel.ScrollToHorizontalOffset(e.Delta > 0
                                                                 ? _scvReportPanel.HorizontalOffset + ScrollFactor
                                                                 : _scvReportPanel.HorizontalOffset - ScrollFactor);
                }
                else
                {
                    // A positive delta, wheel turned away from the user, scrolls 50 pixels up, and
                    // a negative one 50 down.
                    _scvReportPanel.ScrollToVerticalOffset(e.Delta > 0
                                                               ? _scvReportPanel.VerticalOffset - ScrollFactor
                                                               : _scvReportPanel.VerticalOffset + ScrollFactor);
                }
            }
            finally
            {
                // The event is marked handled even when the code above throws, so no parent
                // scrolls as well.
                e.Handled = true;
            }
        }

        #endregion // ViewerPreviewMouseWheel

        #region LoadReportParameters

        // Asks the state machine for parameter values, passing the selection the view model
        // currently holds.
        private void LoadReportParameters()
        {
            if (IsInDesignMode())
            {
                return;
            }
            ViewerStateMachine.GetParametersValues(_parametersViewModel.SelectedParameterValues);
        }

        #endregion // LoadReportParameters

        #region ParametersViewModelParametersNeedToReload

        /// <summary>
        /// Invoked when the _parametersViewModel raises the ParametersNeedToReload event
        /// </summary>
        private void ParametersViewModelParametersNeedToReload(object sender, EventArgs e)
        {
            // Reloads parameters without resetting the view model or the page.
            if (IsInDesignMode())
            {
                return;
            }
            CheckForReportParameters(false);
        }

        #endregion //ParametersViewModelParametersNeedToReload

        #region ParametersViewModelSubmitClicked

        /// <summary>
        /// Invoked when the _parametersViewModel raises the SubmitClicked event
        /// </summary>
        private void ParametersViewModelSubmitClicked(object sender, ParametersValidationEventArgs e)
        {
            // Handles a parameter submit: with validation errors it lists them and stops,
            // otherwise it stores the values and starts processing through the state machine.
            if (IsInDesignMode())
            {
                return;
            }
            var viewModel = sender as ReportParametersViewModel;
            if (viewModel == null)
            {
                return;
            }
            // The toolbar is disabled before validation is checked, so it is also left disabled
            // when the submit is rejected.
            DisableToolbar();
            // Each error is shown as one "name - error" line in a single message box, and
            // SubmitClicked keeps its earlier value.
            if (e.ValidationErrors.Count() > 0)
            {
                var sb = new StringBuilder();
                foreach (var item in e.ValidationErrors)
                {
                    sb.Append(string.Format(CultureInfo.CurrentCulture, "{0} - {1}{2}", item.ParameterDisplayName, item.ValidationError, Environment.NewLine));
                }
                MessageBox.Show(sb.ToString(), SR.ParametersErrorCaption, MessageBoxButton.OK);
            }
            else
            {
                // The stored values are the ones RefreshInternal sends again on later refreshes.
                _selectedParameterValues = viewModel.SelectedParameterValues;
                SubmitClicked = true;
                NotifyReportParametersSubmit();
                ViewerStateMachine.ParametersReady(_selectedParameterValues);
            }
        }

        #endregion // ParametersViewModelSubmitClicked

        #region ParametersViewModelParametersProcessingFinished

        // When the report has parameters the pane is shown and the method waits for a submit;
        // otherwise the pane is collapsed and processing continues at once with the view model's
        // selection.
        private void ParametersViewModelParametersProcessingFinished(object sender, ParametersEventArgs e)
        {
            if (IsInDesignMode())
            {
                return;
            }
            if (_parametersPane != null)
            {
                // Without a parameters pane, before the template is applied, this branch is
                // skipped and processing continues even when the report has parameters.
                if (e.ReportContainsParameters)
                {
                    _parametersPane.Visibility = Visibility.Visible;
                    _parametersPane.PanelVisibility = Visibility.Visible;
                    if (_parametersViewModel != null)
                    {
                        _parametersViewModel.RaiseSubmitCanExecute();
                    }
                    return;
                }
                _parametersPane.Visibility = Visibility.Collapsed;
                _parametersPane.PanelVisibility = Visibility.Collapsed;
            }
            // The pass without parameters stores the selection just like a submit does, but leaves
            // SubmitClicked unchanged.
            _selectedParameterValues = _parametersViewModel.SelectedParameterValues;
            ViewerStateMachine.ParametersReady(_selectedParameterValues);
        }

        #endregion // ParametersViewModelParametersProcessingFinished

        #region BtnCancelPrintingClick

        // The toolbar, submit button and Loaded state are restored before the state machine is
        // told to cancel printing.
        private void BtnCancelPrintingClick(object sender, RoutedEventArgs e)
        {
            EnableToolBarNavigationButtons();
            EnableToolBarExportButtons();
            EnableToolBarZoomButtons();
            EnableReportParametersPanelControlSubmitButton();
            SetVisualState(VisualLoadedState);
            ViewerStateMachine.CancelPrinting();
        }

        #endregion //BtnCancelPrintingClick

        #region HasValidParameters

        // Null or empty Parameters count as valid; otherwise every parameter needs both a name and
        // a value.
        private bool HasValidParameters()
        {
            if (Parameters == null)
            {
                return true;
            }
            foreach (var item in Parameters)
            {
                if (!item.ParameterNameSet || !item.ParameterValueSet)
                {
                    return false;
                }
            }
            return true;
        }

        #endregion // HasValidParameters

        #region ViewerKeyDown

        // Up or Page Up at the top of the scroll range moves to the previous page, and Down or
        // Page Down at the bottom moves to the next one; away from those edges the key is left to
        // normal scrolling.
        private void ViewerKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up || e.Key == Key.PageUp)
            {
                if (_scvReportPanel != null)
                {
                    // Trace: on page 3 with the offset at 0, Up moves to page 2 and scrolls by the
                    // report panel's height, which ScrollViewer limits to the end of the scroll
                    // range, so the new page is shown from its bottom.
                    if (_scvReportPanel.VerticalOffset == 0 && CurrentPage > 1)
                    {
                        --CurrentPage;
                        _scvReportPanel.ScrollToVerticalOffset(_reportPanel.ActualHeight);
                    }
                }
                else
                {
                    // Without a scroll viewer the page changes on every key press.
                    --CurrentPage;
                }
            }
            else if (e.Key == Key.Down || e.Key == Key.PageDown)
            {
                if (_scvReportPanel != null)
                {
                    // The next page is only taken when the offset has reached ScrollableHeight and
                    // pages remain; the view then scrolls back to the top.
                    if (_scvReportPanel.ScrollableHeight == _scvReportPanel.VerticalOffset && ViewerStateMachine.TotalPages > CurrentPage)
                    {
                        CurrentPage++;
                        _scvReportPanel.ScrollToVerticalOffset(0);
                    }
                }
                else
                {
                    CurrentPage++;
                }
            }
        }

        #endregion //ViewerKeyDown

        #region MainPanelLayoutUpdated

        // Runs after every layout pass and skips passes where the main panel has not been given a
        // size yet.
        private void MainPanelLayoutUpdated(object sender, EventArgs e)
        {
            if (_mainPanel.ActualWidth <= 0 || _mainPanel.ActualHeight <= 0)
            {
                return;
            }
            // The clipping geometry is optional; a template without one makes this a no-op.
            var geometry = _mainPanel.FindName(ClippingGeometry) as RectangleGeometry;
            if (geometry == null)
            {
                return;
            }
            // The clip follows the viewer's own actual size, so content is cut off at the
            // control's bounds.
            geometry.Rect = new Rect(0, 0, ActualWidth, ActualHeight);
        }

        #endregion // MainPanelLayoutUpdated

        #endregion // Private Methods

        #region Private Variables

        // ReSharper disable InconsistentNaming
        private Grid _reportPanel;
        // The last state from the normal group set by SetVisualState; it becomes PreviousState on
        // the next change.
        private string _currentState;
        private ScrollViewer _scvReportPanel;
        // Sized by AdjustViewport to the scaled content and used as the scroll viewer's extent.
        private Canvas _scrollHelperPanel;
        // Holds the rendered page; Render sizes it and AdjustMargins places it at the left and top
        // margin.
        private Canvas _pageContainer;
        // Page plus margins; carries the zoom transform and is the size that FitToWidth and
        // FitToPage measure.
        private Canvas _marginContainer;
        // The zoom transform on the margin container, with both scale factors set from ZoomScale
        // by AdjustViewport.
        private ScaleTransform _marginContainerScale;
        // Scroll offsets captured when a drag starts; ReportPanelMouseMove adds the drag distance
        // to them.
        private double _currentVerticalOffset;
        private double _currentHorizontalOffset;
        // ReSharper restore InconsistentNaming

        #endregion // Private Variables

        #endregion // Methods
    }
}

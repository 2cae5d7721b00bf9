#pragma warning disable 1587
namespace Synetors.Controls.Reports.Primitives
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using Synetors.Reports;
    using Synetors.Reports.Excel;
    using Synetors.Reports.Logging;
    using Synetors.Reports.Pdf;
    using SaveFileDialog = Microsoft.Win32.SaveFileDialog;
    using Visibility = System.Windows.Visibility;

    /// <summary>
    /// This provides a toolbar for the report viewer control.
    /// </summary>
    [TemplatePart(Name = DocumentPlaceHolder, Type = typeof(FrameworkElement))]
    public sealed class ReportViewerToolBar : Control
    {

        /// <summary>
        /// Identifies the <see cref="Viewer"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ViewerProperty = DependencyProperty.Register(
           "Viewer",
           typeof(XamReportViewer),
           typeof(ReportViewerToolBar),
           new PropertyMetadata(OnViewerChanged));


        /// <summary>
        /// Identifies the <see cref="ToolBarSettings"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ToolBarSettingsProperty = DependencyProperty.Register(
            "ToolBarSettings",
            typeof(ToolBarSettings),
            typeof(ReportViewerToolBar),
            new PropertyMetadata(OnToolBarSettingsChanged));

        private const string DocumentPlaceHolder = "MainPanel";

        /// <summary>
        /// This is the name of the first button in the template.
        /// </summary>
        private const string BtnFirst = "BtnFirst";

        /// <summary>
        /// This is the name of the previous button in the template.
        /// </summary>
        private const string BtnPrevious = "BtnPrevious";

        /// <summary>
        /// This is the name of the next button in the template.
        /// </summary>
        private const string BtnNext = "BtnNext";

        /// <summary>
        /// This is the name of the last button in the template.
        /// </summary>
        private const string BtnLast = "BtnLast";

        /// <summary>
        /// This is the name of the export button in the template.
        /// </summary>
        private const string BtnExport = "BtnExport";

        /// <summary>
        /// This is the name of the refresh button in the template.
        /// </summary>
        private const string BtnRefresh = "BtnRefresh";

        /// <summary>
        /// This is the name of the fit to page button.
        /// </summary>
        private const string BtnFitToPage = "BtnFitToPage";

        /// <summary>
        /// This is the name of the fit to width button.
        /// </summary>
        private const string BtnFitToWidth = "BtnFitToWidth";

        /// <summary>
        /// This is the name of the zoom slider.
        /// </summary>
        private const string SlrZoomScale = "SlrZoomScale";

        /// <summary>
        /// This is the name of the page number control.
        /// </summary>
        private const string TbxPageNumber = "TbxPageNumber";

        /// <summary>
        /// This is the name of the total pages text block.
        /// </summary>
        private const string TbkTotalPages = "TbkTotalPages";

        /// <summary>
        /// This is the name of the "of" text block.
        /// </summary>
        private const string TbkOf = "TbkOf";

        /// <summary>
        /// This is the name of the export format dropdown.
        /// </summary>
        private const string CbxExportFormat = "CbxExportFormat";

        /// <summary>
        /// This is the name of the zoom out button it the template.
        /// </summary>
        private const string BtnZoomOut = "BtnZoomOut";

        /// <summary>
        /// This is the name of the zoom in button in the template.
        /// </summary>
        private const string BtnZoomIn = "BtnZoomIn";

        /// <summary>
        /// This is the name of the print button in the template.
        /// </summary>
        private const string BtnPrintReport = "BtnPrintReport";

        /// <summary>
        /// This is the name of the page setting button in the template.
        /// </summary>
        private const string BtnPageSettings = "BtnPageSettings";

        /// <summary>
        /// This is the name of the overflow container in the template.
        /// </summary>
        private const string OverflowControlsContainer = "OverflowControlsContainer";

        /// <summary>
        /// This is the name of the button used to display the hidden buttons.
        /// </summary>
        private const string BtnExpandButton = "BtnExpandButton";

        /// <summary>
        /// This is the name of the panel containing the buttons.
        /// </summary>
        private const string ButtonsContainerPanel = "ButtonsContainerPanel";

        /// <summary>
        /// Identifies the <see cref="PageSettingsDialogStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PageSettingsDialogStyleProperty = DependencyProperty.Register(
            "PageSettingsDialogStyle",
            typeof(Style),
            typeof(XamReportViewer),
            null);

        /// <summary>
        /// A lock object used to ensure that the ExportCompleted event handlers are completed.
        /// </summary>
        private static readonly object Lock = new object();

        /// <summary>
        /// The first button.
        /// </summary>
        private Button _btnFirst;

        /// <summary>
        /// The previous button.
        /// </summary>
        private Button _btnPrevious;

        /// <summary>
        /// The next button.
        /// </summary>
        private Button _btnNext;

        /// <summary>
        /// The last button.
        /// </summary>
        private Button _btnLast;

        /// <summary>
        /// The export button.
        /// </summary>
        private Button _btnExport;

        /// <summary>
        /// The fit to page button.
        /// </summary>
        private Button _btnFitToPage;

        /// <summary>
        /// The fit to width button.
        /// </summary>
        private Button _btnFitToWidth;

        /// <summary>
        /// The refresh button.
        /// </summary>
        private Button _btnRefresh;

        /// <summary>
        /// The zoom in button.
        /// </summary>
        private Button _btnZoomIn;

        /// <summary>
        /// The zoom out button.
        /// </summary>
        private Button _btnZoomOut;

        /// <summary>
        /// The print button.
        /// </summary>
        private Button _btnPrintReport;

        /// <summary>
        /// The page settings button.
        /// </summary>
        private Button _btnPageSettings;

        /// <summary>
        /// Expand button.
        /// </summary>
        private Button _btnExpandButton;

        /// <summary>
        /// The page number.
        /// </summary>
        private TextBox _tbxPageNumber;

        /// <summary>
        /// The total number of pages.
        /// </summary>
        private TextBlock _tbkTotalPages;

        /// <summary>
        /// The "of" phrase separator element.
        /// </summary>
        private TextBlock _tbkOf;

        /// <summary>
        /// The zoom scale.
        /// </summary>
        private Slider _slrZoomScale;

        /// <summary>
        /// The export format drop down list.
        /// </summary>
        private ComboBox _cbxExportFormat;

        /// <summary>
        /// Overflow dialog.
        /// </summary>
        private OverflowDialog _overflowDialog;

        /// <summary>
        /// Container panel for the buttons.
        /// </summary>
        private ExpandableStackPanel _buttonsContainerPanel;

        /// <summary>
        /// Gets or sets the report viewer to which the toolbar is attached to
        /// </summary>
        public XamReportViewer Viewer
        {
            get { return (XamReportViewer)this.GetValue(ViewerProperty); }
            set { this.SetValue(ViewerProperty, value); }
        }

        /// <summary>
        /// Gets or sets the settings of the toolbar.
        /// </summary>
        public ToolBarSettings ToolBarSettings
        {
            get { return (ToolBarSettings)this.GetValue(ToolBarSettingsProperty); }
            set { this.SetValue(ToolBarSettingsProperty, value); }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportViewerToolBar"/> class.
        /// </summary>
        public ReportViewerToolBar()
        {
            this.DefaultStyleKey = typeof(ReportViewerToolBar);
            Synetors.Controls.Charts.GenericTheme.ApplyDefaultTemplate(this);
        }

        /// <summary>
        /// Called when the template is applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The template must contain a Panel named MainPanel. Every other part is looked up
            // inside it and is optional.
            var placeHolder = this.GetTemplateChild(DocumentPlaceHolder) as Panel;

            if (placeHolder == null)
            {
                throw new InvalidOperationException(SR.MissingMainPanelErrorMsg);
            }

            this._btnFirst = placeHolder.FindName(BtnFirst) as Button;
            // Navigation, export, fit, refresh and page-number handlers are attached only if a
            // Viewer is already set when the template is applied. The zoom, print, page-settings
            // and expand buttons are wired regardless.
            if (this._btnFirst != null && this.Viewer != null)
            {
                this._btnFirst.Click += this.BtnFirstClick;
            }

            this._btnPrevious = placeHolder.FindName(BtnPrevious) as Button;
            if (this._btnPrevious != null && this.Viewer != null)
            {
                this._btnPrevious.Click += this.BtnPreviousClick;
            }

            this._btnNext = placeHolder.FindName(BtnNext) as Button;
            if (this._btnNext != null && this.Viewer != null)
            {
                this._btnNext.Click += this.BtnNextClick;
            }

            this._btnLast = placeHolder.FindName(BtnLast) as Button;
            if (this._btnLast != null && this.Viewer != null)
            {
                this._btnLast.Click += this.BtnLastClick;
            }

            this._btnExport = placeHolder.FindName(BtnExport) as Button;
            if (this._btnExport != null && this.Viewer != null)
            {
                this._btnExport.Click += this.BtnExportClick;
            }

            this._btnFitToPage = placeHolder.FindName(BtnFitToPage) as Button;
            if (this._btnFitToPage != null && this.Viewer != null)
            {
                this._btnFitToPage.Click += this.BtnFitToPageClick;
            }

            this._btnFitToWidth = placeHolder.FindName(BtnFitToWidth) as Button;
            if (this._btnFitToWidth != null && this.Viewer != null)
            {
                this._btnFitToWidth.Click += this.BtnFitToWidthClick;
            }

            this._btnRefresh = placeHolder.FindName(BtnRefresh) as Button;
            if (this._btnRefresh != null && this.Viewer != null)
            {
                this._btnRefresh.Click += this.BtnRefreshClick;
            }

            this._tbxPageNumber = placeHolder.FindName(TbxPageNumber) as TextBox;
            if (this._tbxPageNumber != null && this.Viewer != null)
            {
                // The page box starts at zero until the viewer reports a page through
                // UpdatePageNumber.
                this._tbxPageNumber.Text = SR.Zero;
                this._tbxPageNumber.KeyDown += this.TbxPageNumberKeyDown;
                this._tbxPageNumber.LostFocus += this.TbxPageNumberLostFocus;
            }

            this._slrZoomScale = placeHolder.FindName(SlrZoomScale) as Slider;
            if (this._slrZoomScale != null && this.Viewer != null)
            {
                this._slrZoomScale.ValueChanged += this.SlrZoomScaleValueChanged;
                // This brings the slider to the viewer's current zoom as soon as the template
                // loads.
                this.NotifyViewerZoomScaleChanged(this, null);
            }

            this._btnZoomIn = placeHolder.FindName(BtnZoomIn) as Button;
            if (this._btnZoomIn != null)
            {
                this._btnZoomIn.Click += this.BtnZoomInClick;
            }

            this._btnZoomOut = placeHolder.FindName(BtnZoomOut) as Button;
            if (this._btnZoomOut != null)
            {
                this._btnZoomOut.Click += this.BtnZoomOutClick;
            }

            this._btnPrintReport = placeHolder.FindName(BtnPrintReport) as Button;
            if (this._btnPrintReport != null)
            {
                this._btnPrintReport.Click += this.BtnPrintReportClick;
            }

            this._btnPageSettings = placeHolder.FindName(BtnPageSettings) as Button;
            if (this._btnPageSettings != null)
            {
                this._btnPageSettings.Click += this.BtnPageSettingsClick;
            }

            this._btnExpandButton = placeHolder.FindName(BtnExpandButton) as Button;
            if (this._btnExpandButton != null)
            {
                this._btnExpandButton.Click += this.BtnExpandButtonClick;
                // The expand button is docked to the right, so it stays at the end of the toolbar.
                DockPanel.SetDock(this._btnExpandButton, Dock.Right);
            }

            this._cbxExportFormat = placeHolder.FindName(CbxExportFormat) as ComboBox;
            this._tbkTotalPages = placeHolder.FindName(TbkTotalPages) as TextBlock;
            this._tbkOf = placeHolder.FindName(TbkOf) as TextBlock;
            this._overflowDialog = placeHolder.FindName(OverflowControlsContainer) as OverflowDialog;

            // The overflow popup is wired only when both it and the expand button exist. It is
            // anchored to the viewer and positioned relative to the expand button.
            if (this._overflowDialog != null && this._btnExpandButton != null)
            {
                this._overflowDialog.PlacementTarget = this.Viewer;
                this._overflowDialog.SetRelativePositionedElement(this._btnExpandButton);
                this._overflowDialog.Closing += this.OverflowDialogClosing;
                this._overflowDialog.Opening += this.OverflowDialogOpening;
            }

            this._buttonsContainerPanel = placeHolder.FindName(ButtonsContainerPanel) as ExpandableStackPanel;

            // All tool groups start disabled. The viewer turns them on later through the Enable
            // methods.
            this.ToggleZoomButtonsStatusHelper(false);
            this.ToggleToolbarExportButtonsStatusHelper(false);
            this.ToggleToolbarNavigationButtonsStatusHelper(false);

            // The settings are applied again here because the template parts did not exist when
            // the settings were first assigned.
            if (this.ToolBarSettings != null)
            {
                ApplyToolBarSettingsPropertyChanges(this, this.ToolBarSettings);
            }
        }

        /// <summary>
        /// Sets the zoom scale based on the mouse wheel factor.
        /// </summary>
        /// <param name="mouseWheelFactor">The mouse wheel factor.</param>
        internal void SetSliderZoomScale(double mouseWheelFactor)
        {
            // The wheel factor is added to the current slider value, so 100 with a factor of 10
            // gives 110. The slider keeps the value within its own Minimum and Maximum, and the
            // change reaches the viewer through SlrZoomScaleValueChanged.
            if (this._slrZoomScale == null)
            {
                return;
            }

            double sliderValue = this._slrZoomScale.Value;

            this._slrZoomScale.Value = sliderValue + mouseWheelFactor;
        }

        /// <summary>
        /// Updates the page number textBox.
        /// </summary>
        /// <param name="pageNumber">The new page number.</param>
        internal void UpdatePageNumber(int pageNumber)
        {
            if (this._tbxPageNumber == null)
            {
                return;
            }

            this._tbxPageNumber.Text = pageNumber.ToString(CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Updates the page number textBox.
        /// </summary>
        /// <param name="totalPages">The total numer of pages.</param>
        internal void UpdateTotalPages(int totalPages)
        {
            if (this._tbkTotalPages == null)
            {
                return;
            }

            this._tbkTotalPages.Text = totalPages.ToString(CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Enables the navigation buttons.
        /// </summary>
        internal void EnableNavigationButtons()
        {
            // The Enable and Disable methods queue their work on the dispatcher, so they can be
            // called from any thread. The buttons change only once the UI thread runs the queued
            // call.
            this.Dispatcher.BeginInvoke(new EnableButtonsDelegate(this.ToggleToolbarNavigationButtonsStatusHelper), true);
        }

        /// <summary>
        /// Enables the export buttons.
        /// </summary>
        internal void EnableExportButtons()
        {
            this.Dispatcher.BeginInvoke(new EnableButtonsDelegate(this.ToggleToolbarExportButtonsStatusHelper), true);
        }

        /// <summary>
        /// Enables the zoom buttons.
        /// </summary>
        internal void EnableZoomButtons()
        {
            this.Dispatcher.BeginInvoke(new EnableButtonsDelegate(this.ToggleZoomButtonsStatusHelper), true);
        }

        /// <summary>
        /// Disables the navigation buttons.
        /// </summary>
        internal void DisableNavigationButtons()
        {
            this.Dispatcher.BeginInvoke(new EnableButtonsDelegate(this.ToggleToolbarNavigationButtonsStatusHelper), false);
        }

        /// <summary>
        /// Disables the zoom buttons.
        /// </summary>
        internal void DisableZoomButtons()
        {
            this.Dispatcher.BeginInvoke(new EnableButtonsDelegate(this.ToggleZoomButtonsStatusHelper), false);
        }

        /// <summary>
        /// Resets the page counters.
        /// </summary>
        internal void ResetPageCounters()
        {
            Action resetPageCounters = () =>
            {
                if (this._tbxPageNumber != null)
                {
                    this._tbxPageNumber.Text = SR.Zero;
                }

                if (this._tbkTotalPages != null)
                {
                    this._tbkTotalPages.Text = SR.Zero;
                }
            };

            // The counters are reset through the dispatcher, for the same reason as the button
            // toggles above.
            this.Dispatcher.BeginInvoke(resetPageCounters);
        }

        /// <summary>
        /// Disables the export buttons.
        /// </summary>
        internal void DisableExportButtons()
        {
            this.Dispatcher.BeginInvoke(new EnableButtonsDelegate(this.ToggleToolbarExportButtonsStatusHelper), false);
        }

        /// <summary>
        /// Called when the toolbar settings are changed.
        /// </summary>
        /// <param name="d">The dependency object.</param>
        /// <param name="e">The dependency property change event arguments.</param>
        private static void OnToolBarSettingsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var toolbar = (ReportViewerToolBar)d;
            var oldSettings = (ToolBarSettings)e.OldValue;
            var newSettings = (ToolBarSettings)e.NewValue;

            // Moving the subscription from the old settings object to the new one means only the
            // current settings can change the toolbar.
            if (oldSettings != null)
            {
                oldSettings.PropertyChanged -= toolbar.ToolBarSettingsPropertyChanged;
            }

            if (newSettings != null)
            {
                newSettings.PropertyChanged += toolbar.ToolBarSettingsPropertyChanged;
            }

            // This runs even before the template is applied. Any part not yet found is null and is
            // skipped by the Apply methods.
            ApplyToolBarSettingsPropertyChanges(toolbar, newSettings);
        }

        /// <summary>
        /// Applies the settings changes to the toolbar.
        /// </summary>
        /// <param name="toolbar">The toolbar to which to apply the settings to.</param>
        /// <param name="toolBarSettings">The toolbar settings.</param>
        private static void ApplyToolBarSettingsPropertyChanges(ReportViewerToolBar toolbar, ToolBarSettings toolBarSettings)
        {
            if (toolbar != null)
            {
                // Null settings mean the toolbar and every tool are shown.
                toolbar.Visibility = toolBarSettings == null ? Visibility.Visible : toolBarSettings.ToolBarVisibility;

                ApplyJumpToPageVisibility(toolbar, toolBarSettings);
                ApplyPagerVisibility(toolbar, toolBarSettings);
                ApplyRefreshVisibility(toolbar, toolBarSettings);
                ApplyExportVisibility(toolbar, toolBarSettings);
                ApplyZoomScaleVisibility(toolbar, toolBarSettings);
                ApplyFitToPageVisibility(toolbar, toolBarSettings);
                ApplyFitToWidthVisibility(toolbar, toolBarSettings);
                ApplyPrintVisibility(toolbar, toolBarSettings);
                ApplyPageSettingsVisibility(toolbar, toolBarSettings);
            }
        }

        /// <summary>
        /// Applies the settings of the "Jump to page" controls.
        /// </summary>
        /// <param name="toolbar">The toolbar.</param>
        /// <param name="toolBarSettings">The tool bar settings.</param>
        private static void ApplyJumpToPageVisibility(ReportViewerToolBar toolbar, ToolBarSettings toolBarSettings)
        {
            if (toolbar._tbxPageNumber != null)
            {
                toolbar._tbxPageNumber.Visibility = toolBarSettings == null ? Visibility.Visible : toolBarSettings.JumpToPageVisibility;
            }

            if (toolbar._tbkOf != null)
            {
                toolbar._tbkOf.Visibility = toolBarSettings == null ? Visibility.Visible : toolBarSettings.JumpToPageVisibility;
            }

            if (toolbar._tbkTotalPages != null)
            {
                toolbar._tbkTotalPages.Visibility = toolBarSettings == null ? Visibility.Visible : toolBarSettings.JumpToPageVisibility;
            }
        }

        /// <summary>
        /// Applies the settigns of the pager controls.
        /// </summary>
        /// <param name="toolbar">The toolbar.</param>
        /// <param name="toolBarSettings">The tool bar settings.</param>
        private static void ApplyPagerVisibility(ReportViewerToolBar toolbar, ToolBarSettings toolBarSettings)
        {
            if (toolbar._btnNext != null)
            {
                toolbar._btnNext.Visibility = toolBarSettings == null ? Visibility.Visible : toolBarSettings.PagerVisibility;
            }

            if (toolbar._btnPrevious != null)
            {
                toolbar._btnPrevious.Visibility = toolBarSettings == null ? Visibility.Visible : toolBarSettings.PagerVisibility;
            }

            if (toolbar._btnFirst != null)
            {
                toolbar._btnFirst.Visibility = toolBarSettings == null ? Visibility.Visible : toolBarSettings.PagerVisibility;
            }

            if (toolbar._btnLast != null)
            {
                toolbar._btnLast.Visibility = toolBarSettings == null ? Visibility.Visible : toolBarSettings.PagerVisibility;
            }
        }

        /// <summary>
        /// Applies the settings of the refresh button.
        /// </summary>
        /// <param name="toolbar">The toolbar.</param>
        /// <param name="toolBarSettings">The tool bar settings.</param>
        private static void ApplyRefreshVisibility(ReportViewerToolBar toolbar, ToolBarSettings toolBarSettings)
        {
            if (toolbar._btnRefresh != null)
            {
                toolbar._btnRefresh.Visibility = toolBarSettings == null ? Visibility.Visible : toolBarSettings.RefreshVisibility;
            }
        }

        /// <summary>
        /// Applies the settings of the export buttons.
        /// </summary>
        /// <param name="toolbar">The toolbar.</param>
        /// <param name="toolBarSettings">The tool bar settings.</param>
        private static void ApplyExportVisibility(ReportViewerToolBar toolbar, ToolBarSettings toolBarSettings)
        {
            if (toolbar._cbxExportFormat != null)
            {
                toolbar._cbxExportFormat.Visibility = toolBarSettings == null ? Visibility.Visible : toolBarSettings.ExportVisibility;
            }

            if (toolbar._btnExport != null)
            {
                toolbar._btnExport.Visibility = toolBarSettings == null ? Visibility.Visible : toolBarSettings.ExportVisibility;
            }
        }

        /// <summary>
        /// Applies the settings of the "ZoomScale" control.
        /// </summary>
        /// <param name="toolbar">The toolbar.</param>
        /// <param name="toolBarSettings">The tool bar settings.</param>
        private static void ApplyZoomScaleVisibility(ReportViewerToolBar toolbar, ToolBarSettings toolBarSettings)
        {
            if (toolbar._btnZoomIn != null)
            {
                toolbar._btnZoomIn.Visibility = toolBarSettings == null ? Visibility.Visible : toolBarSettings.ZoomScaleVisibility;
            }

            if (toolbar._btnZoomOut != null)
            {
                toolbar._btnZoomOut.Visibility = toolBarSettings == null ? Visibility.Visible : toolBarSettings.ZoomScaleVisibility;
            }

            if (toolbar._slrZoomScale != null)
            {
                toolbar._slrZoomScale.Visibility = toolBarSettings == null ? Visibility.Visible : toolBarSettings.ZoomScaleVisibility;
            }
        }

        /// <summary>
        /// Applies the settings of the "Fit to page" button.
        /// </summary>
        /// <param name="toolbar">The toolbar.</param>
        /// <param name="toolBarSettings">The tool bar settings.</param>
        private static void ApplyFitToPageVisibility(ReportViewerToolBar toolbar, ToolBarSettings toolBarSettings)
        {
            if (toolbar._btnFitToPage != null)
            {
                toolbar._btnFitToPage.Visibility = toolBarSettings == null ? Visibility.Visible : toolBarSettings.FitToPageVisibility;
            }
        }

        /// <summary>
        /// Applies the settings of the "Fit to width" button.
        /// </summary>
        /// <param name="toolbar">The toolbar.</param>
        /// <param name="toolBarSettings">The tool bar settings.</param>
        private static void ApplyFitToWidthVisibility(ReportViewerToolBar toolbar, ToolBarSettings toolBarSettings)
        {
            if (toolbar._btnFitToWidth != null)
            {
                toolbar._btnFitToWidth.Visibility = toolBarSettings == null ? Visibility.Visible : toolBarSettings.FitToWidthVisibility;
            }
        }

        /// <summary>
        /// Applies the settings of the print button.
        /// </summary>
        /// <param name="toolbar">The toolbar.</param>
        /// <param name="toolBarSettings">The tool bar settings.</param>
        private static void ApplyPrintVisibility(ReportViewerToolBar toolbar, ToolBarSettings toolBarSettings)
        {
            if (toolbar._btnPrintReport != null)
            {
                toolbar._btnPrintReport.Visibility = toolBarSettings == null ? Visibility.Visible : toolBarSettings.PrintVisibility;
            }
        }

        /// <summary>
        /// Applies the settings of the page settings button.
        /// </summary>
        /// <param name="toolbar">The toolbar.</param>
        /// <param name="toolBarSettings">The tool bar settings.</param>
        private static void ApplyPageSettingsVisibility(ReportViewerToolBar toolbar, ToolBarSettings toolBarSettings)
        {
            if (toolbar._btnPageSettings != null)
            {
                toolbar._btnPageSettings.Visibility = toolBarSettings == null ? Visibility.Visible : toolBarSettings.PageSettingsVisibility;
            }
        }

        /// <summary>
        /// Called when the viewer is changed.
        /// </summary>
        /// <param name="d">The dependency object.</param>
        /// <param name="e">The dependency property change event arguments.</param>
        private static void OnViewerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var toolbar = (ReportViewerToolBar)d;

            // The old viewer is unsubscribed, so it no longer drives the slider.
            if (e.OldValue != null)
            {
                var oldViewer = (XamReportViewer)e.OldValue;
                oldViewer.ZoomScaleChanged -= toolbar.NotifyViewerZoomScaleChanged;
            }

            if (e.NewValue != null)
            {
                var viewer = (XamReportViewer)e.NewValue;
                // The viewer gets a back reference to this toolbar.
                viewer.ToolBar = toolbar;

                viewer.ZoomScaleChanged += toolbar.NotifyViewerZoomScaleChanged;
                // The slider is synced right away, so it does not wait for the next zoom change.
                toolbar.NotifyViewerZoomScaleChanged(d, null);
            }
        }

        /// <summary>
        /// Called wwhen the toolbar settings have changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The property change event arguments.</param>
        private void ToolBarSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ApplyToolBarSettingsPropertyChanges(this, this.ToolBarSettings);
        }

        /// <summary>
        /// Notifies the toolbar that the zoom scale on the viewer has been changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The event arguments.</param>
        private void NotifyViewerZoomScaleChanged(object sender, EventArgs eventArgs)
        {
            if (this._slrZoomScale != null)
            {
                // This is reached only while a Viewer is attached, either through its event or
                // after it has been set.
                this._slrZoomScale.Value = this.Viewer.ZoomScale;
            }
        }

        /// <summary>
        /// Toggles the export buttons status.
        /// </summary>
        /// <param name="enabled">A value indicating whether buttons are enabled or not.</param>
        private void ToggleToolbarExportButtonsStatusHelper(bool enabled)
        {
            if (this._cbxExportFormat != null)
            {
                this._cbxExportFormat.IsEnabled = enabled;
            }

            if (this._btnExport != null)
            {
                this._btnExport.IsEnabled = enabled;
            }

            if (this._btnPrintReport != null)
            {
                this._btnPrintReport.IsEnabled = enabled;
            }

            if (this._btnPageSettings != null)
            {
                this._btnPageSettings.IsEnabled = enabled;
            }
        }

        /// <summary>
        /// Toggles the zoom buttons status.
        /// </summary>
        /// <param name="enabled">A value indicating whether buttons are enabled or not.</param>
        private void ToggleZoomButtonsStatusHelper(bool enabled)
        {
            if (this._slrZoomScale != null)
            {
                this._slrZoomScale.IsEnabled = enabled;
            }

            if (this._btnZoomIn != null)
            {
                this._btnZoomIn.IsEnabled = enabled;
            }

            if (this._btnZoomOut != null)
            {
                this._btnZoomOut.IsEnabled = enabled;
            }

            if (this._btnFitToPage != null)
            {
                this._btnFitToPage.IsEnabled = enabled;
            }

            if (this._btnFitToWidth != null)
            {
                this._btnFitToWidth.IsEnabled = enabled;
            }
        }

        /// <summary>
        /// Toggles the toolbar navigation buttons status.
        /// </summary>
        /// <param name="enabled">A value indicating whether buttons are enabled or not.</param>
        private void ToggleToolbarNavigationButtonsStatusHelper(bool enabled)
        {
            if (this._btnFirst != null)
            {
                this._btnFirst.IsEnabled = enabled;
            }

            if (this._btnPrevious != null)
            {
                this._btnPrevious.IsEnabled = enabled;
            }

            if (this._btnNext != null)
            {
                this._btnNext.IsEnabled = enabled;
            }

            if (this._btnLast != null)
            {
                this._btnLast.IsEnabled = enabled;
            }

            if (this._btnRefresh != null)
            {
                this._btnRefresh.IsEnabled = true;
            }

            if (this._tbxPageNumber != null)
            {
                this._tbxPageNumber.IsEnabled = enabled;
            }
        }

        /// <summary>
        /// Handles the value changed event to the zoom slider.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The property changed arguments for doubles</param>
        private void SlrZoomScaleValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Any slider movement, whether from the user, the mouse wheel, the zoom buttons or a
            // viewer sync, leaves fit mode and applies a fixed percentage.
            this.Viewer.PageFit = PageFit.ZoomScale;
            // The cast truncates rather than rounds, so a slider value of 73.9 becomes a zoom of
            // 73.
            this.Viewer.ZoomScale = (int)e.NewValue;
        }

        /// <summary>
        /// Handles the click event on the fit to width button.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The click event argument.</param>
        private void BtnFitToWidthClick(object sender, RoutedEventArgs e)
        {
            this.Viewer.PageFit = PageFit.Width;
        }

        /// <summary>
        /// Handles the click event on the fit to page.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The click event argument</param>
        private void BtnFitToPageClick(object sender, RoutedEventArgs e)
        {
            this.Viewer.PageFit = PageFit.Page;
        }

        /// <summary>
        /// Handles the click event on the export button.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The click event arguments.</param>
        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "Synetors.Reports.Pdf.PdfDocument", Justification = "Needed by MEF, to be revisited")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Visual Studio would crash otherwise")]
        [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "document", Justification = "Needed by MEF, will be revisited")]
        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "Synetors.Reports.Excel.ExcelDocument", Justification = "Needed by MEF, to be revisited")]
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Will be refactored.")]
        private void BtnExportClick(object sender, RoutedEventArgs e)
        {
            // In the designer no save dialog is shown and nothing is exported.
            if (DesignerProperties.GetIsInDesignMode(this) || this.Viewer.IsInDesignMode())
            {
                return;
            }

            SaveFileDialog dialog;
            string extension;
            Stream stream;

            try
            {
                dialog = new SaveFileDialog();
                // The combo box index selects the format: 0 is PDF, 1 is XLS and 2 is XLSX. The
                // order of the items in the template must match these cases.
                var selectedExportIndex = this._cbxExportFormat.SelectedIndex;
                switch (selectedExportIndex)
                {
                    case 0:
                        dialog.DefaultExt = ".pdf";
                        dialog.Filter = SR.PdfFilesFilter;

                        // If the user cancels the dialog, the method returns before any file
                        // stream is opened.
                        if (ShowDialog(dialog) == false)
                        {
                            return;
                        }

                        var document = new PdfDocument();
                        extension = "PDF";
                        break;
                    case 1:
                        dialog.DefaultExt = ".xls";
                        dialog.Filter = SR.Excel2003FilesFilter;

                        if (ShowDialog(dialog) == false)
                        {
                            return;
                        }

                        var excel2003 = new ExcelDocument();
                        extension = "XLS";
                        break;
                    case 2:
                        dialog.DefaultExt = ".xlsx";
                        dialog.Filter = SR.Excel2007FilesFilter;

                        if (ShowDialog(dialog) == false)
                        {
                            return;
                        }

                        var excel2007 = new ExcelDocument();
                        extension = "XLSX";
                        break;
                    default:
                        extension = string.Empty;
                        break;
                }

                // The stream is opened only after the user has confirmed the save dialog. It is
                // closed later in ExportCompletedInternal, not here.
                stream = dialog.OpenFile();

                // The handlers are attached and Export is called under the same static lock that
                // ExportCompletedInternal takes to detach them. This means the detach cannot
                // interleave with this block.
                lock (Lock)
                {
                    // Each export gets its own handler object that carries the chosen file name.
                    // The object detaches itself once the export completes or is canceled, so
                    // handlers do not accumulate across exports.
                    var exportEvents = new ReportViewerToolBarExportEvents(dialog.FileName);
                    this.Viewer.ExportCompleted += exportEvents.ViewerExportCompleted;
                    this.Viewer.ExportCanceled += exportEvents.ViewerExportCanceled;

                    this.Viewer.Export(stream, extension);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are handed to the viewer's state machine instead of propagating out
                // of the click handler.
                this.Viewer.ViewerStateMachine.CheckIfErrorOccurred(ex, false);
            }
        }

        /// <summary>
        /// Handles the click event on the last button.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The clik event argument.</param>
        private void BtnLastClick(object sender, RoutedEventArgs e)
        {
            // The toolbar keeps no page count of its own, so int.MaxValue is passed as the target
            // for the last page.
            this.Viewer.CurrentPage = int.MaxValue;
        }

        /// <summary>
        /// Handles the click event on the next button.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The click event arguments.</param>
        private void BtnNextClick(object sender, RoutedEventArgs e)
        {
            this.Viewer.CurrentPage++;
        }

        /// <summary>
        /// Handles the click event on the previous button.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The click event arguments.</param>
        private void BtnPreviousClick(object sender, RoutedEventArgs e)
        {
            this.Viewer.CurrentPage--;
        }

        /// <summary>
        /// Handles the click event on the first button.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The click event arguments.</param>
        private void BtnFirstClick(object sender, RoutedEventArgs e)
        {
            this.Viewer.CurrentPage = 1;
        }

        /// <summary>
        /// Handles the click event on the refresg button.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The click event arguments.</param>
        private void BtnRefreshClick(object sender, RoutedEventArgs e)
        {
            this.Viewer.Refresh();
        }

        /// <summary>
        /// Handles the lost focus event on the page number textbox.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The routed event arguments.</param>
        private void TbxPageNumberLostFocus(object sender, RoutedEventArgs e)
        {
            // Leaving the box without pressing Enter discards the typed text and shows the current
            // page again.
            this._tbxPageNumber.Text = this.Viewer.CurrentPage.ToString(CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Handles the key down event fired on the page number.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The key event arguemnts.</param>
        private void TbxPageNumberKeyDown(object sender, KeyEventArgs e)
        {
            // Only Enter commits the typed page number. Other keys just edit the text.
            if (e.Key != Key.Enter)
            {
                return;
            }

            int page;

            if (int.TryParse(this._tbxPageNumber.Text, out page))
            {
                this.Viewer.CurrentPage = page;
            }

            // The box is rewritten from the viewer after every Enter press. Text that does not
            // parse, or a page the viewer adjusts, is therefore replaced by the page actually
            // shown.
            this._tbxPageNumber.Text = this.Viewer.CurrentPage.ToString(CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Handles the click event on the zoom in button.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The routed event arguments.</param>
        private void BtnZoomInClick(object sender, RoutedEventArgs e)
        {
            // Rounds the zoom up to the next multiple of 10, or adds 10 if it is already one. For
            // example, 73 becomes 80 and 80 becomes 90. The result is then capped at
            // XamReportViewer.MaxZoom.
            int zoom = this.Viewer.ZoomScale;

            if (zoom % 10 != 0)
            {
                while (zoom % 10 != 0)
                {
                    zoom++;
                }
            }
            else
            {
                zoom = zoom + 10;
            }

            // PageFit is switched to ZoomScale first, so that a percentage replaces any
            // fit-to-page or fit-to-width mode.
            this.Viewer.PageFit = PageFit.ZoomScale;
            this.Viewer.ZoomScale = zoom > XamReportViewer.MaxZoom ? XamReportViewer.MaxZoom : zoom;
            // Setting the slider raises ValueChanged, which writes the same whole number back to
            // the viewer, so the slider and the viewer stay in step.
            if (this._slrZoomScale != null)
            {
                this._slrZoomScale.Value = this.Viewer.ZoomScale;
            }
        }

        /// <summary>
        /// Handles the click event on the zoom out button.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The routed event arguments.</param>
        private void BtnZoomOutClick(object sender, RoutedEventArgs e)
        {
            // Rounds the zoom down to the previous multiple of 10, or subtracts 10 if it is
            // already one. For example, 73 becomes 70 and 70 becomes 60. The result is then
            // floored at XamReportViewer.MinZoom.
            int zoom = this.Viewer.ZoomScale;

            if (zoom % 10 != 0)
            {
                while (zoom % 10 != 0)
                {
                    zoom--;
                }
            }
            else
            {
                zoom = zoom - 10;
            }

            this.Viewer.PageFit = PageFit.ZoomScale;
            this.Viewer.ZoomScale = zoom < XamReportViewer.MinZoom ? XamReportViewer.MinZoom : zoom;
            if (this._slrZoomScale != null)
            {
                this._slrZoomScale.Value = this.Viewer.ZoomScale;
            }
        }

        /// <summary>
        /// Handles the click event on the expand button.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The click event arguments.</param>
        private void BtnExpandButtonClick(object sender, RoutedEventArgs e)
        {
            if (this._overflowDialog == null)
            {
                return;
            }

            // The expand button toggles the popup open and closed.
            this._overflowDialog.IsOpen = !this._overflowDialog.IsOpen;
        }

        /// <summary>
        /// Handles the closing event on the overflow dialog.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The closing event arguments.</param>
        private void OverflowDialogClosing(object sender, ClosingEventArgs e)
        {
            var panel = this._overflowDialog.InnerElement as Panel;
            if (panel == null)
            {
                return;
            }

            // Clearing the popup releases the moved elements, so that they can be laid out again
            // and moved back in the next time the popup opens.
            panel.Children.Clear();
        }

        /// <summary>
        /// Handles the opening event on the overflow dialog.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The opening event arguments.</param>
        private void OverflowDialogOpening(object sender, EventArgs e)
        {
            var panel = this._overflowDialog.InnerElement as Panel;
            if (panel == null)
            {
                return;
            }

            // Only the elements the expandable panel could not fit are moved into the popup. The
            // overflow dialog itself is skipped so that it is never added to its own content.
            foreach (UIElement item in this._buttonsContainerPanel.InvisibleElements)
            {
                if (item == this._overflowDialog)
                {
                    continue;
                }

                // The hidden elements are made visible again so that they show inside the popup.
                item.Visibility = Visibility.Visible;
                // An element can have only one parent. This add relies on the closing handler
                // having cleared the popup panel the last time it closed.
                panel.Children.Add(item);
            }

            // Measuring with unlimited space lets the popup panel size itself to the full width
            // and height of the moved elements.
            panel.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            panel.UpdateLayout();
        }

        /// <summary>
        /// Handles the print report click event.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The routed event arguments.</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Visual Studio would crash otherwise")]
        private void BtnPrintReportClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // A second print request is ignored while a print is already in progress.
                if (this.Viewer.ViewerStateMachine.IsPrinting)
                {
                    return;
                }

                // Open overflow popups are closed before the print dialog appears.
                OverflowDialog.CloseAllOpenedDialogs();
                this.Viewer.PrintWithDialog();
            }
            catch (Exception ex)
            {
                this.Viewer.ViewerStateMachine.CheckIfErrorOccurred(ex, false);
            }
        }

        /// <summary>
        /// Gets or sets the style to use for the page settings dialog
        /// </summary>
        public Style PageSettingsDialogStyle
        {
            get { return (Style)this.GetValue(PageSettingsDialogStyleProperty); }
            set { this.SetValue(PageSettingsDialogStyleProperty, value); }
        }

        /// <summary>
        /// Show dialog helper.
        /// </summary>
        /// <param name="dialog">The dialog instance.</param>
        /// <returns>True if saving of the file should proceed.</returns>
        private static bool ShowDialog(SaveFileDialog dialog)
        {
            var dialogResult = dialog.ShowDialog();
            // A null dialog result is treated the same as a cancel.
            return dialogResult.HasValue && dialogResult.Value;
        }

        /// <summary>
        /// Handles the Page settings dialog click event
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The Click event args.</param>
        private void BtnPageSettingsClick(object sender, RoutedEventArgs e)
        {
            // If the viewer defines a child window style, it is applied to the window.
            var window = new ChildWindow { Title = SR.PageSettingsTitle };

            if (this.Viewer.ChildWindowStyle != null)
            {
                window.Style = this.Viewer.ChildWindowStyle;
            }

            // The view model receives the viewer's repaginate callback and the window's Close
            // method, so the dialog can apply its changes and close itself.
            var dialog = new PageSettingsDialog
            {
                ViewModel = new PageSettingsViewModel(
                    this.Viewer.CurrentPageSettingsData,
                    this.Viewer.Repaginate,
                    window.Close,
                    this.Viewer.RegionInfo)
            };

            // A page settings style set on the toolbar replaces the dialog's default style.
            if (this.PageSettingsDialogStyle != null)
            {
                dialog.Style = this.PageSettingsDialogStyle;
            }

            window.Content = dialog;
            window.Show();
        }

        /// <summary>
        /// Holds the saved file's name for a single export, and removes its own handlers from the
        /// viewer when that export finishes or is canceled.
        /// </summary>
        private class ReportViewerToolBarExportEvents
        {
            private readonly string _fileName;

            /// <summary>
            /// Initializes a new instance of the <see cref="ReportViewerToolBarExportEvents"/> class. 
            /// Prevents a default instance of the <see cref="ReportViewerToolBarExportEvents"/> class from being created.
            /// </summary>
            /// <param name="fileName">Name of the file.</param>
            public ReportViewerToolBarExportEvents(string fileName)
            {
                this._fileName = fileName;
            }

            /// <summary>
            /// Handles the ViewerExportCompleted event.
            /// </summary>
            /// <param name="sender">The sender object.</param>
            /// <param name="e">The export completed events arguments.</param>
            internal void ViewerExportCompleted(object sender, ExportCompletedEventArgs e)
            {
                // The sender is assumed to be the viewer that raised the export event.
                var viewer = (XamReportViewer)sender;
                this.ExportCompletedInternal(viewer, e.Stream);
                return;
            }

            /// <summary>
            /// Handles the ViewerExportCanceled event.
            /// </summary>
            /// <param name="sender">The sender object.</param>
            /// <param name="e">The export canceled arguments.</param>
            [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Need to catch generic exception here.")]
            internal void ViewerExportCanceled(object sender, ExportCanceledEventArgs e)
            {
                var viewer = (XamReportViewer)sender;

                // The stream is closed before the partly written file is deleted.
                this.ExportCompletedInternal(viewer, e.Stream);

                // A failure to delete the file is only logged, so the export error below is still
                // reported.
                try
                {
                    File.Delete(this._fileName);
                }
                catch (Exception ex)
                {
                    ILogger reportViewerToolbarExportLogger = LogManager.GetLogger("Viewer", "Export");
                    reportViewerToolbarExportLogger.Error(LogSR.ReportViewerToolbar_UnableToDeleteFile, ex);
                }

                // The error carried by the cancel is reported last, after the handlers are
                // detached and the stream is closed.
                viewer.ViewerStateMachine.CheckIfErrorOccurred(e.Error, false);
                return;
            }

            /// <summary>
            /// Called when an export completed event handler ended.
            /// </summary>
            /// <param name="viewer">The viewer instance.</param>
            /// <param name="stream">The stream.</param>
            private void ExportCompletedInternal(XamReportViewer viewer, Stream stream)
            {
                // The stream is closed in the finally block, so it is closed even if detaching the
                // handlers throws.
                try
                {
                    lock (Lock)
                    {
                        viewer.ExportCanceled -= this.ViewerExportCanceled;
                        viewer.ExportCompleted -= this.ViewerExportCompleted;
                    }
                }
                finally
                {
                    try
                    {
                        // The stream is closed through the UI thread helper. Any exception from
                        // the close is wrapped in a ReportViewerException, which is caught and
                        // logged below rather than thrown to the viewer.
                        UiThreadHelper.DoInUiThread(
                            () =>
                                {
                                    if (stream != null)
                                    {
                                        stream.Close();
                                    }
                                },
                            ex => new ReportViewerException(SR.CannotCloseStreamErrorMsg, ex));
                    }
                    catch (ReportViewerException e)
                    {
                        ILogger reportViewerToolbarExportLogger = LogManager.GetLogger("Viewer", "Export");
                        reportViewerToolbarExportLogger.Error(LogSR.ReportViewerToolbar_UnableToCloseStream, e);
                    }
                }
            }
        }

        /// <summary>
        /// Represents a delegate that allows the async enabling / disabling of buttons.
        /// </summary>
        /// <param name="enable">True if it should enable.</param>
        private delegate void EnableButtonsDelegate(bool enable);
    }
}
#pragma warning restore 1587

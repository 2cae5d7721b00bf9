/*
 * A WPF control that shows an ErrorState as a message, an optional detail pane, a details toggle
 * and a close button. OnApplyTemplate looks up five named template parts, throwing
 * ReportViewerException if one is missing, and wires the two button clicks. Each change to
 * ErrorReport goes through OnErrorReportChanged, which collapses the detail pane and fills or
 * clears the text. Closing hides the control by opacity and raises ErrorClosed.
 */
namespace Synetors.Controls.Reports.Primitives
{
    using System;
    using System.Windows;
    using System.Windows.Automation.Peers;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;

    /// <summary>
    /// Control that wraps the UI for the client instance of error presentation.
    /// </summary>
    public sealed class ReportViewerError : Control
    {
        #region Private Fields

        /// <summary>
        /// These names must match the x:Name values in the control template, or OnApplyTemplate
        /// throws for the first part it cannot find.
        /// </summary>
        private const string TbkErrorPlaceHolder = "TbkErrorMessage";
        private const string TbkDetailPlaceHolder = "TbkErrorDetail";
        private const string BtnShowPlaceHolder = "BtnShow";
        private const string BtnClosePlaceHolder = "BtnClose";
        private const string SvrErrorDetailPlaceHolder = "SvrErrorDetail";

        private TextBlock _tbkError = null;
        private TextBox _tbkDetail = null;
        private ToggleButton _btnShow = null;
        private Button _btnClose = null;
        private ScrollViewer _svrErrorDetail = null;

        #endregion // Private Fields

        #region Dependency Properties

        /// <summary>
        /// Identifies the <see cref="ErrorReport"/>'s dependency property.  
        /// </summary>
        public static readonly DependencyProperty ErrorReportProperty =
            DependencyProperty.Register(
                "ErrorReport",
                typeof(ErrorState),
                typeof(ReportViewerError),
                new PropertyMetadata(null, OnErrorReportChanged));

        /// <summary>
        /// Raised after the close button zeroes the opacity, so a subscriber inside the assembly
        /// can remove or reuse the control.
        /// </summary>
        internal event EventHandler<EventArgs> ErrorClosed;
        #endregion // Dependency Properties

        #region Methods
        /// <summary>
        /// Over ridden method for Template application
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            this._tbkError = this.GetTemplateChild(TbkErrorPlaceHolder) as TextBlock;
            if (null == this._tbkError)
                throw new ReportViewerException(SR.MissingErrorHolderErrorMsg);

            this._tbkDetail = this.GetTemplateChild(TbkDetailPlaceHolder) as TextBox;
            if (null == this._tbkDetail)
                throw new ReportViewerException(SR.MissingErrorDetailHolderErrorMsg);

            this._btnShow = this.GetTemplateChild(BtnShowPlaceHolder) as ToggleButton;
            if (null == this._btnShow)
                throw new ReportViewerException(SR.MissingShowDetailsErrorMsg);
            // The toggle button is resolved before the scroll viewer, so a non-null
            // _svrErrorDetail means _btnShow is set too. OnErrorReportChanged relies on this when
            // it uses _btnShow without a check.
            this._btnShow.Click += new RoutedEventHandler(this.BtnShowClick);

            this._btnClose = this.GetTemplateChild(BtnClosePlaceHolder) as Button;
            if (null == this._btnClose)
                throw new ReportViewerException(SR.MissingCloseButtonErrorMsg);
            this._btnClose.Click += new RoutedEventHandler(this.BtnCloseClick);

            this._svrErrorDetail = this.GetTemplateChild(SvrErrorDetailPlaceHolder) as ScrollViewer;
            if (null == this._svrErrorDetail)
                throw new ReportViewerException(SR.MissingDetailsScrollViewerErrorMsg);
            // The detail pane always starts hidden, whatever state the template declares.
            this._svrErrorDetail.Visibility = Visibility.Collapsed;
            // The event args are unused, so a default value is enough. This pushes an ErrorReport
            // set before the template existed into the newly found parts.
            OnErrorReportChanged(this, default(DependencyPropertyChangedEventArgs));
        }

        #endregion // Methods

        #region Constructor

        /// <summary>
        /// Creates a new instance of the ReportViewerError class
        /// </summary>
        public ReportViewerError()
        {
            this.DefaultStyleKey = typeof(ReportViewerError);
            Synetors.Controls.Charts.GenericTheme.ApplyDefaultTemplate(this);
        }
        #endregion Constructor

        #region Properties

        /// <summary>
        /// Gets or sets the <see cref="ErrorState"/> that is presented
        /// </summary>
        public ErrorState ErrorReport
        {
            get { return (ErrorState)this.GetValue(ErrorReportProperty); }
            set { this.SetValue(ErrorReportProperty, value); }
        }

        #endregion  // Properties

        #region Event handlers

        private static void OnErrorReportChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ReportViewerError viewer = (ReportViewerError)d;
            // Builds the template if it has not been applied yet, so a value set early can still
            // reach the parts. If there is still no template, _svrErrorDetail stays null and the
            // method returns without touching anything.
            viewer.ApplyTemplate();
            if (null == viewer._svrErrorDetail)
                return;
            // Each new report starts with its detail pane hidden, even if the previous report's
            // details were open.
            viewer._svrErrorDetail.Visibility = Visibility.Collapsed;

            ErrorState err = viewer.ErrorReport;
            if (null != err)
            {
                if (null != viewer._tbkError)
                    viewer._tbkError.Text = err.Message;
                // The details toggle is only usable when the report says it has detail text to
                // show.
                viewer._btnShow.IsEnabled = err.HasDetail;
                if (null != viewer._tbkDetail)
                    viewer._tbkDetail.Text = err.Detail;
            }
            else
            {
                if (null != viewer._tbkError)
                    viewer._tbkError.Text = string.Empty;

                if (null != viewer._tbkDetail)
                {
                    // With no report, the message and detail are both cleared and the toggle is
                    // disabled.
                    viewer._tbkDetail.Text = null;
                    viewer._btnShow.IsEnabled = false;
                }
            }
        }

        private void BtnShowClick(object sender, RoutedEventArgs e)
        {
            // This flips between Visible and Collapsed. For example, the first click after a
            // report change makes the pane Visible, and a second click collapses it again.
            this._svrErrorDetail.Visibility =
                (this._svrErrorDetail.Visibility == Visibility.Visible) ?
                    Visibility.Collapsed : Visibility.Visible;
        }

        private void BtnCloseClick(object sender, RoutedEventArgs e)
        {
            // Zero opacity hides the control without changing its Visibility, so it keeps its
            // place in the layout.
            this.Opacity = 0;
            // The event is null when nothing has subscribed. The click's RoutedEventArgs is passed
            // on as the event arguments.
            if (null != this.ErrorClosed)
                this.ErrorClosed(this, e);
        }
        #endregion // Event handlers
    }
}

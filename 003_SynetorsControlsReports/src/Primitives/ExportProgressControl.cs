namespace Synetors.Controls.Reports.Primitives
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;

    /// <summary>
    /// Control showing the progress of an export and allowing it to be canceled.
    /// </summary>
    [TemplatePart(Name = ProgressBarPlaceHolder, Type = typeof(ProgressBar))]
    [TemplatePart(Name = BtnCancelPlaceHolder, Type = typeof(ButtonBase))]
    public class ExportProgressControl : Control
    {
        private const string ProgressBarPlaceHolder = "ProgressBar";
        private const string  BtnCancelPlaceHolder = "BtnCancel";
        private ButtonBase _btnCancel;

        /// <summary>
        /// Identifies the Progress dependency property.
        /// </summary>
        public static readonly DependencyProperty ProgressProperty =
            DependencyProperty.Register("Progress",
            typeof(double),
            typeof(ExportProgressControl),
            null);

        /// <summary>
        /// Gets or sets the progress.
        /// </summary>
        /// <value> The progress.</value>
        public double Progress
        {
            get { return (double)GetValue(ProgressProperty); }
            set { SetValue(ProgressProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="IsIndeterminate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsIndeterminateProperty =
            DependencyProperty.Register("IsIndeterminate",
            typeof(bool),
            typeof(ExportProgressControl),
            null);

        /// <summary>
        /// Gets or sets a value indicating whether progress bar is indeterminate.
        /// </summary>
        /// <value><c>true</c> if indeterminate; otherwise, <c>false</c>.</value>
        public bool IsIndeterminate
        {
            get { return (bool)GetValue(IsIndeterminateProperty); }
            set { SetValue(IsIndeterminateProperty, value); }
        }

        /// <summary>
        /// Internal, so only code in this assembly can subscribe to cancellation.
        /// </summary>
        internal event EventHandler<EventArgs> Canceled;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExportProgressControl"/> class.
        /// </summary>
        public ExportProgressControl()
        {
            // Selects the theme style keyed on this type. Without it, no template is applied and
            // no parts are found.
            this.DefaultStyleKey = typeof(ExportProgressControl);
            Synetors.Controls.Charts.GenericTheme.ApplyDefaultTemplate(this);
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The cancel button is optional. A template without it gives a control that cannot be
            // cancelled from the UI.
            this._btnCancel = this.GetTemplateChild(BtnCancelPlaceHolder) as ButtonBase;

            if (this._btnCancel != null)
            {
                this._btnCancel.Click += this.BtnCancelClick;
            }
        }

        private void BtnCancelClick(object sender, RoutedEventArgs e)
        {
            // Opacity 0 hides the control at once but keeps its place in layout. Removing it is
            // left to whoever handles Canceled.
            this.Opacity = 0;

            // The Click event's arguments are passed on as the Canceled arguments.
            if (this.Canceled != null)
            {
                this.Canceled(this, e);
            }
        }
    }
}
